using UnityEngine;

[System.Serializable]
public class ToolBox {
	public static int save (string path, string text) {
		FileUtilities.WriteFile(path, text, IAP.coding);
		return 1;
	}
	// A file that does not hold key in plain text is read as Base64.
	public static string read (string path, string key) {
		string text = FileUtilities.ReadString(path);
		if (text.Contains(key)) return text;
		try {
			return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(text.Trim()));
		} catch (System.FormatException) {
			return text;
		}
	}
}
