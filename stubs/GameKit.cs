// Stand-in for the GameKit bluetooth plugin (GameKitBinding, GameKitManager): for the peer picker, games on this machine
// find each other by files in BADMINTON_GAMEKIT_DIR (default <temp>/badminton-gamekit) and link by UnityEngine.NetLink.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public static class GameKitManager
{
	public static List<string> connectedPeers { get; } = new List<string>(); // the other game's address once linked
	public static bool isHost { get; internal set; }                          // this game listened and was connected to
	public static event Action<string> dataReceived;                          // both raised on the frame loop
	public static event Action peerLeft;

	internal static void Received(string text) => dataReceived?.Invoke(text);
	internal static void Left() => peerLeft?.Invoke();
}

public static class GameKitBinding
{
	static readonly string dir = Environment.GetEnvironmentVariable("BADMINTON_GAMEKIT_DIR") is { Length: > 0 } d ? d : Path.Combine(Path.GetTempPath(), "badminton-gamekit");
	static TcpListener listener;
	static string myFile;   // "address_port", while our pick runs
	static NetLink link;

	static GameKitBinding() { AppDomain.CurrentDomain.ProcessExit += (s, e) => StopPick(); }

	// connects to a game whose pick runs, else starts our pick (listen, leave a file); while both pick, the later name connects
	public static void showPeerPicker(bool useNearby)
	{
		if (link != null) return;
		Directory.CreateDirectory(dir);
		string mine = Path.GetFileName(myFile);
		foreach (var f in Directory.GetFiles(dir).OrderBy(Path.GetFileName, StringComparer.Ordinal))
		{
			string name = Path.GetFileName(f);
			if (mine != null && string.CompareOrdinal(name, mine) >= 0) break;
			TcpClient c;
			try { c = NetLink.Dial(name.Substring(0, name.LastIndexOf('_')), int.Parse(name.Substring(name.LastIndexOf('_') + 1))); }
			catch (Exception) { Delete(f); continue; } // nobody there any more
			Delete(f);
			Link(c, false);
			return;
		}
		if (listener != null) return;
		listener = NetLink.Listen(0, (l, c) => { if (listener == l && link == null) Link(c, true); else c.Close(); });
		File.WriteAllText(myFile = Path.Combine(dir, NetLink.Own + "_" + ((IPEndPoint)listener.LocalEndpoint).Port), "");
	}

	static void Link(TcpClient c, bool host)
	{
		StopPick();
		link = new NetLink(c, (l, m) => GameKitManager.Received(m[0]), l => { Clear(); GameKitManager.Left(); });
		GameKitManager.connectedPeers.Add(link.ip);
		GameKitManager.isHost = host;
	}

	public static void sendData(string text) => link?.Send(text);

	// closes the link and the pick; the other side gets peerLeft
	public static void disconnect()
	{
		link?.Close();
		StopPick();
		Clear();
	}

	static void Clear()
	{
		link = null;
		GameKitManager.connectedPeers.Clear();
		GameKitManager.isHost = false;
	}

	static void StopPick()
	{
		listener?.Stop();
		listener = null;
		if (myFile != null) Delete(myFile);
		myFile = null;
	}

	static void Delete(string f) { try { File.Delete(f); } catch (Exception) { } }
}
