// Two games, each the start in its own process with its own address, play each other: they find each other in local mode
// by ID, in wifi through the game-server stand-in's room list, and over the GameKit stand-in; each room shows the other's
// player, a shot flies on the other side and its landing scores the same on both; one leaving puts the other in its room.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

public class NetworkTests
{
	// A program of this repo in its own process, its output lines kept; killed at the end.
	class Proc : IDisposable
	{
		protected readonly Process p;
		protected readonly BlockingCollection<string> lines = new BlockingCollection<string>();

		public Proc(string dll, string args, params (string, string)[] settings)
		{
			ProcessStartInfo si = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args) { RedirectStandardInput = true, RedirectStandardOutput = true };
			foreach (string v in new[] { "http_proxy", "HTTP_PROXY", "BADMINTON_ADDRESS", "BADMINTON_GAMEKIT_DIR" }) si.Environment.Remove(v);
			foreach ((string k, string v) in settings) si.Environment[k] = v;
			p = Process.Start(si);
			new System.Threading.Thread(() => { for (string l; (l = p.StandardOutput.ReadLine()) != null;) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		}

		public string Line()
		{
			Assert.True(lines.TryTake(out string l, 30000), "no answer");
			return l;
		}

		public void Dispose()
		{
			try { p.Kill(); } catch (InvalidOperationException) { }
			p.WaitForExit();
			p.Dispose();
		}
	}

	// A game: typed commands, each batch followed by `show`, whose last line starts with "tap:".
	sealed class Game : Proc
	{
		public Game(string address, params (string, string)[] settings)
			: base(Path.Combine(AppContext.BaseDirectory, "example.dll"), "", settings.Append(("BADMINTON_ADDRESS", address)).ToArray()) { }

		public string Do(params string[] commands)
		{
			foreach (string c in commands.Append("show")) p.StandardInput.WriteLine(c);
			string all = "", l;
			do all += (l = Line()) + "\n"; while (!l.StartsWith("tap:"));
			return all;
		}

		// Quits by the quit dialog; the process ends.
		public void Quit()
		{
			Do("key Escape", "wait 0.2");
			p.StandardInput.WriteLine("tap quitYes");
			Assert.True(p.WaitForExit(10000));
		}

		// The network room of the mode, with this player on the own stand.
		public string Room(string mode, string player)
		{
			string screen = Do("wait 2", "tap play", "wait 1", "tap network", "wait 1", "tap " + mode, "wait 2");
			for (int i = 0; i < 4 && Own(screen) != player; i++) screen = Do("tap point1/qj(Clone) -60 0", "wait 2");
			Assert.Equal(player, Own(screen));
			return screen;
		}
	}

	// The names on the own stand and on the other's (shown in that order).
	static string Own(string screen) => Name(screen, 0);
	static string Other(string screen) => Name(screen, 1);
	static string Name(string screen, int i) => screen.Split('\n').Where(l => l.StartsWith("text name: ")).Select(l => l.Substring(11)).ElementAtOrDefault(i);

	// This run's own addresses, so that runs at the same time on this machine don't meet.
	static readonly string net = "127." + (1 + Environment.ProcessId / 256 % 250) + "." + Environment.ProcessId % 256 + ".";

	// A folder of the test's own, removed after it.
	sealed class Temp : IDisposable
	{
		public readonly string Dir = Directory.CreateTempSubdirectory("badminton-net").FullName;
		public void Dispose() => Directory.Delete(Dir, true);
	}

	// The games run small steps in turn until their screens hold what is asked (the network works in real time meanwhile).
	static string[] Until(string what, Func<string[], bool> done, params Game[] games)
	{
		for (Stopwatch w = Stopwatch.StartNew(); w.Elapsed.TotalSeconds < 30;)
		{
			string[] screens = games.Select(g => g.Do("wait 0.1")).ToArray();
			if (done(screens)) return screens;
		}
		throw new Exception("timed out waiting: " + what);
	}

	// From two rooms that found each other: each shows the other's player, both press play, the server serves, the
	// other side's ball flies and lands and both count the point for the server; then A quits and B is in its room.
	static void Match(Game a, Game b, Game server)
	{
		Until("each room shows the other's player", s => Other(s[0]) == "Leo" && Other(s[1]) == "Mei", a, b);
		// Each turns to the next player and the other room follows (what it showed first may be its own pick for the other side).
		a.Do("tap point1/qj(Clone) -60 0", "wait 1");
		b.Do("tap point1/qj(Clone) -60 0", "wait 1");
		Until("each room follows the other's turn", s => Own(s[0]) == "Leo" && Other(s[0]) == "Yuki" && Own(s[1]) == "Yuki" && Other(s[1]) == "Leo", a, b);
		// B starts the match on A's play, and taps to start its round before A is in the match: its ready must hold.
		a.Do("tap play", "wait 0.5");
		Assert.Contains("text info: Waiting for another player...", b.Do("tap play", "wait 0.5", "key Space"));
		Until("A in the match", s => s[0].Contains("text info: Tap to continue..."), a, b);
		a.Do("key Space");
		Until("round 1 on both", s => s.All(x => x.Contains("text round: Round 1")), a, b);
		server.Do("wait 0.5", "tap ball");
		string[] end = Until("the point on both", s => s[0].Contains("text scoreP: 1") && s[1].Contains("text scoreN: 1"), server, server == a ? b : a);
		Assert.Contains("text scoreN: 0", end[0]);
		Assert.Contains("text scoreP: 0", end[1]);
		a.Quit();
		Until("B back in its room", s => s[0].Contains("tap: action play back") && Other(s[0]) is "Searching..." or "This my ID", b);
	}

	[Fact]
	public void LocalGamesMeetByIdAndPlay()
	{
		using Game a = new Game(net + "10"), b = new Game(net + "11");
		Assert.Contains("text id: 10", a.Room("local", "Mei"));
		Assert.Contains("text id: 11", b.Room("local", "Leo"));
		Assert.Contains("text id: 10", b.Do("tap id -50 0", "wait 0.5"));
		Match(a, b, a);
	}

	[Fact]
	public void WifiGamesMeetThroughTheMasterServerAndPlay()
	{
		using Temp data = new Temp();
		string bin = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../.."));   // tests/bin, built beside the game server's
		using Proc server = new Proc(Path.Combine(bin, "../../stubs/GameServer/bin", Path.GetRelativePath(bin, AppContext.BaseDirectory), "GameServer.dll"), "--port 0 --data " + data.Dir);
		string proxy = "http://" + server.Line().Split(' ').Last();
		using Game a = new Game(net + "20", ("http_proxy", proxy)), b = new Game(net + "21", ("http_proxy", proxy));
		a.Room("wifi", "Mei");
		using HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });
		Until("A's room on the list", s => new StreamReader(http.Send(new HttpRequestMessage(HttpMethod.Get, proxy + "/master/list?gameType=Badminton2")).Content.ReadAsStream()).ReadToEnd().Contains(net + "20|"), a);
		b.Room("wifi", "Leo");
		Match(a, b, a);
	}

	[Fact]
	public void BluetoothGamesMeetByThePeerPickerAndPlay()
	{
		using Temp temp = new Temp();
		string dir = temp.Dir;
		using Game a = new Game(net + "30", ("BADMINTON_GAMEKIT_DIR", dir)), b = new Game(net + "31", ("BADMINTON_GAMEKIT_DIR", dir));
		a.Room("bluetooth", "Mei");
		Until("A's pick in the folder", s => Directory.GetFiles(dir).Length != 0, a);
		b.Room("bluetooth", "Leo");
		Match(a, b, b);
	}
}
