/*
 * Wraps System.IO to check, create, delete, read and write whole text files. The two existence
 * checks answer false for a null path, DeleteFile does nothing when the file is absent, and
 * WriteFile replaces any earlier content.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class FileUtilities {
	public static bool FolderExists (string path) {
		return path != null && Directory.Exists(path);
	}
	public static bool FileExists (string path) {
		return path != null && File.Exists(path);
	}
	public static void makePath (string path) {
		Directory.CreateDirectory(path);
	}
	public static void DeleteFile (string path) {
		if (FileExists(path)) File.Delete(path);
	}
	public static string ReadString (string path) {
		return File.ReadAllText(path);
	}
	// With coding on, the text is kept Base64-encoded.
	public static void WriteFile (string path, string text, bool coding) {
		File.WriteAllText(path, coding ? System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)) : text);
	}
}
