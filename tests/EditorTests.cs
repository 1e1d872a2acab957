// The game server's jobs, run from the start against the game-server stand-in (stubs/GameServer, a separate process):
// the settings at boot, error reports, and the player editor's tester check, edits and roster upload.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class EditorTests
{
	// The stand-in on a free port with its data in a temp folder; the game's WWW goes through it while this lives.
	sealed class Server : IDisposable
	{
		public readonly string Dir = Directory.CreateTempSubdirectory("gameserver").FullName;
		readonly Process proc;
		readonly IWebProxy keep = WWW.proxy;

		public Server(params string[] sets)
		{
			string dll = AppContext.BaseDirectory.Replace("/tests/bin/", "/stubs/GameServer/bin/") + "GameServer.dll";
			ProcessStartInfo si = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, ArgumentList = { dll, "--port", "0", "--data", Dir } };
			foreach (string s in sets) { si.ArgumentList.Add("--set"); si.ArgumentList.Add(s); }
			proc = Process.Start(si);
			string ready = proc.StandardOutput.ReadLine();
			Assert.StartsWith("listening on ", ready);
			WWW.proxy = new WebProxy("http://" + ready.Substring(13));
		}

		public string Read(string file) { string f = Path.Combine(Dir, file); return File.Exists(f) ? File.ReadAllText(f) : null; }

		public void Dispose()
		{
			WWW.proxy = keep;
			proc.Kill();
			proc.WaitForExit();
		}
	}

	// Runs frames until done (given the log so far): the requests take real time, the frames game time.
	static void Until(Play p, Func<string, bool> done)
	{
		string log = "";
		for (int i = 0; i < 300 && !done(log); i++) { log += p.Do("wait 0.05"); Thread.Sleep(20); }
		Assert.True(done(log));
	}

	[Fact]
	public void BootTakesTheServerSettingsAndGoesOnWithoutTheServer()
	{
		using (Server s = new Server("apk=http://apk.example/b2.apk", "useMyHost=false", "masterPort=1234", "serverPort=4321", "payment=true"))
		using (Play p = new Play())
		{
			Until(p, log => log.Contains("Login Done"));
			Assert.Equal("www.NormeVan.example", IAP.urlServer);
			Assert.Equal("http://apk.example/b2.apk", IAP.urlAPK);
			Assert.False(IAP.useMyHost);
			Assert.Equal(1234, IAP.masterPort);
			Assert.Equal(4321, IAP.serverPort);
			Assert.True(IAP.payment);
		}
		// No server: the proxy refuses every request.
		IWebProxy keep = WWW.proxy;
		WWW.proxy = new WebProxy("http://127.0.0.1:9");
		try
		{
			using Play p = new Play();
			Until(p, log => log.Contains("Login Failed"));
			Assert.Equal("", IAP.urlServer);
			Assert.Contains("tap: play store setting", p.Screen());
		}
		finally { WWW.proxy = keep; }
	}

	[Fact]
	public void AReportIsKeptByTheServer()
	{
		using Server s = new Server();
		using Play p = new Play();
		p.Do("wait 1");
		data.Game.sys.report("crash", "at gameLogic.Update");
		Until(p, _ => s.Read("reports.txt")?.EndsWith("----\n") == true);
		Assert.Equal("subject: crash\ncontent: at gameLogic.Update\n----\n", s.Read("reports.txt"));
	}

	[Fact]
	public void ATesterEditsPlayersAndTheSavedRosterReadsBackWithTheEdits()
	{
		using Server s = new Server("testers=someone," + IAP.sysId);
		using Play p = new Play("editor");
		PlayerEditor pe = (PlayerEditor)GameObject.Find("PlayerEditor").GetComponent(typeof(PlayerEditor));
		Until(p, _ => pe.nameTM.text == "1:Ken");

		string seen = "";
		foreach (string c in new[] { "tap left", "key RightArrow", "key LeftArrow", "tap right", "tap right", "key LeftArrow" })
			seen += p.Do(c, "wait 0.3") + pe.nameTM.text + " ";
		Assert.Equal("2:Mei 3:Leo 2:Mei 1:Ken 4:Yuki 3:Leo ", seen);

		p.Do("tap name", "type Kenny", "tap price", "type 250", "tap male", "tap locker", "wait 0.3");
		Assert.Contains("text name: 3:Kenny", p.Screen());
		Assert.Contains("text price: $250", p.Screen());
		Assert.Equal(180, pe.maleT.localEulerAngles.y);
		// The bar's upper half sets the first value (min speed), its lower half the second (max speed).
		p.Do("tap speed", "wait 0.3", "drag skillBar -250 20", "drag skillBar 250 -20", "wait 0.3");
		Assert.Contains("text skillName1: Min Speed: 0.00", p.Screen());
		Assert.Contains("text skillName2: Max Speed: 10.00", p.Screen());
		p.Do("tap speed", "wait 0.3", "tap hairL", "wait 0.3", "tap mod_mat", "wait 0.3", "tap bodyR", "wait 0.3");
		Assert.Contains("text name: 3:Kenny", p.Screen());
		p.Do("tap addPlayer", "wait 0.3");
		Assert.Contains("text name: 5:Kenny copy", p.Screen());
		// Save writes the roster (Base64, as the game writes its files) and uploads the same text.
		Func<string> saved = () => Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(data.Game.playerSkillPath)));
		p.Do("tap save");
		Until(p, _ => s.Read("GameData.csv") == saved());

		string roster = s.Read("GameData.csv");
		string[,] table = FileCSV.read(roster);
		Assert.Equal(6, FileCSV.length(table, 0));
		for (int i = 1; i < 6; i++)
			Assert.Equal(data.playerAsset.list[i - 1]._getInfo(), new playerSetting(table, i)._getInfo());
		playerSetting leo = new playerSetting(table, 3);
		Assert.Equal("Kenny", leo.name);
		Assert.Equal(250, leo.price);
		Assert.False(leo.male);
		Assert.False(leo.locked);
		Assert.Equal(0, leo.skill.min.speed);
		Assert.Equal(10, leo.skill.max.speed, 3);
		Assert.NotEqual("hair01", leo.mod[1].name);
		Assert.NotEqual("body01", leo.mat[3].name);
		Assert.Equal("Kenny copy", new playerSetting(table, 5).name);

		// A second save after another edit uploads again.
		p.Do("wait 0.3", "tap male", "tap save");
		Until(p, _ => s.Read("GameData.csv") != roster && s.Read("GameData.csv") == saved());
		Assert.True(new playerSetting(FileCSV.read(s.Read("GameData.csv")), 5).male);
	}

	[Fact]
	public void AnyoneElseIsSentToTheGameLevel()
	{
		using Server s = new Server("testers=someone");
		using Play p = new Play("editor");
		Until(p, _ => Application.loadedLevelName == "badminton2");
		p.Do("wait 1");
		Assert.Contains("tap: play store setting", p.Screen());
	}
}
