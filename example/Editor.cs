// The player editor level (the level named "editor") as its scene would hold it: blank placeholders.
using UnityEngine;

public static partial class Levels
{
	static void Editor()
	{
	}
}
