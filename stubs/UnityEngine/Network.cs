// Stand-in for Unity's networking (Network, NetworkView RPCs, MasterServer): games on this machine talk over loopback TCP
// from their own addresses (BADMINTON_ADDRESS); the room list is the game-server stand-in's, over HTTP (http_proxy).
// What arrives reaches scripts on the frame loop. NetLink is shared with the GameKit stand-in.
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
	/// <summary>
	/// Unity also has the buffered modes OthersBuffered and AllBuffered, which this stub does not
	/// offer.
	/// </summary>
	public enum RPCMode { Server, Others, All }

	public sealed class RPCAttribute : Attribute { }

	public struct NetworkPlayer
	{
		public string ipAddress;
		public int port;
		public NetworkPlayer(string ip, int port) { ipAddress = ip; this.port = port; }
		/// <summary>
		/// This returns the address, while Unity's NetworkPlayer.ToString returns the player's
		/// index number.
		/// </summary>
		public override string ToString() => ipAddress;
	}

	/// <summary>
	/// Unity's HostData also holds fields such as connectedPlayers, playerLimit, useNat and guid,
	/// which this stub lacks.
	/// </summary>
	public class HostData { public string gameName, comment; public string[] ip; public int port; }

	// one TCP connection carrying messages (string arrays); what arrives, and the drop, go to the frame loop
	public sealed class NetLink
	{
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

		// runs on the frame loop, in the next BeforeUpdate
		public static void Post(Action act) => inbox.Enqueue(act);
		public static void Background(Action act) => new Thread(() => { try { act(); } catch (Exception) { } }) { IsBackground = true }.Start();

		public static TcpListener Listen(int port, Action<TcpListener, TcpClient> accepted)
		{
			var l = new TcpListener(Own, port);
			l.Start();
			Background(() => { while (true) { var c = l.AcceptTcpClient(); Post(() => accepted(l, c)); } });
			return l;
		}

		public static TcpClient Dial(string ip, int port)
		{
			var c = new TcpClient(new IPEndPoint(Own, 0));
			try { c.Connect(ip, port); } catch { c.Close(); throw; }
			return c;
		}

		// for Engine.Reset: links, listeners and picks closed quietly, nothing left queued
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
		public readonly string ip; // the other end
		public readonly int port;

		// received and lost run on the frame loop, never after Close
		public NetLink(TcpClient tcp, Action<NetLink, string[]> received, Action<NetLink> lost)
		{
			this.tcp = tcp;
			tcp.NoDelay = true;
			var end = (IPEndPoint)tcp.Client.RemoteEndPoint;
			(ip, port) = (end.Address.ToString(), end.Port);
			writer = new BinaryWriter(tcp.GetStream());
			var reader = new BinaryReader(tcp.GetStream());
			Background(() =>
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
				finally { Post(() => { if (!closed) { Close(); lost(this); } }); }
			});
		}

		public void Send(params string[] m)
		{
			if (!closed)
				try { lock (writer) { writer.Write(m.Length); foreach (var s in m) writer.Write(s); writer.Flush(); } }
				catch (Exception) { } // the reader sees the drop
		}

		public void Close() { closed = true; tcp.Close(); }
	}

	public static class Network
	{
		static TcpListener listener;
		static int maxClients;
		static readonly List<NetLink> clients = new List<NetLink>();
		static NetLink server;   // a client's, to its server
		static bool greeted;     // the server took us
		static object attempt;   // a Connect under way

		public static NetworkPlayer player => new NetworkPlayer(NetLink.Own.ToString(), listener == null ? 0 : ((IPEndPoint)listener.LocalEndpoint).Port);
		public static bool isServer => listener != null;
		public static bool isClient => server != null && greeted;
		public static NetworkPlayer[] connections => isServer ? clients.Select(Player).ToArray() : isClient ? new[] { Player(server) } : new NetworkPlayer[0];

		static NetworkPlayer Player(NetLink l) => new NetworkPlayer(l.ip, l.port);
		static bool Busy => isServer || server != null || attempt != null;

		/// <summary>
		/// useNat is ignored here, while Unity would use NAT punchthrough when it is true.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (Busy) return NetworkConnectionError.CreateSocketOrThreadFailure;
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
			if (Busy) return NetworkConnectionError.ConnectionFailed;
			var me = attempt = new object();
			NetLink.Background(() =>
			{
				foreach (var ip in ips)
					try
					{
						var c = NetLink.Dial(ip, port);
						NetLink.Post(() => { if (attempt == me) server = new NetLink(c, Received, Lost); else c.Close(); });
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
			server?.Close();
			(server, attempt) = (null, null);
			Engine.SendToAll("OnFailedToConnect", error);
		}

		static void Received(NetLink l, string[] m)
		{
			if (m[0] == "rpc") Invoke(m[1], m[2], m.Skip(3).Select(Decode).ToArray());
			else if (l != server) return;
			else if (m[0] == "full") Failed(attempt, NetworkConnectionError.TooManyConnectedPlayers);
			else
			{
				(greeted, attempt) = (true, null);
				Engine.SendToAll("OnConnectedToServer");
			}
		}

		static void Lost(NetLink l)
		{
			if (clients.Remove(l)) Engine.SendToAll("OnPlayerDisconnected", Player(l));
			else if (l != server) return;
			else if (!greeted) Failed(attempt, NetworkConnectionError.ConnectionFailed);
			else
			{
				(server, greeted) = (null, false);
				Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
			}
		}

		public static void Disconnect() => Close(true);

		// closes all, takes the room off the master server; tell: OnDisconnectedFromServer here next frame
		internal static void Close(bool tell)
		{
			bool was = isServer || isClient;
			listener?.Stop();
			clients.ForEach(l => l.Close());
			clients.Clear();
			server?.Close();
			(listener, server, greeted, attempt) = (null, null, false, null);
			MasterServer.UnregisterHost();
			if (was && tell) NetLink.Post(() => Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
		}

		internal static void Send(string[] m)
		{
			foreach (var l in clients) l.Send(m);
			if (isClient) server.Send(m);
		}

		// every behaviour of the active objects of that name that hold a NetworkView
		internal static void Invoke(string objectName, string method, object[] args)
		{
			foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView)))
				if (v.gameObject.name == objectName)
					foreach (var b in v.gameObject.components.OfType<MonoBehaviour>().ToArray())
						if (!b.destroyed) Engine.Call(b, method, args);
		}

		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// Unity's RPCs also carry Quaternion, NetworkPlayer and NetworkViewID arguments, and any
		/// of those throws here.
		/// </summary>
		internal static string Encode(object a) => a switch
		{
			string s => "s" + s,
			int i => "i" + i.ToString(inv),
			float f => "f" + f.ToString(inv),
			bool b => b ? "b1" : "b0",
			Vector3 v => FormattableString.Invariant($"v{v.x} {v.y} {v.z}"),
			_ => throw new ArgumentException("RPC argument type: " + a?.GetType()),
		};

		static object Decode(string s)
		{
			string t = s.Substring(1);
			var p = s[0] == 'v' ? t.Split(' ').Select(x => float.Parse(x, inv)).ToArray() : null;
			return s[0] switch { 's' => t, 'i' => int.Parse(t, inv), 'f' => float.Parse(t, inv), 'b' => t == "1", _ => new Vector3(p[0], p[1], p[2]) };
		}
	}

	public class NetworkView : Behaviour
	{
		// Others: the other game(s); Server: the server (here, on a server); All: the others, then here at once
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			bool local = mode == RPCMode.Server && Network.isServer;
			// Unity addresses the receiving view by its NetworkViewID and calls only methods
			// marked [RPC]. This stub sends the game object's name instead, and the receiver calls
			// any method of that name on every behaviour of each active object so named that holds
			// a NetworkView.
			if (!local) Network.Send(new[] { "rpc", gameObject.name, name }.Concat(args.Select(Network.Encode)).ToArray());
			if (local || mode == RPCMode.All) Network.Invoke(gameObject.name, name, args);
		}
	}

	public partial class Component { public NetworkView networkView => (NetworkView)GetComponent(typeof(NetworkView)); }
	public sealed partial class GameObject { public NetworkView networkView => (NetworkView)GetComponent(typeof(NetworkView)); }

	public static class MasterServer
	{
		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;
		static readonly HttpClient http = new HttpClient(new HttpClientHandler { Proxy = WWW.via });
		static Task chain = Task.CompletedTask;   // requests go out in call order
		static volatile HostData[] hosts = new HostData[0];
		static Dictionary<string, string> registered;   // ip, port of our room

		// the room goes off the list when the game ends, as when a host drops its link to the master server
		static MasterServer() { AppDomain.CurrentDomain.ProcessExit += (s, e) => { UnregisterHost(); chain.ContinueWith(_ => { }).Wait(2000); }; }

		static void Queue(HttpMethod method, string path, Dictionary<string, string> form, Action<string> done = null)
		{
			var req = new HttpRequestMessage(method, "http://" + ipAddress + ":" + port + path);
			if (form != null) req.Content = new FormUrlEncodedContent(form);
			lock (http)
				chain = chain.ContinueWith(_ =>
				{
					using var res = http.Send(req);
					if (res.IsSuccessStatusCode) done?.Invoke(res.Content.ReadAsStringAsync().Result);
				}, TaskScheduler.Default);
		}

		public static void RegisterHost(string gameType, string gameName, string comment = "")
		{
			registered = new Dictionary<string, string> { ["ip"] = Network.player.ipAddress, ["port"] = Network.player.port.ToString() };
			Queue(HttpMethod.Post, "/master/register", new Dictionary<string, string>(registered) { ["gameType"] = gameType, ["gameName"] = gameName, ["comment"] = comment ?? "" });
		}

		public static void UnregisterHost()
		{
			if (registered != null) Queue(HttpMethod.Post, "/master/unregister", registered);
			registered = null;
		}

		public static void RequestHostList(string gameType) =>
			Queue(HttpMethod.Get, "/master/list?gameType=" + Uri.EscapeDataString(gameType), null, body => hosts =
				body.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split('|', 4)).Where(f => f.Length == 4)
					.Select(f => new HostData { gameName = f[0], ip = new[] { f[1] }, port = int.Parse(f[2]), comment = f[3] }).ToArray());

		public static HostData[] PollHostList() => hosts;
		public static void ClearHostList() => hosts = new HostData[0];
	}
}
