/*
 * Turns CSV text into a rectangular string table. The first line and empty lines are skipped, and
 * a double quote toggles whether a comma splits cells and is itself dropped. Rows shorter than the
 * widest are padded with empty strings, so a line a,"b,c" and a line d give the rows (a | b,c) and
 * (d | empty).
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FileCSV {
	// The first (title) line is left out, so row 0 is the header row the callers match.
	public static string[,] read (string text) {
		List<List<string>> rows = new List<List<string>>();
		string[] lines = text.Replace("\r", string.Empty).Split('\n');
		int width = 0;
		for (int i=1; i<lines.Length; i++) {
			if (lines[i].Length == 0) continue;
			List<string> row = new List<string>();
			string cell = string.Empty;
			bool quoted = false;
			foreach (char ch in lines[i]) {
				if (ch == '"') quoted = !quoted;
				else if (ch == ',' && !quoted) { row.Add(cell); cell = string.Empty; }
				else cell += ch;
			}
			row.Add(cell);
			rows.Add(row);
			if (row.Count > width) width = row.Count;
		}
		string[,] table = new string[rows.Count, width];
		for (int r=0; r<rows.Count; r++)
			for (int o=0; o<width; o++) table[r, o] = o < rows[r].Count ? rows[r][o] : string.Empty;
		return table;
	}
	public static int length (string[,] table, int dimension) {
		return table.GetLength(dimension);
	}
}
