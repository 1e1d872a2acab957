using UnityEngine;

[System.Serializable]
public class playerSkill {
	// A new one holds the top values, so skillBoard can divide by it.
	public float speed = 10;
	public float power = 100;
	public float stamina = 100;
}
