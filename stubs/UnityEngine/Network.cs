// Stand-in for Unity's networking (Network, NetworkView RPCs, MasterServer): games on this machine talk over loopback
// TCP, each from its own address (environment BADMINTON_ADDRESS, default 127.0.0.1); the room list is kept by the
// game-server stand-in over HTTP (through http_proxy). What arrives reaches scripts on the frame loop only.
// NetLink, the message link, is shared with the GameKit stand-in. See notes/network-spec.md.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum NetworkConnectionError { NoError, CreateSocketOrThreadFailure, ConnectionFailed, TooManyConnectedPlayers }
	public enum NetworkDisconnection { LostConnection, Disconnected }
	public enum RPCMode { Server, Others, All }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPCAttribute : Attribute { }

	public struct NetworkPlayer
	{
		public string ipAddress;
		public int port;
		public NetworkPlayer(string ipAddress, int port) { this.ipAddress = ipAddress; this.port = port; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.ipAddress == b.ipAddress && a.port == b.port;
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => !(a == b);
		public override string ToString() => ipAddress;
	}

	public class HostData
	{
		public string gameName, comment;
		public string[] ip;
		public int port;
	}

	/// <summary>One TCP connection carrying messages (string arrays). Messages and the drop are handed to the frame loop.</summary>
	public sealed class NetLink
	{
		/// <summary>This game's own address.</summary>
		public static readonly IPAddress Own = IPAddress.Parse(Environment.GetEnvironmentVariable("BADMINTON_ADDRESS") is { Length: > 0 } a ? a : "127.0.0.1");
		static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();

		static NetLink()
		{
			Engine.BeforeUpdate += () =>
			{
				for (int n = inbox.Count; n > 0 && inbox.TryDequeue(out var act); n--)
					try { act(); } catch (Exception e) { Engine.Report(e); }
			};
		}

		/// <summary>Runs the action on the frame loop, in the next BeforeUpdate.</summary>
		public static void Post(Action act) => inbox.Enqueue(act);

		/// <summary>Listens on the own address; each accepted connection is handed to the frame loop.</summary>
		public static TcpListener Listen(int port, Action<TcpListener, TcpClient> accepted)
		{
			var l = new TcpListener(Own, port);
			l.Start();
			new Thread(() =>
			{
				try { while (true) { var c = l.AcceptTcpClient(); Post(() => accepted(l, c)); } }
				catch (Exception) { }
			}) { IsBackground = true }.Start();
			return l;
		}

		/// <summary>A connection from the own address (any port); throws when refused.</summary>
		public static TcpClient Dial(string ip, int port)
		{
			var c = new TcpClient(new IPEndPoint(Own, 0));
			try { c.Connect(ip, port); return c; }
			catch { c.Close(); throw; }
		}

		/// <summary>Engine.Reset: every link, listener and pick closed without messages; nothing left queued.</summary>
		public static void Reset()
		{
			Network.Close(false);
			GameKitBinding.disconnect();
			MasterServer.ClearHostList();
			inbox.Clear();
		}

		readonly TcpClient tcp;
		readonly BinaryWriter writer;
		volatile bool closed;
		/// <summary>The other end.</summary>
		public readonly string ip;
		public readonly int port;

		/// <summary>Starts reading; received and lost run on the frame loop, never after Close.</summary>
		public NetLink(TcpClient tcp, Action<NetLink, string[]> received, Action<NetLink> lost)
		{
			this.tcp = tcp;
			tcp.NoDelay = true;
			var end = (IPEndPoint)tcp.Client.RemoteEndPoint;
			ip = end.Address.ToString();
			port = end.Port;
			writer = new BinaryWriter(tcp.GetStream());
			var reader = new BinaryReader(tcp.GetStream());
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						var m = new string[reader.ReadInt32()];
						for (int i = 0; i < m.Length; i++) m[i] = reader.ReadString();
						Post(() => { if (!closed) received(this, m); });
					}
				}
				catch (Exception) { }
				Post(() => { if (!closed) { Close(); lost(this); } });
			}) { IsBackground = true }.Start();
		}

		public void Send(params string[] m)
		{
			if (closed) return;
			try
			{
				lock (writer)
				{
					writer.Write(m.Length);
					foreach (var s in m) writer.Write(s);
					writer.Flush();
				}
			}
			catch (Exception) { } // the reader sees the drop
		}

		public void Close() { closed = true; tcp.Close(); }
	}

	public static class Network
	{
		static TcpListener listener;
		static int maxClients;
		static readonly List<NetLink> clients = new List<NetLink>();
		static NetLink server;   // a client's link to its server
		static bool greeted;     // the server accepted us
		static object attempt;   // the Connect under way

		public static NetworkPlayer player => new NetworkPlayer(NetLink.Own.ToString(), listener == null ? 0 : ((IPEndPoint)listener.LocalEndpoint).Port);
		public static bool isServer => listener != null;
		public static bool isClient => server != null && greeted;
		public static NetworkPlayer[] connections =>
			isServer ? clients.Select(Player).ToArray() : isClient ? new[] { Player(server) } : new NetworkPlayer[0];

		static NetworkPlayer Player(NetLink l) => new NetworkPlayer(l.ip, l.port);

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (isServer || server != null || attempt != null) return NetworkConnectionError.CreateSocketOrThreadFailure;
			try { listener = NetLink.Listen(listenPort, Accepted); }
			catch (Exception) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
			maxClients = connections;
			var l = listener;
			NetLink.Post(() => { if (listener == l) Engine.SendToAll("OnServerInitialized"); });
			return NetworkConnectionError.NoError;
		}

		static void Accepted(TcpListener l, TcpClient c)
		{
			if (listener != l) { c.Close(); return; }
			var link = new NetLink(c, Received, Lost);
			if (clients.Count >= maxClients) { link.Send("full"); link.Close(); return; }
			clients.Add(link);
			link.Send("hello");
			Engine.SendToAll("OnPlayerConnected", Player(link));
		}

		public static NetworkConnectionError Connect(HostData host) => Connect(host.ip, host.port);
		public static NetworkConnectionError Connect(string ip, int port) => Connect(new[] { ip }, port);
		public static NetworkConnectionError Connect(string[] ips, int port)
		{
			if (isServer || server != null || attempt != null) return NetworkConnectionError.ConnectionFailed;
			var me = attempt = new object();
			Task.Run(() =>
			{
				foreach (var ip in ips)
					try
					{
						var c = NetLink.Dial(ip, port);
						NetLink.Post(() =>
						{
							if (attempt == me) server = new NetLink(c, Received, Lost);
							else c.Close();
						});
						return;
					}
					catch (Exception) { }
				NetLink.Post(() => Failed(me, NetworkConnectionError.ConnectionFailed));
			});
			return NetworkConnectionError.NoError;
		}

		static void Failed(object me, NetworkConnectionError error)
		{
			if (attempt != me) return;
			attempt = null;
			server?.Close();
			server = null;
			Engine.SendToAll("OnFailedToConnect", error);
		}

		static void Received(NetLink l, string[] m)
		{
			if (m[0] == "hello" && l == server)
			{
				greeted = true;
				attempt = null;
				Engine.SendToAll("OnConnectedToServer");
			}
			else if (m[0] == "full" && l == server) Failed(attempt, NetworkConnectionError.TooManyConnectedPlayers);
			else if (m[0] == "rpc") Invoke(m[1], m[2], m.Skip(3).Select(Decode).ToArray());
		}

		static void Lost(NetLink l)
		{
			if (clients.Remove(l)) Engine.SendToAll("OnPlayerDisconnected", Player(l));
			else if (l != server) return;
			else if (!greeted) Failed(attempt, NetworkConnectionError.ConnectionFailed);
			else
			{
				server = null;
				greeted = false;
				Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
			}
		}

		public static void Disconnect() => Close(true);

		/// <summary>Closes everything (and takes this game's room off the master server); tell: this side gets OnDisconnectedFromServer next frame.</summary>
		internal static void Close(bool tell)
		{
			bool was = isServer || isClient;
			listener?.Stop();
			listener = null;
			clients.ForEach(l => l.Close());
			clients.Clear();
			server?.Close();
			server = null;
			greeted = false;
			attempt = null;
			MasterServer.UnregisterHost();
			if (was && tell) NetLink.Post(() => Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
		}

		internal static void Send(string[] m)
		{
			foreach (var l in clients) l.Send(m);
			if (isClient) server.Send(m);
		}

		/// <summary>Calls the method on every behaviour of the active objects that hold a NetworkView and have that name.</summary>
		internal static void Invoke(string objectName, string method, object[] args)
		{
			foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView)))
				if (v.gameObject.name == objectName)
					foreach (var b in v.gameObject.components.OfType<MonoBehaviour>().ToArray())
						if (!b.destroyed) Engine.Call(b, method, args);
		}

		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		internal static string Encode(object a) => a switch
		{
			string s => "s" + s,
			int i => "i" + i.ToString(inv),
			float f => "f" + f.ToString(inv),
			bool b => b ? "b1" : "b0",
			Vector3 v => "v" + v.x.ToString(inv) + " " + v.y.ToString(inv) + " " + v.z.ToString(inv),
			_ => throw new ArgumentException("RPC argument type not supported: " + a?.GetType()),
		};

		static object Decode(string s)
		{
			string t = s.Substring(1);
			switch (s[0])
			{
				case 's': return t;
				case 'i': return int.Parse(t, inv);
				case 'f': return float.Parse(t, inv);
				case 'b': return t == "1";
				default:
					var p = t.Split(' ').Select(x => float.Parse(x, inv)).ToArray();
					return new Vector3(p[0], p[1], p[2]);
			}
		}
	}

	public class NetworkView : Behaviour
	{
		/// <summary>Others: the other game(s); Server: the server (here, on the server); All: the others, then here at once.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			var m = new[] { "rpc", gameObject.name, name }.Concat(args.Select(Network.Encode)).ToArray();
			bool here = mode == RPCMode.All || mode == RPCMode.Server && Network.isServer;
			if (mode != RPCMode.Server || !Network.isServer) Network.Send(m);
			if (here) Network.Invoke(gameObject.name, name, args);
		}
	}

	public partial class Component { public NetworkView networkView => (NetworkView)GetComponent(typeof(NetworkView)); }
	public sealed partial class GameObject { public NetworkView networkView => (NetworkView)GetComponent(typeof(NetworkView)); }

	/// <summary>The room list, kept by the game server at http://ipAddress:port/master/ (reached through http_proxy).</summary>
	public static class MasterServer
	{
		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static Task chain = Task.CompletedTask;   // requests go out one after another, in call order
		static volatile HostData[] hosts = new HostData[0];
		static string[] registered;              // ip, port of this game's room

		static void Queue(HttpMethod method, string path, Dictionary<string, string> form, Action<string> done = null)
		{
			var req = new HttpRequestMessage(method, "http://" + ipAddress + ":" + port + path);
			if (form != null) req.Content = new FormUrlEncodedContent(form);
			lock (http)
				chain = chain.ContinueWith(_ =>
				{
					try
					{
						using var res = http.Send(req);
						if (res.IsSuccessStatusCode) done?.Invoke(res.Content.ReadAsStringAsync().Result);
					}
					catch (Exception) { }
				}, TaskScheduler.Default);
		}

		public static void RegisterHost(string gameType, string gameName, string comment = "")
		{
			registered = new[] { Network.player.ipAddress, Network.player.port.ToString() };
			Queue(HttpMethod.Post, "/master/register", new Dictionary<string, string> {
				["gameType"] = gameType, ["gameName"] = gameName, ["comment"] = comment ?? "", ["ip"] = registered[0], ["port"] = registered[1] });
		}

		public static void UnregisterHost()
		{
			if (registered == null) return;
			Queue(HttpMethod.Post, "/master/unregister", new Dictionary<string, string> { ["ip"] = registered[0], ["port"] = registered[1] });
			registered = null;
		}

		public static void RequestHostList(string gameType)
		{
			Queue(HttpMethod.Get, "/master/list?gameType=" + Uri.EscapeDataString(gameType), null, body => hosts =
				body.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split('|', 4)).Where(f => f.Length == 4)
					.Select(f => new HostData { gameName = f[0], ip = new[] { f[1] }, port = int.Parse(f[2]), comment = f[3] }).ToArray());
		}

		public static HostData[] PollHostList() => hosts;
		public static void ClearHostList() => hosts = new HostData[0];
	}
}
