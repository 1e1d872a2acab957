/*
 * isTrue accepts yes or true in any letter case and with surrounding spaces. str2v3 reads three
 * comma-separated invariant-culture floats, so "1,2.5,0" gives (1, 2.5, 0).
 */
using UnityEngine;
using System.Globalization;

[System.Serializable]
public class Math {
	public static bool isTrue (string text) {
		text = text.Trim().ToLower();
		return text == "yes" || text == "true";
	}
	public static Vector3 str2v3 (string text) {
		string[] v = text.Split(',');
		return new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture));
	}
}
