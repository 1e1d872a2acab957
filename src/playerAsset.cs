/*
 * Loads the roster of playerSetting entries from CSV text, along with the model and material
 * assets used to build players. The path constructor loads the four base models and materials,
 * then reads the roster text and turns each CSV row after the header into a playerSetting. _upDate
 * stores these rows in list and derives sum and the angle bounds from how many there are. getName
 * loads the name lists only on first use and keeps them in their fields, and findAllResource does
 * the same for the part arrays.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class playerAsset {
	
	public int sum = 0;
	public int angleMin = 0;
	public int angleMax = 0;
	public int angleTop = 0;
	public playerSetting[] list = null;
		/**** custom ****/
	[HideInInspector]
	public GameObject[] baseMod = null;
	[HideInInspector]
	public Material[] baseMat = null;
	[HideInInspector]
	public string[] nameBoy = null;
	[HideInInspector]
	public string[] nameGirl = null;
	[HideInInspector]
	public GameObject[] bodyMod = null;
	[HideInInspector]
	public GameObject[] hatMod = null;
	[HideInInspector]
	public GameObject[] hairMod = null;
	[HideInInspector]
	public GameObject[] faceMod = null;
	[HideInInspector]
	public Material[] bodyMat = null;
	[HideInInspector]
	public Material[] hatMat = null;
	[HideInInspector]
	public Material[] hairMat = null;
	[HideInInspector]
	public Material[] faceMat = null;

	/**** public function ****/
	public playerAsset() {}
	public playerAsset(string path) {
		// Base parts are loaded in the order face, hair, hat, body, for models and materials
		// alike.
		baseMod = new GameObject[] {_loadMod("face01"), _loadMod("hair01"), 
				_loadMod("hat01"), _loadMod("body01")};
		baseMat = new Material[] {_loadMat("face01"), _loadMat("hair01"), 
				_loadMat("hat01"), _loadMat("body01")};
		Array all;
		string info;
		while (true) {
		all = new Array();
		// The roster the editor saved on this device, else the one the game ships with.
		info = FileUtilities.FileExists(data.Game.playerSkillPath) ? ToolBox.read(data.Game.playerSkillPath, "\"名称\"") : ((TextAsset)Resources.Load(path, typeof(TextAsset))).text;
			// A device file whose text lacks the expected header is deleted, so the next pass
			// reads the Resources text instead.
			if (!_isGood(info)) FileUtilities.DeleteFile (data.Game.playerSkillPath);
			else break;
		}
		string[,] person =  FileCSV.read(info);
		// Row 0 is the header, so rows start at index 1.
		for (int i=1; i<FileCSV.length(person, 0); i++)
			all.Push(new playerSetting(person, i));
		_upDate (all);
	}
	public virtual string getName(bool male) {
		string allName;
		if (male) {
			if (nameBoy==null)
			nameBoy = ((TextAsset)Resources.Load("Name/Boy", typeof(TextAsset))).text.Split('\n');
			allName = nameBoy[Random.Range(0, nameBoy.Length)];
		} else {
			if (nameGirl==null)
			nameGirl = ((TextAsset)Resources.Load("Name/Girl", typeof(TextAsset))).text.Split('\n');
			allName = nameGirl[Random.Range(0, nameGirl.Length)];
		}
		return allName;
	}
	
	/******** custom ********/
	public virtual bool _isGood (string info) {
		// An ordinal comparison keeps the header match independent of the current culture.
		return info.StartsWith("\"名称\"", System.StringComparison.Ordinal);
	}
	public virtual void _upDate (Array allPlayers) {
		list =  allPlayers.ToBuiltin(typeof(playerSetting)) as playerSetting[];
		sum = list.Length;
		angleMin = -28;
		// Each player takes 180 degrees of angle. With 5 players angleMax is 720, so the range
		// runs from -28 to 748, extending 28 past each end.
		angleMax = (sum -1) *180;
		angleTop = angleMax + 28;
	}
	public virtual GameObject _loadMod (string name) {
		return Resources.Load("Players/model/"+name, typeof(GameObject)) as GameObject;
	}
	public virtual Material _loadMat (string name) {
		return Resources.Load("Players/material/"+name, typeof(Material)) as Material;
	}
	public virtual void findAllResource () {
		// The model arrays are rebuilt only while at least one of them is still null; once all
		// four are set, later calls load nothing.
		if (bodyMod == null || hatMod == null || hairMod == null || faceMod == null) {
		Object[] allMod = Resources.LoadAll("Players/model", typeof(GameObject));
		Array faceList = new Array();
		Array hairList = new Array();
		Array hatList = new Array();
		Array bodyList = new Array();
		foreach (GameObject it in allMod) {
			// A name contains a part word when removing that word makes it shorter. The checks run
			// face, hair, hat, body and the first match wins, so a name with two part words goes
			// to the earlier list, and a name with none is dropped.
			if (it.name.Length != it.name.Replace("face","").Length ) 
				faceList.Push(it);
			else if (it.name.Length != it.name.Replace("hair","").Length ) 
				hairList.Push(it);
			else if (it.name.Length != it.name.Replace("hat","").Length ) 
				hatList.Push(it);
			else if (it.name.Length != it.name.Replace("body","").Length ) 
				bodyList.Push(it);
		}
		faceMod = faceList.ToBuiltin(typeof(GameObject)) as GameObject[];
		hairMod = hairList.ToBuiltin(typeof(GameObject)) as GameObject[];
		hatMod = hatList.ToBuiltin(typeof(GameObject)) as GameObject[];
		bodyMod = bodyList.ToBuiltin(typeof(GameObject)) as GameObject[];
		}
		// Materials are sorted into part lists by the same name test, in the same order.
		if (bodyMat == null || hatMat == null || hairMat == null || faceMat == null) {
		Object[] allMat = Resources.LoadAll("Players/material", typeof(Material));
		Array faceMatList = new Array();
		Array hairMatList = new Array();
		Array hatMatList = new Array();
		Array bodyMatList = new Array();
		foreach (Material it in allMat) {
			if (it.name.Length != it.name.Replace("face","").Length ) 
				faceMatList.Push(it);
			else if (it.name.Length != it.name.Replace("hair","").Length ) 
				hairMatList.Push(it);
			else if (it.name.Length != it.name.Replace("hat","").Length ) 
				hatMatList.Push(it);
			else if (it.name.Length != it.name.Replace("body","").Length ) 
				bodyMatList.Push(it);
		}
		faceMat = faceMatList.ToBuiltin(typeof(Material)) as Material[];
		hairMat = hairMatList.ToBuiltin(typeof(Material)) as Material[];
		hatMat = hatMatList.ToBuiltin(typeof(Material)) as Material[];
		bodyMat = bodyMatList.ToBuiltin(typeof(Material)) as Material[];
		}
	}
}
