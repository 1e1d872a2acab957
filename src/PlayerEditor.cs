/*
 * Runs an in-game editor for the roster of player settings. On start it checks whether this device
 * is on the tester list, fetches game data, and then shows one player model at a time. In Update,
 * holding the mouse either drags the skill slider or rotates the model; a short click raycasts
 * against layer 13 and dispatches on the hit object's name to edit the name, price, flags or skill
 * ranges, or to swap model parts and materials. Edits go straight into the shared data.playerAsset
 * entries, and setTimes counts unsaved changes, which drives the save button. Saving writes every
 * entry to a local file and posts it to the server; non-testers and failed fetches go to the
 * "badminton2" scene.
 */
using UnityEngine;
using System.Collections;
using JSArray = UnityScript.Lang.Array;

[System.Serializable]
public class PlayerEditor : MonoBehaviour
{
    
	public Camera cam;
	public skillBoard skillBoard;
	public GameObject buttonsG;
	
	playerAsset playerAsset;
	
	/// <summary>
	/// Being static, this keeps its value across scene loads in the same process, so Start skips
	/// the tester check once this device has passed it.
	/// </summary>
	[System.NonSerialized]
	public static bool tester;//測試伺服器
	
	RaycastHit hit;
	
	/// <summary>
	/// firstTouch keeps the press position for the tap test; lastTouch is updated every dragged
	/// frame so rotation uses the per-frame delta.
	/// </summary>
	Vector2 firstTouch, lastTouch;
	/// <summary>
	/// Tap threshold of 10% of the shorter screen side; on a 1920x1080 screen that is 108 pixels.
	/// </summary>
	float touchMin;
	
	string firstTouchName;
	/// <summary>
	/// Start time of the newest button pop; an older animation stops as soon as this changes.
	/// </summary>
	float buttonTime;
	/// <summary>
	/// The Menu-tagged button that is currently highlighted black; it is reset to white when
	/// replaced or unselected.
	/// </summary>
	Transform lastTouchButton;
	
	public GameObject skillBarG;
	/// <summary>
	/// The two slider handles, with index 0 for the first or min value and 1 for the second or max
	/// value, placed along local x in [-1, 1].
	/// </summary>
	public Transform[] skillPointT;
	public TextMesh[] skillNameTM;
	/// <summary>
	/// Skill category shown on the slider bar, or null while the bar is hidden; showSkillBar also
	/// uses it as a toggle.
	/// </summary>
	string nowChoose;
	
	/// <summary>
	/// Posts the device id and name, then treats the reply as newline-separated ids. tester becomes
	/// true only on an exact line match. On a request error tester keeps its previous value.
	/// </summary>
	public IEnumerator isTester(){
		WWWForm form = new WWWForm();
		form.AddField("SysId", IAP.sysId);
		form.AddField("SysName", SystemInfo.deviceName);
		WWW www = new WWW("http://www.NormeVan.example/Projects/Badminton/TesterList.php", form);
        yield return www;
		if(string.IsNullOrEmpty(www.error)){
			// Reset before scanning so that a successful reply always decides the result afresh.
			tester=false;
			foreach(string i in www.text.Split('\n'))
			{print(i + " >> " + IAP.sysId);
				if(i==IAP.sysId)
				{
					tester=true;
					break;
				}
			}
		}
		// Testers go on to load the data; everyone else is sent to the game scene.
		if(tester)StartCoroutine(checkIn());else Application.LoadLevel("badminton2");
	}
	
	public void Start(){
		// Computed here because Screen size is only reliable at runtime.
		touchMin = Mathf.Min(Screen.width,Screen.height) * 0.1f;
		skillBarG.SetActiveRecursively(false);
		setTimes = 0;
		// Must run before any changeMod or changeMat call, because those cycle through the arrays
		// filled here.
		findAllResource();
		if(!tester)StartCoroutine(isTester());else StartCoroutine(checkIn());
	}
	
	/// <summary>
	/// Only the success of the request is checked; the roster itself is taken from
	/// data.playerAsset.
	/// </summary>
	public IEnumerator checkIn(){
        WWW www = new WWW("http://www.NormeVan.example/Projects/Badminton/GameData.php");
        yield return www;
        if(string.IsNullOrEmpty(www.error))
		{
			this.allPlayerInfo = data.playerAsset.list;
			this.playerAsset = data.playerAsset;
			// editorChooseID is stored when leaving through "start", so returning reopens the same
			// player; a negative value falls back to the first one.
			this.makePlayer(data.Game.editorChooseID>=0?data.Game.editorChooseID:0);
		}
		else
		{
			Application.LoadLevel("badminton2");
		}
	}
	
	/// <summary>
	/// Blocks a second save from starting while an upload is still pending.
	/// </summary>
	bool onSaving;
	public playerSetting[] allPlayerInfo;
	public playerSetting choosePlayerInfo;
	Transform choosePlayerRoot;
	int choosePlayerID;
	public GameObject startG, saveG;
	public TextMesh nameTM, priceTM;
	public Transform maleT, lockerT;
	/// <summary>
	/// Count of unsaved edits; when it is nonzero the save button is shown.
	/// </summary>
	int setTimes;
	/// <summary>
	/// Each frame takes exactly one of three branches, for press, hold or release. The arrow keys
	/// are checked independently afterwards.
	/// </summary>
	public void Update(){

		if(Input.GetKeyDown(KeyCode.Mouse0))
		{
			firstTouch = lastTouch = Input.mousePosition;
		}
		else if(Input.GetKey(KeyCode.Mouse0))
		{
			// The mask 1<<13 limits hits to layer 13 colliders within 100 units.
			if(Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition),out hit,100,1<<13))
			{
				Debug.DrawLine(hit.point,cam.transform.position);
				switch(hit.transform.name)
				{
				// Dragging across the bar moves a handle continuously while the button is held.
				case "skillBar":
					touchSkillBar(hit.point);
					break;
				}
			}
			else if(choosePlayerRoot!=null)
			{
				// Horizontal pixels map 1:1 to degrees and are subtracted, so moving the mouse 30
				// pixels right turns the model by -30 degrees.
				float rotY = choosePlayerRoot.eulerAngles.y - (Input.mousePosition.x - lastTouch.x);
				Vector3 rot = choosePlayerRoot.eulerAngles;
				rot.y = rotY;
				choosePlayerRoot.eulerAngles = rot;
				lastTouch = Input.mousePosition;
			}
		}
		else if(Input.GetKeyUp(KeyCode.Mouse0))
		{
			// This counts as a tap only if the release is within touchMin of the press. The ray is
			// cast from the press point, so the object under the press is activated, and a tap on
			// empty space unselects.
			if(Vector2.Distance(firstTouch,Input.mousePosition)<touchMin)
				if (Physics.Raycast(cam.ScreenPointToRay(firstTouch),out hit,100,1<<13)) {
					// The pop animation starts for any hit, before the name dispatch.
					StartCoroutine(jumpButton(hit.transform));
					switch(hit.transform.name)
					{
						case "name":
							StartCoroutine(changePlayerName());
							break;
						case "price":
							StartCoroutine(changePlayerPrice());
							break;
						case "start":
							// Remembered for the next time the editor loads (see checkIn).
							data.Game.editorChooseID=choosePlayerID;
							Application.LoadLevel("badminton2");
							break;
						case "save":
							StartCoroutine(savePlayerAsset());
							break;
						case "left":
							// makePlayer wraps out-of-range ids, so stepping past either end
							// cycles around.
							makePlayer(choosePlayerID+1);
							break;
						case "right":
							makePlayer(choosePlayerID-1);
							break;
						case "addPlayer":
							addNewPlayer();
							break;
						// All seven categories share one slider bar; tapping the same category
						// again closes it.
						case "speed":case "power":case "stamina":case "shootOption":case "resize":case "stand":case "dropArea":
							showSkillBar(hit.transform.name);break;
						case "male":
							choosePlayerInfo.male = !choosePlayerInfo.male;
							setPlayer();
							break;
						case "locker":
							choosePlayerInfo.locked = !choosePlayerInfo.locked;
							setPlayer();
							break;
						case "mod_mat":
							// Switches whether the part arrows cycle models or materials.
							// setPlayer(false) is used because only the indicator changes, not
							// player data.
							isModel = !isModel;
							setPlayer(false);
							break;
						// Part index 0 is face, 1 hair, 2 hat and 3 body; the L buttons step +1
						// and the R buttons step -1.
						case "faceL": if(isModel)changeMod(0,1);else changeMat(0,1);break;
						case "faceR": if(isModel)changeMod(0,-1);else changeMat(0,-1);break;
						case "hairL": if(isModel)changeMod(1,1);else changeMat(1,1);break;
						case "hairR": if(isModel)changeMod(1,-1);else changeMat(1,-1);break;
						case "hatL": if(isModel)changeMod(2,1);else changeMat(2,1);break;
						case "hatR": if(isModel)changeMod(2,-1);else changeMat(2,-1);break;
						case "bodyL": if(isModel)changeMod(3,1);else changeMat(3,1);break;
						case "bodyR": if(isModel)changeMod(3,-1);else changeMat(3,-1);break;
					}
				}else		unselect();
		}
		
		if(Input.GetKeyUp(KeyCode.LeftArrow))
			makePlayer(choosePlayerID-1);
		else if(Input.GetKeyUp(KeyCode.RightArrow))
			makePlayer(choosePlayerID+1);
	}
	
	/// <summary>
	/// Clears the highlight, closes the slider bar, restores the buttons and refreshes the labels
	/// without counting an edit.
	/// </summary>
	public void unselect(){
		
		if(lastTouchButton!=null)
			lastTouchButton.renderer.material.color=Color.white;
		lastTouchButton=null;nowChoose=null;
		
		skillBarG.SetActiveRecursively(false);
		buttonsG.SetActiveRecursively(true);
		
		setPlayer(false);
	}
	
	/// <summary>
	/// Menu-tagged buttons get the black highlight. Every hit except skillBar gets a pop: time
	/// grows at 28 radians per second up to PI, so the scale goes 1 to 1.2 and back in about 0.11
	/// seconds.
	/// </summary>
	public IEnumerator jumpButton(Transform trans){
		if(trans.tag=="Menu"){
			if(lastTouchButton!=null)
				lastTouchButton.renderer.material.color=Color.white;
			lastTouchButton=trans;
			lastTouchButton.renderer.material.color=Color.black;
		}
		if(trans.name!="skillBar")
		{
			buttonTime = Time.time;
			// One frame passes before keepTime is copied. A later press then rewrites buttonTime,
			// which ends this loop so that only the newest pop plays.
			yield return null;
			float time=0;
			Vector3 end = Vector3.one * 1.2f;
			float keepTime = buttonTime;
			while(keepTime == buttonTime && time<Mathf.PI){
				time+=28 * Time.deltaTime;
				trans.localScale = Vector3.Lerp(Vector3.one,end,Mathf.Sin(time));
				yield return null;
			}
			// Restores the base scale whether the loop finished or was cut short.
			trans.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Appends an entry built with the current index, writes the list back through _upDate and
	/// selects the new last entry. makePlayer does not count this as an edit.
	/// </summary>
	public void addNewPlayer(){
		JSArray list = data.playerAsset.list;
		list.Push(new playerSetting(choosePlayerID));
		data.playerAsset._upDate(list);
		allPlayerInfo = data.playerAsset.list;
		makePlayer(data.playerAsset.list.Length-1);
	}
	
	public IEnumerator changePlayerName(){
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open(choosePlayerInfo.name);
		// Polled once per frame until the on-screen keyboard reports done.
		while(!keyboard.done)
			yield return null;
		choosePlayerInfo.name = keyboard.text;
		setPlayer();
	}
	
	public IEnumerator changePlayerPrice(){
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open(choosePlayerInfo.price.ToString("F0"),TouchScreenKeyboardType.NumberPad);
		while(!keyboard.done)
			yield return null;
		// Prefixing "0" makes empty input parse as 0 ("" becomes "0", "25" becomes "025" or 25);
		// non-numeric input keeps the old price.
		choosePlayerInfo.price = int.TryParse("0"+(keyboard.text), out int price) ? price : choosePlayerInfo.price;
		setPlayer();
	}

	/// <summary>
	/// Opens the category, or closes it if it is already open. Each stored value is scaled to a
	/// 0..1 fraction and then to a handle x in [-1, 1]; for example, a speed of 5 gives 5/10 = 0.5,
	/// which Lerp maps to 0.
	/// </summary>
	public void showSkillBar(string choose){
		float[] pos;
		if(nowChoose!=choose)
		{
			nowChoose = choose;
			Vector3 pointScale = skillPointT[0].localScale;
			// stand, dropArea and shootOption hold two independent values, and handle 0 is
			// mirrored for them; touchSkillBar does not keep these pairs ordered.
			pointScale.x = (nowChoose == "stand" || nowChoose == "dropArea" || nowChoose == "shootOption")?-1:1;
			skillPointT[0].localScale = pointScale;
			pos = null;
			switch(choose)
			{
				case "speed":
					pos = new float[]{choosePlayerInfo.skill.min.speed/10,choosePlayerInfo.skill.max.speed/10};
					skillNameTM[0].text="Min Speed: "+choosePlayerInfo.skill.min.speed.ToString("F2");
					skillNameTM[1].text="Max Speed: "+choosePlayerInfo.skill.max.speed.ToString("F2");
					break;
				case "power":
					pos = new float[]{choosePlayerInfo.skill.min.power/100,choosePlayerInfo.skill.max.power/100};
					skillNameTM[0].text="Min Power: "+choosePlayerInfo.skill.min.power.ToString("F2");
					skillNameTM[1].text="Max Power: "+choosePlayerInfo.skill.max.power.ToString("F2");
					break;
				case "stamina":
					pos = new float[]{choosePlayerInfo.skill.min.stamina/100,choosePlayerInfo.skill.max.stamina/100};
					skillNameTM[0].text="Min Stamina: "+choosePlayerInfo.skill.min.stamina.ToString("F2");
					skillNameTM[1].text="Max Stamina: "+choosePlayerInfo.skill.max.stamina.ToString("F2");
					break;
				case "shootOption":
					pos = new float[]{choosePlayerInfo.skill.smashing,choosePlayerInfo.skill.missBall};
					skillNameTM[0].text="Smashing Rate: "+choosePlayerInfo.skill.smashing.ToString("F2");
					skillNameTM[1].text="Over Power Rate: "+choosePlayerInfo.skill.missBall.ToString("F2");
					break;
				case "resize":
					pos = new float[]{choosePlayerInfo.skill.height/5,choosePlayerInfo.skill.canGetHeight/5};
					skillNameTM[0].text="Player height: "+choosePlayerInfo.skill.height.ToString("F2");
					skillNameTM[1].text="Can touch ball radius: "+choosePlayerInfo.skill.canGetHeight.ToString("F2");
					break;
				case "stand":
					// dropArea.z is stored in [-0.5, 0.5], so +0.5 shifts it into 0..1.
					pos = new float[]{choosePlayerInfo.skill.standAt,choosePlayerInfo.skill.dropArea.z+0.5f};
					skillNameTM[0].text="Player Stand At: "+choosePlayerInfo.skill.standAt.ToString("F2");
					skillNameTM[1].text="Drop Offset: "+choosePlayerInfo.skill.dropArea.z.ToString("F2");
					break;
				case "dropArea":
					pos = new float[]{choosePlayerInfo.skill.dropArea.x,choosePlayerInfo.skill.dropArea.y};
					skillNameTM[0].text="NPC Drop Area X: "+choosePlayerInfo.skill.dropArea.x.ToString("F2");
					skillNameTM[1].text="NPC Drop Area Y: "+choosePlayerInfo.skill.dropArea.y.ToString("F2");
					break;
			}
			Vector3 pointPos = skillPointT[0].localPosition;
			// Mathf.Lerp clamps t to [0, 1], so a value outside the range pins the handle at the
			// end of the bar.
			pointPos.x = Mathf.Lerp(-1, 1, pos[0]);
			skillPointT[0].localPosition = pointPos;
			
			Vector3 pointPos2 = skillPointT[1].localPosition;
			pointPos2.x = Mathf.Lerp(-1, 1, pos[1]);
			skillPointT[1].localPosition = pointPos2;
		}
		else nowChoose=null;

		// The slider bar and the main buttons are shown mutually exclusively.
		skillBarG.SetActiveRecursively(!string.IsNullOrEmpty(nowChoose));
		
		buttonsG.SetActiveRecursively(string.IsNullOrEmpty(nowChoose));
		
		updateSkill();
		
	}
	
	/// <summary>
	/// Pushes the min and max skills to the board, but only while the board is active.
	/// </summary>
	public void updateSkill(){
		if(skillBoard.gameObject.active)
		{
			skillBoard.setSkill(0,choosePlayerInfo.skill.min);
			skillBoard.setSkill(1,choosePlayerInfo.skill.max);
		}
	}
	
	/// <summary>
	/// A hit above the bar's world y moves handle 0; anything else moves handle 1. The hit's x is
	/// clamped to [-1, 1] and negated into the handle's local x.
	/// </summary>
	public void touchSkillBar(Vector2 pos){
		int point = pos.y>skillBarG.transform.position.y?0:1;
		
		float posValue = pos.x>1?1:pos.x<-1?-1:pos.x;
		Vector3 pointPos = skillPointT[point].localPosition;
		pointPos.x = -posValue;
		skillPointT[point].localPosition = pointPos;
		
		float[] pos2 = new float[]{skillPointT[0].localPosition.x,skillPointT[1].localPosition.x};
		switch(nowChoose)
		{
			case "stand":case "dropArea":case "shootOption":
				break;
			default:
				// For min/max pairs a handle cannot cross the other one. For example, with {0.4,
				// 0.2} and handle 0 moved, handle 0 becomes 0.2, which keeps min <= max.
				if(point==0)pos2[0] = pos2[0]>=pos2[1]?pos2[1]:pos2[0];
				else pos2[1] = pos2[1]<=pos2[0]?pos2[0]:pos2[1];
				
				Vector3 pointPos2 = skillPointT[0].localPosition;
				pointPos2.x = pos2[0];
				skillPointT[0].localPosition = pointPos2;
				
				Vector3 pointPos3 = skillPointT[1].localPosition;
				pointPos3.x = pos2[1];
				skillPointT[1].localPosition = pointPos3;
				break;
		}
		
		switch(nowChoose)
		{
			case "speed":
				// Handle x in [-1, 1] maps to 0..10, so x = 0 gives 5; this is the inverse of the
				// /10 in showSkillBar.
				choosePlayerInfo.skill.min.speed = (pos2[0]+1)*5;
				choosePlayerInfo.skill.max.speed = (pos2[1]+1)*5;
				skillNameTM[0].text="Min Speed: "+choosePlayerInfo.skill.min.speed.ToString("F2");
				skillNameTM[1].text="Max Speed: "+choosePlayerInfo.skill.max.speed.ToString("F2");
				break;
			case "power":
				// Power and stamina map to 0..100, so x = -0.5 gives 25.
				choosePlayerInfo.skill.min.power = (pos2[0]+1)*50;
				choosePlayerInfo.skill.max.power = (pos2[1]+1)*50;
				skillNameTM[0].text="Min Power: "+choosePlayerInfo.skill.min.power.ToString("F2");
				skillNameTM[1].text="Max Power: "+choosePlayerInfo.skill.max.power.ToString("F2");
				break;
			case "stamina":
				choosePlayerInfo.skill.min.stamina = (pos2[0]+1)*50;
				choosePlayerInfo.skill.max.stamina = (pos2[1]+1)*50;
				skillNameTM[0].text="Min Stamina: "+choosePlayerInfo.skill.min.stamina.ToString("F2");
				skillNameTM[1].text="Max Stamina: "+choosePlayerInfo.skill.max.stamina.ToString("F2");
				break;
			case "shootOption":
				choosePlayerInfo.skill.smashing = (pos2[0]+1)*0.5f;
				choosePlayerInfo.skill.missBall = (pos2[1]+1)*0.5f;
				skillNameTM[0].text="Smashing Rate: "+choosePlayerInfo.skill.smashing.ToString("F2");
				skillNameTM[1].text="Over Power Rate: "+choosePlayerInfo.skill.missBall.ToString("F2");
				break;
			case "resize":
				// The height change also rescales the shown model right away.
				choosePlayerInfo.skill.height = (pos2[0]+1)*2.5f;choosePlayerRoot.localScale = Vector3.one*choosePlayerInfo.skill.height;
				choosePlayerInfo.skill.canGetHeight = (pos2[1]+1)*2.5f;
				skillNameTM[0].text="Player height: "+choosePlayerInfo.skill.height.ToString("F2");
				skillNameTM[1].text="Can touch ball radius: "+choosePlayerInfo.skill.canGetHeight.ToString("F2");
				break;
			case "stand":
				choosePlayerInfo.skill.standAt = (pos2[0]+1)*0.5f;
				// Maps to [-0.5, 0.5], matching the +0.5 shift in showSkillBar.
				choosePlayerInfo.skill.dropArea.z = (pos2[1]+1)*0.5f-0.5f;
				skillNameTM[0].text="Player Stand At: "+choosePlayerInfo.skill.standAt.ToString("F2");
				skillNameTM[1].text="Drop Offset: "+choosePlayerInfo.skill.dropArea.z.ToString("F2");
				break;
			case "dropArea":
				choosePlayerInfo.skill.dropArea.x = (pos2[0]+1)*0.5f;
				choosePlayerInfo.skill.dropArea.y = (pos2[1]+1)*0.5f;
				skillNameTM[0].text="NPC Drop Area X: "+choosePlayerInfo.skill.dropArea.x.ToString("F2");
				skillNameTM[1].text="NPC Drop Area Y: "+choosePlayerInfo.skill.dropArea.y.ToString("F2");
				break;
		}
		
		updateSkill();
		// Every dragged frame counts as a separate edit.
		settingChange();
	}
	
	public void settingChange(){
		setTimes++;
		saveG.active = true;
	}
	
	/// <summary>
	/// Does nothing if a save is running or no asset data is loaded.
	/// </summary>
	public IEnumerator savePlayerAsset(){
		if(!onSaving && data.playerAsset !=null)
		{
			onSaving = true;
			setTimes=0;
			// With setTimes at 0 this hides the save button during the upload.
			setPlayer(false);
			
			// Two header rows come first, followed by one line per entry from _getInfo.
			string info = "\"名称\",\"锁定\",\"男性\",\"解锁价格\",\"移动速度\",100,\"力量\",100,\"体力\",100,\"身高\","
				+"\"截球高度\",\"返回位置\",\"扣杀频率\",\"丢球率\",\"吊球范围\",\"脸\",\"贴图\",\"头发\",\"贴图\",\"帽子\",\"贴图\",\"身体\",\"贴图\"\n"
				+"\"name\",\"locked\",\"male\",\"price\",\"speed\",\"max\",\"power\",\"max\",\"stamina\",\"max\",\"height\","
				+"\"canGetHeight\",\"standAt\",\"smashing\",\"missBall\",\"dropArea\",\"faceM\",\"faceT\",\"hairM\",\"hairT\",\"hatM\",\"hatT\",\"bodyM\",\"bodyT\"\n";
			
			foreach(playerSetting i in data.playerAsset.list)
				info += i._getInfo();
			// The local file is written before the upload, so it is updated even if the upload
			// fails.
			FileUtilities.WriteFile(data.Game.playerSkillPath,info,IAP.coding);

			WWWForm form = new WWWForm();
            form.AddField("NewData", info);
			form.AddField("Password", "YOUR_UPLOAD_PASSWORD");
            WWW www = new WWW("http://www.NormeVan.example/Projects/Badminton/GameData.php", form);
            yield return www;
            // On success the count is cleared and editing closes; on failure setTimes is raised so
            // the save button stays visible.
            if(string.IsNullOrEmpty(www.error))
			{
				setTimes=0;
				unselect();
			}
			else
				setTimes++;
			
			setPlayer(false);
			onSaving = false;
		}
		else onSaving = false;
	}
	
	
	/// <summary>
	/// Wraps the id (-1 becomes the last entry, Length becomes 0), destroys the old model and
	/// spawns the chosen one under this transform.
	/// </summary>
	public void makePlayer(int id){
		if(data.playerAsset!=null)
		{
			if(id < 0)id = data.playerAsset.list.Length-1;
			else if(id >= data.playerAsset.list.Length)id = 0;
			if(choosePlayerRoot != null)Destroy(choosePlayerRoot.gameObject);
			choosePlayerInfo = data.playerAsset.list[id];
			choosePlayerRoot = data.player._newPlayer(id,this.transform,false);
			choosePlayerID = id;
		}
		
		// nowChoose is cleared first so that showSkillBar reopens the bar with the new player's
		// values instead of treating the call as a toggle-off.
		if(!string.IsNullOrEmpty(nowChoose))
		{
			string keepChoose = nowChoose;
			nowChoose=null;
			showSkillBar(keepChoose);
		}
		
		setPlayer(false);
	}
	
	//#####################顯示資訊##########################
	public void setPlayer(){
		// This overload counts the call as an edit.
		setPlayer(true);
	}
	
	public void setPlayer(bool timesAdd){
		if(timesAdd)setTimes++;
		saveG.active = setTimes!=0;
		// Shows a 1-based index, so id 0 displays as "1:name".
		nameTM.text = choosePlayerID+1 + ":" + choosePlayerInfo.name;
		priceTM.text = "$"+choosePlayerInfo.price;
		
		Vector3 maleR = maleT.localEulerAngles;
		// The indicators turn 180 degrees to show the false state.
		maleR.y = choosePlayerInfo.male?0:180;
		maleT.localEulerAngles = maleR;

		Vector3 lockR = lockerT.localEulerAngles;
		lockR.y = choosePlayerInfo.locked?0:180;
		lockerT.localEulerAngles = lockR;
		
		Vector3 modR = modOrMatT.localEulerAngles;
		modR.y = isModel?0:180;
		modOrMatT.localEulerAngles = modR;
	}
	
	/// <summary>
	/// Sorts loaded resources into part groups by substring: a name is checked for "face", "hair",
	/// "hat" and "body" in that order and goes to the first match. A name that matches none is
	/// dropped. A length change after Replace acts as the contains test.
	/// </summary>
	public void findAllResource(){
		Object[] models = Resources.LoadAll("Players/model",typeof(GameObject));
		Object[] materials = Resources.LoadAll("Players/material",typeof(Material));
		JSArray faceMod = new JSArray();
		JSArray hairMod = new JSArray();
		JSArray hatMod = new JSArray();
		JSArray bodyMod = new JSArray();
		foreach(GameObject i in models)
		{
			if(i.name.Length!=i.name.Replace("face",string.Empty).Length)
				faceMod.Push(i);
			else if(i.name.Length!=i.name.Replace("hair",string.Empty).Length)
				hairMod.Push(i);
			else if(i.name.Length!=i.name.Replace("hat",string.Empty).Length)
				hatMod.Push(i);
			else if(i.name.Length!=i.name.Replace("body",string.Empty).Length)
				bodyMod.Push(i);
		}
		this.faceMod = (GameObject[])faceMod.ToBuiltin(typeof(GameObject));
		this.hairMod = (GameObject[])hairMod.ToBuiltin(typeof(GameObject));
		this.hatMod = (GameObject[])hatMod.ToBuiltin(typeof(GameObject));
		this.bodyMod = (GameObject[])bodyMod.ToBuiltin(typeof(GameObject));
		
		JSArray faceMat = new JSArray();
		JSArray hairMat = new JSArray();
		JSArray hatMat = new JSArray();
		JSArray bodyMat = new JSArray();
		foreach(Material i in materials)
		{
			if(i.name.Length!=i.name.Replace("face",string.Empty).Length)
				faceMat.Push(i);
			else if(i.name.Length!=i.name.Replace("hair",string.Empty).Length)
				hairMat.Push(i);
			else if(i.name.Length!=i.name.Replace("hat",string.Empty).Length)
				hatMat.Push(i);
			else if(i.name.Length!=i.name.Replace("body",string.Empty).Length)
				bodyMat.Push(i);
		}
		this.faceMat = (Material[])faceMat.ToBuiltin(typeof(Material));
		this.hairMat = (Material[])hairMat.ToBuiltin(typeof(Material));
		this.hatMat = (Material[])hatMat.ToBuiltin(typeof(Material));
		this.bodyMat = (Material[])bodyMat.ToBuiltin(typeof(Material));
	}
	
	GameObject[] bodyMod, hatMod, hairMod, faceMod;
	Material[] bodyMat, hatMat, hairMat, faceMat;
	
	/// <summary>
	/// Finds the current part by name in its group, steps by add and wraps around. If the name is
	/// not found in a group of 3, pos starts at 3, so +1 wraps to 0 and -1 gives 2. Groups with
	/// fewer than two entries are left unchanged.
	/// </summary>
	public void changeMod(int modID,int add){
		JSArray oneGroup = null;
		string nameNow = choosePlayerInfo.mod[modID].name;
		switch(modID)
		{
			case 0:oneGroup=faceMod;break;
			case 1:oneGroup=hairMod;break;
			case 2:oneGroup=hatMod;break;
			case 3:oneGroup=bodyMod;break;
		}
		if(oneGroup.length>1)
		{
			int pos = 0;
			foreach(GameObject i in oneGroup)
				if(i.name==nameNow)break;else pos++;
			
			pos += add;
			if(pos < 0)pos = oneGroup.length-1;
			else if(pos>=oneGroup.length)pos=0;
			// makePlayer only calls setPlayer(false), so the edit is counted here.
			setTimes++;
			choosePlayerInfo.mod[modID] = (GameObject)oneGroup[pos];
			
			makePlayer(choosePlayerID);
		}
	}
	
	/// <summary>
	/// Works like changeMod, but over the material groups and choosePlayerInfo.mat.
	/// </summary>
	public void changeMat(int matID,int add){
		JSArray oneGroup = null;
		string nameNow = choosePlayerInfo.mat[matID].name;
		switch(matID)
		{
			case 0:oneGroup=faceMat;break;
			case 1:oneGroup=hairMat;break;
			case 2:oneGroup=hatMat;break;
			case 3:oneGroup=bodyMat;break;
		}
		if(oneGroup.length>1)
		{
			int pos = 0;
			foreach(Material i in oneGroup)
				if(i.name==nameNow)break;else pos++;
			
			pos += add;
			if(pos < 0)pos = oneGroup.length-1;
			else if(pos>=oneGroup.length)pos=0;
			setTimes++;
			choosePlayerInfo.mat[matID] = (Material)oneGroup[pos];
			
			makePlayer(choosePlayerID);
		}
	}
	/// <summary>
	/// Indicator that is rotated by setPlayer to show isModel.
	/// </summary>
	public Transform modOrMatT;
	/// <summary>
	/// The part arrows start in model mode.
	/// </summary>
	bool isModel = true;
}
