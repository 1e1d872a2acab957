/*
 * Keeps money, purchases, score counters, device strings and network addresses and ports in static
 * fields that other classes read and set directly. moneyChange and reset are the only members that
 * act on them. reset puts money back to 500 and clears the purchases, the five counters and the
 * two unlock flags, and it leaves the device, path and network fields as they are.
 */
using UnityEngine;
using System.Collections.Generic;

// The game's global purchase, score and network state.
[System.Serializable]
public class IAP : MonoBehaviour {
	[System.NonSerialized]
	public static int money = 500;
	[System.NonSerialized]
	public static bool store;
	[System.NonSerialized]
	public static List<string> purchaseIDs = new List<string>();
	[System.NonSerialized]
	public static bool baseKit;
	[System.NonSerialized]
	public static bool unlock;
	//scores, as GameCenter takes them
	[System.NonSerialized]
	public static long score, rank, win, lose, bluetooth;
	//device
	[System.NonSerialized]
	public static string sysId = SystemInfo.deviceUniqueIdentifier;
	[System.NonSerialized]
	public static bool coding = true;
	[System.NonSerialized]
	public static string languagePath = "Language/EN/";
	[System.NonSerialized]
	public static GameObject manager, system;
	[System.NonSerialized]
	public static string name;
	[System.NonSerialized]
	public static string device = "Android";
	[System.NonSerialized]
	public static string platform = "android";
	[System.NonSerialized]
	public static bool cracked = false;
	//network
	[System.NonSerialized]
	public static int ipMy, ipJoin;
	[System.NonSerialized]
	public static string urlServer = string.Empty;//empty until getSetting finds the server
	[System.NonSerialized]
	public static string[] urlServerT = new string[]{"www.NormeVan.example", "NormeVan.example"};
	[System.NonSerialized]
	public static string urlIP = "http://www.NormeVan.example/ip.php";
	[System.NonSerialized]
	public static string urlAPK;
	[System.NonSerialized]
	public static bool useMyHost;
	[System.NonSerialized]
	public static int masterPort = 23466;
	[System.NonSerialized]
	public static int serverPort = 25001;
	[System.NonSerialized]
	public static bool payment;

	public static int moneyChange (int delta) {
		// No bound is kept: a negative delta spends and can take money below zero. From 500,
		// moneyChange(-200) returns 300.
		money += delta;
		return money;
	}

	// A new player's state.
	public static void reset () {
		money = 500;
		purchaseIDs.Clear();
		score = rank = win = lose = bluetooth = 0;
		baseKit = unlock = false;
	}
}
