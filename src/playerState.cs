/*
 * Holds the player-side data for a badminton game. `player` builds character models from settings,
 * fills the two agent slots and runs a challenge bracket. `playerState` is one participant, and
 * `playerSetting` holds a character's parts, materials and skill ranges, built either by copying a
 * listed setting or from a CSV table row. `badmintonINI` keeps the rally and score values, while
 * `data` and `state` expose shared static instances and integer codes. `data.playerAsset` must be
 * assigned before any constructor or model builder runs, because they all index its `list`. For a
 * challenge, call `newChallenge`, then `opponent` as players drop out, and `challengeOver` to
 * check whether play continues.
 */
using UnityEngine;


//---------------Player-------------
[System.Serializable]
public class player {
	public string name;
	public float playTime = 0;
	public float totalTime = 0;
	public Camera camera;
	public GameObject stage;
	//-------------Game-------------
	public Transform scene;
	/// <summary>
	/// Holds the `playerSetting` index for each of the two slots; `_agent` writes this and `agent`
	/// at the same index.
	/// </summary>
	public int[] id = new int[2];//每一個人.
	/// <summary>
	/// `agent[0]` is the entry `newChallenge` places into the bracket, and `_agentName` names it
	/// with `IAP.name` when that is set.
	/// </summary>
	public playerState[] agent = new playerState[2];
	public bool canTouch = true;
	public bool canSelect = true;
	//-------------World-------------
	public int playerSum = 16;
	/// <summary>
	/// `newChallenge` sets this to six times `agent[0]`'s `priceUp`; for example, price 300 gives
	/// priceUp 150 and bonus 900.
	/// </summary>
	public int bonus = 0;
	/// <summary>
	/// The index of `agent[0]` inside `challenge`, or -1 when no challenge is running.
	/// </summary>
	public int meID = -1;
	public playerState[] challenge;	
	public Transform[] iconTrans;
	
	/// <summary>
	/// `opponent()` fills this with the live entries in bracket order. It is null unless at least
	/// two entries are live and `agent[0]` is among them.
	/// </summary>
	public playerState[] livePlayers;	
	public playerState opponentPlayer;

	//Local
	public virtual Transform _newRacket (playerState nowAgent) {
		GameObject newShape = Object.Instantiate (
			Resources.Load ("Racket/racket01")
			) as GameObject;
		newShape.transform.name = "racket";
		newShape.transform.parent = nowAgent.model.Find ("root/handR");
		newShape.transform.localPosition = new Vector3(0,0,0.838f) / nowAgent.setting.skill.height;
		newShape.transform.localEulerAngles = new Vector3(0,180,0);
		newShape.transform.localScale = Vector3.one / nowAgent.setting.skill.height;
		
		// This is the hand that `_newPlayer` took from the face prefab and attached to
		// `root/handR`.
		Transform	newHand = nowAgent.model.Find ("root/handR/hand");
		newHand.parent = newShape.transform;
		newHand.localPosition = new Vector3(0,0,0.838f);
		newHand.localEulerAngles = new Vector3(0,180,0);
		return newShape.transform;
	}
	public virtual Transform _newPlayer (int idIN, Transform trans) {
		// Both shorter overloads look the setting up in `data.playerAsset.list`, so `idIN` must be
		// a valid index.
		return _newPlayer (idIN, trans, data.playerAsset.list[idIN].locked);
	}
	public virtual Transform _newPlayer (int idIN, Transform trans, bool locked) {
		return _newPlayer(data.playerAsset.list[idIN], trans, locked);
	}
	public virtual Transform _newPlayer (playerSetting player, Transform trans, bool locked) {
		//mod
		Transform face = ((GameObject)Object.Instantiate (player.mod[0] ? player.mod[0] : 
				data.playerAsset.baseMod[0])).transform;
		Transform hair = ((GameObject)Object.Instantiate (player.mod[1] ? player.mod[1] : 
				data.playerAsset.baseMod[1])).transform;
		Transform cap  = ((GameObject)Object.Instantiate (player.mod[2] ? player.mod[2] : 
				data.playerAsset.baseMod[2])).transform;
		Transform body = ((GameObject)Object.Instantiate (player.mod[3] ? player.mod[3] : 
				data.playerAsset.baseMod[3])).transform;
		
		string iconSource = "Players/shadowMenu";
		
		// The face prefab must have a child named `hand`. It becomes the right hand, and a copy of
		// it is made before reparenting to serve as the left hand.
		Transform handR = face.transform.Find ("hand");
		Transform handL = ((GameObject)Object.Instantiate (handR.gameObject)).transform;
		Transform self = ((GameObject)Object.Instantiate ((GameObject)Resources.Load (iconSource, typeof(GameObject)))).transform;
		self.parent = body;
		face.parent = body.Find ("root/head");
		handR.parent = body.Find ("root/handR");
		handL.parent = body.Find ("root/handL");
		// Zeroes position and rotation after reparenting so each part sits exactly on its bone.
		self.localPosition=  self.localEulerAngles = face.localPosition = face.localEulerAngles = handR.localPosition = handR.localEulerAngles = handL.localPosition = handL.localEulerAngles = Vector3.zero;
		
		// Mirrors the right hand on X because both hands come from the same mesh; the left copy
		// keeps scale 1.
		handR.localScale=new Vector3(-1,1,1);
		
		
		//material
		if (!locked) {
			face.renderer.material = handR.renderer.material = handL.renderer.material = player.mat[0] ? player.mat[0] : 
				data.playerAsset.baseMat[0];
			hair.renderer.material = player.mat[1] ? player.mat[1] : 
				data.playerAsset.baseMat[1];
			if (cap.renderer) cap.renderer.material = player.mat[2] ? player.mat[2] : 
				data.playerAsset.baseMat[2];
			body.Find ("root").renderer.material = player.mat[3] ? player.mat[3] : 
				data.playerAsset.baseMat[3];
		}
		//---------
		hair.parent = face;
		cap.parent = face;//身體(mesh)掉到最底下
		body.parent = trans;
		cap.localPosition = cap.localEulerAngles = hair.localPosition = hair.localEulerAngles = body.localPosition = body.localEulerAngles = Vector3.zero;
		//---------
		body.localScale = player.skill.height * Vector3.one;
		body.name=player.name;
		if (!cap.renderer) Object.Destroy (cap.gameObject);
		return body;
	}	
	//Player Set
	public virtual void _agent (int newID, playerInfo playerIn) {
		_agent(newID, playerIn.id, null);
		agent[newID].opponent = playerIn;
	}	
	public virtual void _agent (int newID, int playerID) {
		_agent(newID, playerID, null);
	}
	/// <summary>
	/// `newID` must be 0 or 1. If `playerID` is past the end of the list, the new state has a null
	/// setting.
	/// </summary>
	public virtual void _agent (int newID, int playerID, Transform playerTrans) {
		id[newID] = playerID;
		agent[newID] = new playerState(playerID);
		agent[newID].root = playerTrans;
		if (data.Game.menuG) data.Game.menuG.upName ();
	}
	/// <summary>
	/// Maps levels of 0–10 onto min..max, using the level × 0.1 as the Lerp factor, which
	/// Mathf.Lerp clamps to 0–1. For example, min 2, max 6 and level 5 give 4. The passed object is
	/// changed in place and then returned.
	/// </summary>
	public virtual playerSetting _exchange_SkillLevel (playerSetting PS) {
		//exchange skill level -> skill.now
		PS.skill.now.speed = Mathf.Lerp (PS.skill.min.speed, PS.skill.max.speed, PS.level.speed * 0.1f);
		PS.skill.now.power = Mathf.Lerp (PS.skill.min.power, PS.skill.max.power, PS.level.power * 0.1f);
		PS.skill.now.stamina=Mathf.Lerp (PS.skill.min.stamina, PS.skill.max.stamina, PS.level.stamina * 0.1f);
		return PS;
	}
	/// <summary>
	/// Returns "None" unless the slot has a non-empty name. Slot 0 prefers `IAP.name`; any other
	/// index reads `agent[1]` and prefers the opponent's name. A name of 8 or more characters
	/// becomes 5 characters plus "...", so "Christopher" becomes "Chris...".
	/// </summary>
	public virtual string _agentName (int idIN) {
		string returnString = "None";
		if (idIN == 0) {
			if (agent[0] != null && agent[0].name != null && agent[0].name != "") returnString = IAP.name == null || IAP.name=="" ? agent[0].name : IAP.name;
		}
		else {
			if (agent[1] != null && agent[1].name != null && agent[1].name != "") returnString = string.IsNullOrEmpty(agent[1].opponent.name) ? agent[1].name : agent[1].opponent.name;
		}
		returnString = returnString.Length >= 8 ? returnString.Substring(0,5) + "..." : returnString;
		return returnString;
	}
	/// <summary>
	/// True only when the three levels add up to exactly 30.
	/// </summary>
	public virtual bool _skill_onTop (playerSkill level) {
		return level.speed + level.power + level.stamina == 30;
	}
	/// <summary>
	/// Returns 0 at once if stamina is already at or below 0. A `mag` above 1, or NaN, is replaced
	/// by 1. The function subtracts mag³ plus 1% of `dis` and floors the result at 0. For example,
	/// 10, 0.5 and 20 give 10 − 0.125 − 0.2 = 9.675.
	/// </summary>
	public virtual float staminaDown (float magNow, float mag, float dis) {
		if (magNow <= 0) return 0;
		if (!(mag <= 1)) mag = 1;
		magNow -= Mathf.Pow(mag, 3) + dis*0.01f;
		return magNow <= 0 ? 0 : magNow;
	}
	/// <summary>
	/// Leaves `opponentPlayer` as it is, so `opponent()` keeps returning the last value.
	/// </summary>
	public virtual void cleanChallenge () {
		bonus = 0;
		meID = -1;
		challenge = null;
		livePlayers = null;
	}
	/// <summary>
	/// Needs `agent[0]` to be set. `agent[0]` goes to a random slot, and each other slot gets a
	/// randomized copy of `id[0]`'s setting.
	/// </summary>
	public virtual playerState newChallenge () {
		data.playerAsset.findAllResource ();
		challenge = new playerState[playerSum];
		bonus = agent[0].setting.priceUp * 6;
		meID = Random.Range (0, playerSum);
		for (int i=0;i<playerSum;i++) {
			if (meID == i) {
				challenge[i] = agent[0];
				agent[0].isMe (i);
			}
			else challenge[i] = new playerState (i, id[0]);
			challenge[i].icon = iconTrans[i].renderer;
		}
		return opponent ();
	}
	/// <summary>
	/// Gathers the live entries in order and pairs the user with a neighbour: an even position
	/// plays the next entry and an odd position plays the previous one. For example, position 4
	/// plays 5, and position 3 plays 2. If the conditions fail, `opponentPlayer` is unchanged.
	/// </summary>
	public virtual playerState opponent () {
		if (challenge != null) {
			int liveIndex=-1;
			int my=-1;
			UnityScript.Lang.Array array=new UnityScript.Lang.Array();
			foreach (playerState p in challenge) if (p.live){
				liveIndex+=1;
				array.Push(p);
				if (p.me) my=liveIndex;
			}
			if (array.length > 1 && my >=0) {
				opponentPlayer = array[my+(my%2==0 ? 1 : -1)] as playerState;
				livePlayers = (playerState[])array.ToBuiltin(typeof(playerState));
			}
			else livePlayers = null;
		}
		return opponentPlayer;
	}
	/// <summary>
	/// Returns null when `challenge` or `livePlayers` is null, and otherwise a boxed bool, so
	/// callers must check the type.
	/// </summary>
	public virtual System.Object challengeOver () {
		System.Object result = challenge;
		if (result != null) result = livePlayers;
		if (result != null) result = livePlayers.Length>=2;
		return result;
	}
}

/// <summary>
/// One participant: either an agent slot built from a listed setting, or a generated challenge
/// entrant.
/// </summary>
[System.Serializable]
public class playerState {
	//stage
	public string name;
	public Transform root;
	public Transform model;
	public Transform racket;
	//info
	public int id;//playerSetting
	public int score;
	public playerSetting setting;
	public playerInfo opponent;

	//player or npc or challenge npc
	public bool me;
	//challenge
	public int ID;
	/// <summary>
	/// `opponent()` counts only entries with this set. Both the challenge constructor and `isMe`
	/// set it to true.
	/// </summary>
	public bool live;
	public Renderer icon;
	
	/// <summary>
	/// For an out-of-range ID, `id`, `setting` and `name` keep their defaults. `setting` refers to
	/// the list entry itself, so `_exchange_SkillLevel` on it changes that entry.
	/// </summary>
	public playerState(int playerID) {
		opponent = new playerInfo();
		if (playerID < data.playerAsset.list.Length) {
			id = playerID;
			setting = data.playerAsset.list[playerID];
			name = setting.name;
		}
	}
	/// <summary>
	/// Works on its own copy of the setting, so `newFace`'s randomizing leaves the list entry
	/// alone. The name is picked after `newFace` sets the gender.
	/// </summary>
	public playerState(int inID, int makeID) {
		opponent = new playerInfo();
		id = makeID;
		ID = inID;
		me = false;
		live = true;//20131103
		setting = new playerSetting(makeID);
		setting.newFace ();
		name = data.playerAsset.getName (setting.male);
	}
	public virtual void isMe (int inID) {
		ID = inID;
		me = true;
		live = true;//20131103
	}
}

//---------------Setting --------
[System.Serializable]
public class playerSetting {
	public string name;
	public bool male;
	/// <summary>
	/// `_newPlayer` skips materials while this is true.
	/// </summary>
	public bool locked=true;
	public int price;
	public int priceUp;
	public	playerSkill	level = new playerSkill();
	
	//mod
	[HideInInspector]
	public GameObject[] mod = new GameObject[4];
	[HideInInspector]
	public Material[]  mat = new Material[4];
	
	public skill skill=new skill();
	
	/// <summary>
	/// Copies field by field and appends " copy" to the name. `level` is not copied and stays new;
	/// `mod` and `mat` share the same asset references.
	/// </summary>
	public playerSetting (int id) {
		playerSetting ps=data.playerAsset.list[id];
		name=ps.name + " copy";
		male=ps.male;
		locked=ps.locked;
		price=ps.price;
		priceUp=ps.priceUp;
		mod[0]=ps.mod[0];
		mod[1]=ps.mod[1];
		mod[2]=ps.mod[2];
		mod[3]=ps.mod[3];
		mat[0]=ps.mat[0];
		mat[1]=ps.mat[1];
		mat[2]=ps.mat[2];
		mat[3]=ps.mat[3];
		skill.now.speed=ps.skill.now.speed;
		skill.now.power=ps.skill.now.power;
		skill.now.stamina=ps.skill.now.stamina;
		skill.min.speed=ps.skill.min.speed;
		skill.max.speed=ps.skill.max.speed;
		skill.min.power=ps.skill.min.power;
		skill.max.power=ps.skill.max.power;
		skill.min.stamina=ps.skill.min.stamina;
		skill.max.stamina=ps.skill.max.stamina;
		skill.height=ps.skill.height;
		skill.canGetHeight=ps.skill.canGetHeight;
		skill.standAt=ps.skill.standAt;
		skill.dropArea=ps.skill.dropArea;
		skill.smashing=ps.skill.smashing;
		skill.missBall=ps.skill.missBall;
	}
	
	/// <summary>
	/// Row 0 holds the headers and row `l` holds the values. For speed, power and stamina, the
	/// minimum is in the named column and the maximum in the next one. Levels start at 0.
	/// </summary>
	public playerSetting (string[,] table, int l) {
		level.speed = level.power = level.stamina = 0;
		for (int o=0;o<FileCSV.length(table,1);o++) {
			var name=table[0,o];
			if (name == "name") this.name=table[l,o];
			else if (name == "male") this.male = Math.isTrue (table[l, o]);
			else if (name == "locked") this.locked = Math.isTrue (table[l,o]);
			else if (name == "price"){
				price = int.Parse (table[l, o]);
				// Half the price, truncated, so 301 gives 150.
				priceUp = (int)(price / 2.0f);
			}
			else if (name == "faceM") this.mod[0]=_loadMod(table[l,o]);
			else if (name == "hairM") this.mod[1]=_loadMod(table[l,o]);
			else if (name == "hatM") this.mod[2]=_loadMod(table[l,o]);
			else if (name == "bodyM") this.mod[3]=_loadMod(table[l,o]);
			else if (name == "faceT") this.mat[0]=_loadMat(table[l,o]);
			else if (name == "hairT") this.mat[1]=_loadMat(table[l,o]);
			else if (name == "hatT") this.mat[2]=_loadMat(table[l,o]);
			else if (name == "bodyT") this.mat[3]=_loadMat(table[l,o]);
			else if (name == "speed") {
				// Speed is stored at one tenth of the table value; `_getInfo` multiplies by 10
				// when writing it back.
				this.skill.min.speed = float.Parse (table[l, o]) * 0.1f;
				this.skill.max.speed = float.Parse (table[l, o+1]) * 0.1f;
			}
			else if (name == "power") {
				this.skill.min.power = float.Parse (table[l, o]);
				this.skill.max.power = float.Parse (table[l, o+1]);
			}
			else if (name == "stamina") {
				this.skill.min.stamina = float.Parse (table[l, o]);
				this.skill.max.stamina = float.Parse (table[l, o+1]);
			}
			else if (name == "height") this.skill.height = float.Parse(table[l,o]);
			else if (name == "canGetHeight") this.skill.canGetHeight = float.Parse(table[l,o]);
			else if (name == "standAt") this.skill.standAt = float.Parse(table[l,o]);
			else if (name == "smashing") this.skill.smashing = float.Parse(table[l,o]);
			else if (name == "missBall") this.skill.missBall = float.Parse(table[l,o]);
			else if (name == "dropArea") this.skill.dropArea = Math.str2v3(table[l,o]);
		}
	}
	/// <summary>
	/// Picks gender, parts and materials at random. Each `skill.min` is set to `skill.now` times
	/// 0.9–1.1, and `canGetHeight`, `smashing`, `missBall` and `height` are scaled in place; `max`
	/// is left untouched.
	/// </summary>
	public virtual void newFace () {//角色設定
		var asset = data.playerAsset;
		// The integer Random.Range excludes 100, so 51–99 means male: 49 of 100 values.
		male = Random.Range (0, 100) > 50;
		mod[3] = asset.bodyMod[Random.Range (0, asset.bodyMod.Length)];//身體
		mod[2] = asset.hatMod[Random.Range (0, asset.hatMod.Length)];//帽子
		mod[1] = asset.hairMod[Random.Range (0, asset.hairMod.Length)];//頭髮
		mod[0] = asset.faceMod[Random.Range (0, asset.faceMod.Length)];//臉型
		mat[3] = newMat (asset.bodyMat);
		mat[2] = newMat (asset.hatMat);
		// Hair is picked without the gender filter that `newMat` applies.
		mat[1] = asset.hairMat[Random.Range (0, asset.hairMat.Length)];
		mat[0] = newMat (asset.faceMat);
		
		skill.min.speed=skill.now.speed * Random.Range(0.9f,1.1f);
		skill.min.power=skill.now.power * Random.Range(0.9f,1.1f);
		skill.min.stamina=skill.now.stamina * Random.Range(0.9f,1.1f);
		skill.canGetHeight=skill.canGetHeight * Random.Range(0.9f,1.1f);//跳躍高
		skill.smashing=skill.smashing * Random.Range(0.9f,1.1f);//角度失誤值I
		skill.missBall=skill.missBall * Random.Range(0.9f,1.1f);//角度失誤值II
		skill.height = skill.height * Random.Range(0.9f, 1.1f);
	}
	/// <summary>
	/// Draws entries at random and removes each one from the passed array, which is the asset's own
	/// list. It stops at the first material whose name contains "M" for male or "F" for female; a
	/// name is rejected when removing that letter leaves its length unchanged. Returns null once
	/// the array is empty.
	/// </summary>
	public virtual Material newMat(UnityScript.Lang.Array matIN) {
		Material returnMat=null;
		while (!returnMat && matIN.length != 0) {
			int randIndex=Random.Range (0, matIN.length);
			returnMat=matIN[randIndex] as Material;
			matIN.RemoveAt (randIndex);
			if (returnMat.name.Length == returnMat.name.Replace (male ? "M" : "F", string.Empty).Length) returnMat = null;
		}
		return returnMat;
	}
	/// <summary>
	/// Writes one CSV line in the loader's column layout. Speed is ×10 to undo the loading scale,
	/// `dropArea` is one quoted "x,y,z" field, and any missing model or material is written under
	/// its base asset's name.
	/// </summary>
	public virtual string _getInfo() {
		return	"\"" + name + "\"" + "," + 
			(locked ? "\"yes\"" : "\"no\"") + "," +
			(male ? "\"yes\"" : "\"no\"") + "," +
				price + "," +
				skill.min.speed * 10 + "," + 
				skill.max.speed * 10 + "," + 
				skill.min.power + "," + 
				skill.max.power + "," + 
				skill.min.stamina + "," + 
				skill.max.stamina + "," + 
				skill.height + "," + 
				skill.canGetHeight + "," + 
				skill.standAt + "," + 
				skill.smashing + "," + 
				skill.missBall + "," + 
				"\"" + skill.dropArea.x + "," +
				skill.dropArea.y + "," +
				skill.dropArea.z + "\"," +
			"\"" + (mod[0] ? mod[0].name : data.playerAsset.baseMod[0].name) + "\"," +
			"\"" + (mat[0] ? mat[0].name : data.playerAsset.baseMat[0].name) + "\"," +
			"\"" + (mod[1] ? mod[1].name : data.playerAsset.baseMod[1].name) + "\"," +
			"\"" + (mat[1] ? mat[1].name : data.playerAsset.baseMat[1].name) + "\"," +
			"\"" + (mod[2] ? mod[2].name : data.playerAsset.baseMod[2].name) + "\"," +
			"\"" + (mat[2] ? mat[2].name : data.playerAsset.baseMat[2].name) + "\"," +
			"\"" + (mod[3] ? mod[3].name : data.playerAsset.baseMod[3].name) + "\"," +
			"\"" + (mat[3] ? mat[3].name : data.playerAsset.baseMat[3].name) + "\"\n";
	}
	/// <summary>
	/// Resources.Load returns null when nothing exists at the path.
	/// </summary>
	public virtual GameObject _loadMod(string name) {
		return (GameObject)Resources.Load ("Players/model/" + name, typeof(GameObject));
	}
	public virtual Material _loadMat(string name) {
		return (Material)Resources.Load ("Players/material/" + name, typeof(Material));
	}
}
[System.Serializable]
public class skill {	//range
	public float staminaP=0;
	public float staminaN=0;
	public playerSkill now = new playerSkill();
	public playerSkill min = new playerSkill();
	public playerSkill max = new playerSkill();
	public float height = 1.8f;//player height 身高
	public float canGetHeight = 3.0f; //max height you can get 身高+can get height = 總共可跳高度
	public float standAt = 0.5f;//可接球高度
	public Vector3 dropArea;//落地區域, 打到球後球的掉落高度影響
	public float smashing =0.1f;//random高度失誤
	public float missBall=0.5f;//random角度失誤
}
//---------------End Player--------------
[System.Serializable]
public class badmintonINI {
	public float roundTime;
	public int whoGetScore;
	public int lastGetScore;
	public bool touchGround = false;
	public Vector3 power;
	public Vector3 areaSize;
	public string scoreHistory;
	public int scoreP;
	public int scoreN;
	//set score
	public int roundP;
	public int roundN;
	public int PST;
	public int NST;
	public int CST;//round
	public int quitScore1=21;
	public int quitScore2=30;
	public int quitRound=3;
	//badminton shooting
	public float roteTime=Mathf.PI;
	public int shootTimes;
	public bool myTurns;
	public Vector3 nowPos;
	//CameraPos
	public Vector3 playerPos;
	public Vector3 camPos;
	public float camSpeed;
	public Vector3 lookPos;
	public Vector3 ballResetPos;
	public bool inArea;
	public bool outStageX;
	public bool outStageZ;
	/// <summary>
	/// Returns false for a null target. Otherwise the shot counts when `shootTimes` is strictly
	/// between 1 and `state.timesMax`. Failing that, it counts when the target is on the opposite X
	/// side from `ballResetPos` (a zero product counts as the same side), `ground` is not "Front",
	/// and its parent is "_Area1" when `whoGetScore` ≤ 0, else "_Area2".
	/// </summary>
	public virtual bool _isNiceShot (Transform target, Transform ground) {
		if (!target) return false;
		bool niceShot=false;
		if (shootTimes > 1 && shootTimes < state.timesMax) niceShot=true;
		//不能只是判定落地, 要看被什麼打, 21所碰到的線就不算之類的
		else if (!(target.position.x * ballResetPos.x >= 0) && ground.name != "Front"
			&& ground.parent.name == (whoGetScore<=0 ? "_Area1" : "_Area2")) niceShot=true;
		return niceShot;
	}
}


/// <summary>
/// Static instances shared across scenes; `player`, `Game` and `badminton` are created when the
/// class loads, but `playerAsset` is left unassigned here.
/// </summary>
[System.Serializable]
public class data : MonoBehaviour {
	//DataBase, players & shuttlecock, dayBase
	[System.NonSerialized]
	public static playerAsset playerAsset;
	//player script: player includes(self, agent[1], allPlayer, playTime and so on)
	[System.NonSerialized]
	public static player player=new player();
	//other setting
	[System.NonSerialized]
	public static game Game = new game();
	//player maxMate npcmate
	[System.NonSerialized]
	public static badmintonINI badminton=new badmintonINI();
}
/// <summary>
/// Codes from different groups share values (1 is `npc`, `chooseRoom`, `single` and `playerA`), so
/// compare only within one group. `none`, `player` and `mainMenu` have no initializer and all equal
/// 0.
/// </summary>
[System.Serializable]
public class state : MonoBehaviour {
	//0:none1:PlayerTime2:GameOver
	[System.NonSerialized]
	public static int none;
	[System.NonSerialized]
	public static int player;//test mode only show Time two side GameOver
	[System.NonSerialized]
	public static int mainMenu;//go back to mainMenu

	//badmintonIni
	[System.NonSerialized]
	public static int timesMax=999999999;//timesMax: 最大打球次數
	[System.NonSerialized]
	public static int npc = 1;
	[System.NonSerialized]
	public static int ground=2;
	[System.NonSerialized]
	public static int net = 3;
	//stateWiFi
	[System.NonSerialized]
	public static int chooseRoom=1;//Choose to makeRoom or joinRoom
	[System.NonSerialized]
	public static int onPlaying=2;//localPlaying or internetPlaying
	//playOnline
	[System.NonSerialized]
	public static int single = 1;		//和電腦對戰
	[System.NonSerialized]
	public static int challenge=2;//週末挑戰
	[System.NonSerialized]
	public static int wifi=3;//乘船piyo~
	[System.NonSerialized]
	public static int local=4;//區域連線.
	[System.NonSerialized]
	public static int bluetooth=5;
	//Local二種state , 1  2  和 10  11
	[System.NonSerialized]
	public static int playerA = 1; // 使用者選人或叫朋友
	[System.NonSerialized]
	public static int playerB = 10; //朋友選人
	[System.NonSerialized]
	public static int allReady = 11;//所有角色都OK了
}
