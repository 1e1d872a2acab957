using UnityEngine;

[System.Serializable]
public class Do {
	// The game's log line.
	public static void echo (string text) {
		Debug.Log(text);
	}
}
