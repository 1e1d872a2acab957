// Stand-in for the GameKit bluetooth plugin (GameKitBinding, GameKitManager): instead of the phone's peer picker, two
// games on this machine find each other through files in a rendezvous folder (environment BADMINTON_GAMEKIT_DIR,
// default <temp>/badminton-gamekit) and link over loopback TCP (UnityEngine.NetLink) from their own addresses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public static class GameKitManager
{
	/// <summary>The other game's address once linked.</summary>
	public static List<string> connectedPeers { get; } = new List<string>();
	/// <summary>True on the game that listened and was connected to.</summary>
	public static bool isHost { get; internal set; }
	/// <summary>Raised on the frame loop for each text message.</summary>
	public static event Action<string> dataReceived;
	/// <summary>Raised on the frame loop when the link drops.</summary>
	public static event Action peerLeft;

	internal static void Received(string text) => dataReceived?.Invoke(text);
	internal static void Left() => peerLeft?.Invoke();
}

public static class GameKitBinding
{
	static readonly string dir = Environment.GetEnvironmentVariable("BADMINTON_GAMEKIT_DIR") is { Length: > 0 } d
		? d : Path.Combine(Path.GetTempPath(), "badminton-gamekit");
	static TcpListener listener;
	static string myFile;   // "address_port", while a pick runs
	static NetLink link;

	static GameKitBinding() { AppDomain.CurrentDomain.ProcessExit += (s, e) => StopPick(); }

	/// <summary>Connects to a game whose pick is running, else starts this game's pick (listens and leaves its file).
	/// While both pick, the game with the later file name connects to the other.</summary>
	public static void showPeerPicker(bool useNearby)
	{
		if (link != null) return;
		Directory.CreateDirectory(dir);
		string mine = myFile == null ? null : Path.GetFileName(myFile);
		foreach (var f in Directory.GetFiles(dir).OrderBy(Path.GetFileName, StringComparer.Ordinal))
		{
			string name = Path.GetFileName(f);
			if (mine != null && string.CompareOrdinal(name, mine) >= 0) break;
			TcpClient c;
			try
			{
				int us = name.LastIndexOf('_');
				c = NetLink.Dial(name.Substring(0, us), int.Parse(name.Substring(us + 1)));
			}
			catch (Exception) { Delete(f); continue; } // nobody there any more
			Delete(f);
			StopPick();
			Link(c, false);
			return;
		}
		if (listener != null) return;
		listener = NetLink.Listen(0, Accepted);
		myFile = Path.Combine(dir, NetLink.Own + "_" + ((IPEndPoint)listener.LocalEndpoint).Port);
		File.WriteAllText(myFile, "");
	}

	static void Accepted(TcpListener l, TcpClient c)
	{
		if (listener != l || link != null) { c.Close(); return; }
		StopPick();
		Link(c, true);
	}

	static void Link(TcpClient c, bool host)
	{
		link = new NetLink(c, (l, m) => GameKitManager.Received(m[0]), l =>
		{
			link = null;
			GameKitManager.connectedPeers.Clear();
			GameKitManager.isHost = false;
			GameKitManager.Left();
		});
		GameKitManager.connectedPeers.Clear();
		GameKitManager.connectedPeers.Add(link.ip);
		GameKitManager.isHost = host;
	}

	public static void sendData(string text) => link?.Send(text);

	/// <summary>Closes the link and the pick; no message here, the other side gets peerLeft.</summary>
	public static void disconnect()
	{
		link?.Close();
		link = null;
		StopPick();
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
