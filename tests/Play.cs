// Runs the game through the start (example/), as a user would, with saves under a temporary folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
	public readonly string Dir;
	readonly StringWriter log = new StringWriter();
	int read;

	public Play(string level = "badminton2", string dir = null)
	{
		Dir = dir ?? Directory.CreateTempSubdirectory("badminton").FullName + "/";
		Engine.Log = log;
		Program.Boot(level);
		data.Game.documentPath = Dir;
		data.Game.savePath = Dir + "GameData";
		data.Game.settingPath = Dir + "Setting";
		data.Game.playerSkillPath = Dir + "PlayerSkill";
	}

	// Runs the commands; gives what they and the game wrote since the last call.
	public string Do(params string[] commands)
	{
		foreach (string c in commands) Program.Command(c, log);
		string all = log.ToString();
		string text = all.Substring(read);
		read = all.Length;
		return text;
	}

	public string Screen() { Do(); return Do("show"); }

	public void Dispose() { Engine.Log = Console.Out; }
}
