// Stand-in for the game's web server: the settings (/test.htm, /badminton/index.php), tester list,
// player roster (GameData.php), error report and master-server room list endpoints that the game
// reaches at its fixed addresses. For running on this machine only: it listens on 127.0.0.1, answers
// both proxy requests (absolute-form, as sent by a game started with http_proxy=http://127.0.0.1:PORT)
// and direct ones itself, routing by the path only; it forwards nothing.
//
// dotnet run --project stubs/GameServer -- [--port N] [--settings FILE] [--data DIR] [--set key=value]...

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

static class GameServer
{
	const string Usage = "usage: GameServer [--port N] [--settings FILE] [--data DIR] [--set key=value]...";

	static readonly Dictionary<string, string> settings = new()
	{
		["apk"] = "http://www.NormeVan.example/Badminton2.apk",
		["useMyHost"] = "true", ["masterPort"] = "23466", ["serverPort"] = "25001",
		["payment"] = "false", ["testers"] = "",
	};
	static string dataDir;
	static readonly object gate = new();
	static readonly List<Room> rooms = new();

	record Room(string GameType, string GameName, string Comment, string Ip, string Port);

	class HttpError(int status, string message) : Exception(message) { public int Status = status; }

	static async Task<int> Main(string[] args)
	{
		try
		{
			int port = 8080;
			string settingsFile = Path.Combine(AppContext.BaseDirectory, "settings.txt");
			var overrides = new List<string>();
			if (args.Length % 2 != 0) throw new ArgumentException(Usage);
			for (int i = 0; i < args.Length; i += 2)
			{
				string value = args[i + 1];
				switch (args[i])
				{
					case "--port": port = int.Parse(value); break;
					case "--settings": settingsFile = value; break;
					case "--data": dataDir = value; break;
					case "--set": overrides.Add(value); break;
					default: throw new ArgumentException(Usage);
				}
			}
			foreach (string line in File.ReadAllLines(settingsFile)) SetSetting(line, settingsFile);
			foreach (string line in overrides) SetSetting(line, "--set");
			bool.Parse(settings["useMyHost"]); bool.Parse(settings["payment"]);
			int.Parse(settings["masterPort"]); int.Parse(settings["serverPort"]);

			dataDir ??= Path.Combine(Path.GetTempPath(), "badminton-gameserver-" + port);
			Directory.CreateDirectory(dataDir);

			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine($"listening on 127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
			while (true)
			{
				TcpClient client = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => Serve(client));
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("GameServer: " + e.Message);
			return 1;
		}
	}

	static void SetSetting(string line, string from)
	{
		line = line.Trim();
		if (line == "" || line.StartsWith('#')) return;
		int eq = line.IndexOf('=');
		string key = eq < 0 ? line : line[..eq].Trim();
		if (eq < 0 || !settings.ContainsKey(key)) throw new FormatException($"{from}: not a known key=value: {line}");
		settings[key] = line[(eq + 1)..].Trim();
	}

	static async Task Serve(TcpClient client)
	{
		using (client)
		{
			NetworkStream stream = client.GetStream();
			using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
			string method = "-", path = "-", body;
			int status;
			try
			{
				(method, path, var query, var form) = await ReadRequest(stream, timeout.Token);
				(status, body) = Handle(method, path, query, form);
			}
			catch (Exception e) when (e is OperationCanceledException or IOException or EndOfStreamException) { return; }
			catch (HttpError e) { (status, body) = (e.Status, e.Message); }
			catch (FormatException e) { (status, body) = (400, e.Message); }
			catch (Exception e) { (status, body) = (500, e.Message); }
			Console.WriteLine($"{method} {path} {status}");
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				string head = $"HTTP/1.1 {status} {Reason(status)}\r\nContent-Type: text/plain; charset=utf-8\r\n"
					+ $"Content-Length: {bytes.Length}\r\nConnection: close\r\n\r\n";
				await stream.WriteAsync(Encoding.ASCII.GetBytes(head), timeout.Token);
				await stream.WriteAsync(bytes, timeout.Token);
				client.Client.Shutdown(SocketShutdown.Send);
			}
			catch (Exception e) when (e is OperationCanceledException or IOException or SocketException) { }
		}
	}

	static async Task<(string, string, Dictionary<string, string>, Dictionary<string, string>)> ReadRequest(Stream stream, CancellationToken ct)
	{
		// The request line and headers, up to the blank line.
		byte[] buf = new byte[65536];
		int filled = 0, end;
		while ((end = buf.AsSpan(0, filled).IndexOf("\r\n\r\n"u8)) < 0)
		{
			if (filled == buf.Length) throw new HttpError(431, "headers too large");
			int n = await stream.ReadAsync(buf.AsMemory(filled), ct);
			if (n == 0) throw new EndOfStreamException();
			filled += n;
		}
		string[] lines = Encoding.Latin1.GetString(buf, 0, end).Split("\r\n");
		string[] first = lines[0].Split(' ');
		if (first.Length != 3) throw new FormatException("bad request line");
		string target = first[1];
		if (!target.StartsWith('/')) target = new Uri(target).PathAndQuery; // absolute-form: drop host and port
		int q = target.IndexOf('?');
		string path = Uri.UnescapeDataString(q < 0 ? target : target[..q]);
		var query = ParseForm(q < 0 ? "" : target[(q + 1)..]);

		var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		foreach (string line in lines.Skip(1))
		{
			int colon = line.IndexOf(':');
			if (colon > 0) headers[line[..colon].Trim()] = line[(colon + 1)..].Trim();
		}
		if (headers.ContainsKey("Transfer-Encoding")) throw new HttpError(411, "send a Content-Length");
		int length = headers.TryGetValue("Content-Length", out string cl) ? int.Parse(cl) : 0;
		if (length < 0 || length > 16 << 20) throw new HttpError(413, "body too large");

		// The body: what came with the headers, then the rest.
		byte[] body = new byte[length];
		int have = Math.Min(length, filled - (end + 4));
		Array.Copy(buf, end + 4, body, 0, have);
		if (have < length && headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
			await stream.WriteAsync("HTTP/1.1 100 Continue\r\n\r\n"u8.ToArray(), ct);
		await stream.ReadExactlyAsync(body.AsMemory(have), ct);
		return (first[0], path, query, ParseForm(Encoding.UTF8.GetString(body)));
	}

	static Dictionary<string, string> ParseForm(string text)
	{
		var fields = new Dictionary<string, string>();
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			fields[WebUtility.UrlDecode(eq < 0 ? pair : pair[..eq])] = eq < 0 ? "" : WebUtility.UrlDecode(pair[(eq + 1)..]);
		}
		return fields;
	}

	static (int, string) Handle(string method, string path, Dictionary<string, string> query, Dictionary<string, string> form)
	{
		string Field(string name) => form.TryGetValue(name, out string v) ? v : "";
		void Require(string wanted) { if (method != wanted) throw new HttpError(405, "use " + wanted); }
		string rosterFile = Path.Combine(dataDir, "GameData.csv");

		switch (path)
		{
			case "/test.htm":
				return (200, "Done");
			case "/badminton/index.php":
				return (200, $"android|{settings["apk"]}\n"
					+ $"port|{settings["useMyHost"]}|{settings["masterPort"]}|{settings["serverPort"]}\n"
					+ $"payment|{settings["payment"]}");
			case "/Projects/Badminton/TesterList.php":
				return (200, string.Join("\n", settings["testers"].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)));
			case "/Projects/Badminton/GameData.php":
				lock (gate)
				{
					if (method == "GET") return (200, File.Exists(rosterFile) ? Encoding.UTF8.GetString(File.ReadAllBytes(rosterFile)) : "");
					Require("POST");
					if (!form.TryGetValue("NewData", out string roster)) throw new HttpError(400, "no NewData field");
					File.WriteAllBytes(rosterFile, Encoding.UTF8.GetBytes(roster));
					return (200, "OK");
				}
			case "/projects/report/index.php":
				Require("POST");
				lock (gate) File.AppendAllText(Path.Combine(dataDir, "reports.txt"), $"subject: {Field("subject")}\ncontent: {Field("content")}\n----\n");
				return (200, "OK");
			case "/master/register":
				Require("POST");
				if (Field("ip") == "" || Field("port") == "") throw new HttpError(400, "ip and port are needed");
				lock (gate)
				{
					rooms.RemoveAll(r => r.Ip == Field("ip") && r.Port == Field("port"));
					rooms.Add(new Room(Field("gameType"), Field("gameName"), Field("comment"), Field("ip"), Field("port")));
				}
				return (200, "OK");
			case "/master/unregister":
				Require("POST");
				lock (gate) rooms.RemoveAll(r => r.Ip == Field("ip") && r.Port == Field("port"));
				return (200, "OK");
			case "/master/list":
				Require("GET");
				query.TryGetValue("gameType", out string type);
				lock (gate)
					return (200, string.Join("\n", rooms.Where(r => type == null || r.GameType == type)
						.Select(r => $"{r.GameName}|{r.Ip}|{r.Port}|{r.Comment}")));
			default:
				return (404, "not found");
		}
	}

	static string Reason(int status) => status switch
	{
		200 => "OK", 400 => "Bad Request", 404 => "Not Found", 405 => "Method Not Allowed",
		411 => "Length Required", 413 => "Content Too Large", 431 => "Request Header Fields Too Large", _ => "Internal Server Error",
	};
}
