/*
 * Links this game to one opponent and relays match messages between them. In local mode the link
 * is built from the chosen game ID, in wifi mode from the master server's room list, and in
 * bluetooth mode through GameKit. Messages are "kind|fields" strings: send writes them and
 * _receive dispatches them. The start and ready handshakes each keep a flag for this side and one
 * for the other side, so neither game goes ahead alone. allReset clears all link state, while
 * otherLeft clears only the handshake and link flags.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

[System.Serializable]
public class server : MonoBehaviour
{
	public string searchText = "Searching...";
	public string gameType = "Badminton2";
	bool meStart, otherStart;//both pressed play
	bool meReady, otherReady;//both ready for the round
	/// <summary>
	/// hosting means this game registered a room. connecting means a Connect awaits its result.
	/// linked holds online() as of the last run, so player info is sent once per new link.
	/// listAsked delays hosting until a host list has been requested once.
	/// </summary>
	bool portSet, hosting, connecting, linked, listAsked;
	/// <summary>
	/// The local host ID last connected to; -1 makes the first local run connect.
	/// </summary>
	int joined = -1;

	void OnEnable (){
		// Subscribed only while enabled, so allReset's enabled switch also attaches and detaches
		// the GameKit events.
		GameKitManager.dataReceived += _receive;
		GameKitManager.peerLeft += otherLeft;
	}
	void OnDisable (){
		GameKitManager.dataReceived -= _receive;
		GameKitManager.peerLeft -= otherLeft;
	}

	public virtual void allReset (){
		if(hosting) MasterServer.UnregisterHost();
		Network.Disconnect();
		GameKitBinding.disconnect();
		meStart = otherStart = meReady = otherReady = portSet = hosting = connecting = linked = listAsked = false;
		joined = -1;
		// Until the other game's player arrives, the opponent's place holds the last one chosen.
		data.player._agent(1, data.player.id[1]);
		int mode = data.Game.mode;
		// Outside these modes shootBall and dropGround send nothing.
		enabled = mode == state.wifi || mode == state.local || mode == state.bluetooth;
	}

	public virtual void run (){
		int mode = data.Game.mode;
		if(mode == state.local){
			string address = Network.player.ipAddress;
			IAP.ipMy = int.Parse(address.Substring(address.LastIndexOf('.')+1));
			if(!portSet && data.Game.selection.choosePort){
				portSet = true;
				data.Game.selection.choosePort.reset();
			}
			// The game whose ID is chosen hosts; the others join it.
			if(IAP.ipJoin == IAP.ipMy){
				// An existing server is left running, so repeated runs don't restart it.
				if(!Network.isServer){
					Network.Disconnect();
					connecting = false;
					Network.InitializeServer(1, IAP.serverPort, false);
				}
			}else if(joined != IAP.ipJoin || (!connecting && Network.connections.Length == 0)){
				Network.Disconnect();
				joined = IAP.ipJoin;
				connecting = true;
				Network.Connect(address.Substring(0, address.LastIndexOf('.')+1)+IAP.ipJoin, IAP.serverPort);
			}
		}else if(mode == state.wifi){
			if(IAP.useMyHost){
				MasterServer.ipAddress = IAP.urlServer;
				MasterServer.port = IAP.masterPort;
			}
			if(Network.connections.Length == 0 && !connecting){
				HostData room = null;
				foreach(HostData h in MasterServer.PollHostList())
					if(h.ip[0] != Network.player.ipAddress){ room = h; break; }
				// Of two games that hosted at once, the one with the higher address joins the other.
				if(room != null && (!hosting || string.CompareOrdinal(room.ip[0], Network.player.ipAddress) < 0)){
					if(hosting) MasterServer.UnregisterHost();
					Network.Disconnect();
					hosting = false;
					connecting = true;
					Network.Connect(room);
				}else if(!hosting && listAsked){
					hosting = true;
					Network.InitializeServer(1, IAP.serverPort, false);
					MasterServer.RegisterHost(gameType, data.player._agentName(0));
				}
				listAsked = true;
				MasterServer.RequestHostList(gameType);
			}
		}
		// Runs only on the change from offline to online.
		if(online() && !linked) StartCoroutine(sendPlayerInfo());
		linked = online();
	}

	public virtual bool online (){
		return Network.connections.Length != 0 || GameKitManager.connectedPeers.Count != 0;
	}

	void OnConnectedToServer (){ connecting = false; }
	void OnFailedToConnect (NetworkConnectionError error){ connecting = false; }
	void OnPlayerDisconnected (NetworkPlayer player){ otherLeft(); }
	void OnDisconnectedFromServer (NetworkDisconnection info){
		// Only a lost connection counts as the opponent leaving, not a Disconnect made here.
		if(info == NetworkDisconnection.LostConnection) otherLeft();
	}

	public virtual void otherLeft (){
		meStart = otherStart = meReady = otherReady = linked = false;
		if(data.Game.menu.process == state.onPlaying) data.Game.menu.backRoom();
		else if(data.Game.selection) data.Game.selection.StartCoroutine(data.Game.selection._disconnected());
	}

	public virtual void send (string kind, string text){
		if(data.Game.mode == state.bluetooth) GameKitBinding.sendData(kind+"|"+text);
		else if(Network.connections.Length != 0) networkView.RPC("_receive", RPCMode.Others, kind+"|"+text);
	}

	[RPC]
	public virtual void _receive (string message){
		string[] get = message.Split('|');
		switch(get[0]){
			case "info":
				// Substring(5) drops "info|" and passes the whole serialized record, which itself
				// contains '|'.
				if(data.Game.selection) data.Game.selection._setPlayerInfo(message.Substring(5));
				break;
			case "start":
				otherStart = true;
				bothStart();
				break;
			case "ready":
				otherReady = true;
				// "go" sets otherReady but never answers, so the exchange stops there.
				if(meReady) send("go", string.Empty);
				break;
			case "go":
				otherReady = true;
				break;
			case "shoot":
				if(data.Game.ball) data.Game.ball._setPower(turn(get[1]), turn(get[2]), float.Parse(get[3], CultureInfo.InvariantCulture));
				break;
			case "drop":
				if(data.Game.ball) data.Game.ball._dropGround(int.Parse(get[1]), turn(get[2]), turn(get[3]), turn(get[4]));
				break;
		}
	}

	public virtual string v3 (Vector3 v){
		// "R" with the invariant culture round-trips each float exactly. The commas between
		// components never clash with '|'.
		return v.x.ToString("R", CultureInfo.InvariantCulture)+","+v.y.ToString("R", CultureInfo.InvariantCulture)+","+v.z.ToString("R", CultureInfo.InvariantCulture);
	}

	// The other game sees the court turned round.
	public virtual Vector3 turn (string text){
		Vector3 v = Math.str2v3(text);
		// Negates x and z and keeps height: (1,2,3) becomes (-1,2,-3).
		return new Vector3(-v.x, v.y, -v.z);
	}

	public virtual IEnumerator sendPlayerInfo (){
		send("info", data.Game.selection._getPlayerInfo());
		yield break;
	}

	public virtual IEnumerator gameStart (){
		if(online()){
			meStart = true;
			data.Game.selection.StartCoroutine(data.Game.selection._showReady(true));
			send("start", string.Empty);
			// Begins now if the other's "start" already arrived; otherwise _receive begins the
			// game when it comes.
			bothStart();
		}
		yield break;
	}

	public virtual void bothStart (){
		if(meStart && otherStart){
			// Cleared first, so each later start needs both sides again.
			meStart = otherStart = false;
			data.Game.menu.gameStart();
		}
	}

	public virtual void gameQuit (){
		allReset();
		data.Game.menu.makeMenu(data.Game.menu.list[0]);
		data.Game.manager.makeStage(0);
	}

	public virtual void gameReadyReset (){
		meReady = otherReady = false;
	}

	public virtual IEnumerator gameReady (){
		meReady = true;
		send("ready", string.Empty);
		yield break;
	}

	public virtual bool allReady (){
		return meReady && otherReady;
	}

	public virtual bool BT_isServer (){
		return data.Game.mode == state.bluetooth && GameKitManager.isHost;
	}

	public virtual IEnumerator shootBall (Vector3 pos, Vector3 pow, float sta){
		if(enabled) send("shoot", v3(pos)+"|"+v3(pow)+"|"+sta.ToString("R", CultureInfo.InvariantCulture));
		yield break;
	}

	public virtual IEnumerator dropGround (int who, Vector3 pos, Vector3 vel, Vector3 point){
		if(enabled) send("drop", who+"|"+v3(pos)+"|"+v3(vel)+"|"+v3(point));
		yield break;
	}
}
