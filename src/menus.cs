/*
 * Runs the menu pages. Opening a page destroys the last page's button objects, instantiates the
 * button template once per button as children of this object and pushes a MenuHistory entry. A
 * short tap on one of those children reaches select, which goes by the button's name to open a
 * page, enter a mode's room, toggle a setting or buy a product, and back rebuilds the page below
 * the top of the history. Around page changes the object also switches stages through
 * data.Game.manager.makeStage and shows or hides the mask, help, tips and challenge.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class menus : MonoBehaviour
{
	// Pages laid out by the scene: list[0] is the main page, list[7] the pause page. A page named
	// "room" or "match" has no buttons; its process is the one the game is in there.
	public MenuList[] list;
	public int process;
	public string chooseName;
	public Transform mask;
	public GameObject button;
	public GameObject[] help;
	public GameObject tips;
	public GameObject ping;
	public quitGame quit;
	MenuHistory nowHistory;
	UnityScript.Lang.Array history= new UnityScript.Lang.Array();
	RaycastHit hit;
	Vector2 touchFirst;
	float touchMin;
	float maskTime;
	float tipsTime;
	public virtual IEnumerator Start (){
		// A press and release closer than 5% of the screen height counts as a tap. On a 1080-pixel
		// screen touchMin is 54, so a 60-pixel move is a drag and selects nothing.
		touchMin=Screen.height*0.05f;
		// Waits a frame so that system.Start has set the shared data.
		yield return new WaitForEndOfFrame();
		data.Game.manager.makeStage(0);
		makeMenu(list[0]);
	}
	public virtual void Update (){
		if(Input.GetKeyDown(KeyCode.Escape)){
			quit.open();
		}
		if(Input.GetKeyDown(KeyCode.Mouse0)){
			touchFirst=Input.mousePosition;
		}else if(Input.GetKeyUp(KeyCode.Mouse0) && data.player.canTouch){
			// Only the objects a page made (children of this object) are tapped here.
			if(Vector2.Distance(touchFirst,Input.mousePosition)<touchMin
				&& Physics.Raycast(data.player.camera.ScreenPointToRay(Input.mousePosition),out hit,100f,1<<12)
				&& hit.transform.parent==transform){
				select(hit.transform);
			}
		}
	}
	public virtual void select (Transform t){
		data.Game.manager.sound(6);
		switch(t.name){
			case "single": room(state.single,t.name); break;
			case "challenge": room(state.challenge,t.name); break;
			case "wifi": room(state.wifi,t.name); break;
			case "local": room(state.local,t.name); break;
			case "bluetooth": room(state.bluetooth,t.name); break;
			case "store": makeStore(); break;
			case "sound":
				data.Game.sys.soundSwitch(!data.Game.sound);
				GameData.saveSetting();
				break;
			case "camera":
				data.Game.cameraMode=!data.Game.cameraMode;
				GameData.saveSetting();
				break;
			case "back": back(); break;
			case "resume":
				// Restarts play through the game logic's pause coroutine, then returns to the page
				// before the pause page.
				data.Game.logic.StartCoroutine(data.Game.logic._game_Pause(false));
				back();
				break;
			case "quit": backRoom(); break;
			case "share":
				ShareGame share=(ShareGame)t.GetComponent(typeof(ShareGame));
				share.StartCoroutine(share.buttonIndex("0"));
				break;
			default:
				// A button named after a page opens it; on the store page the others are products.
				MenuList ml=page(t.name);
				if(ml!=null){
					makeMenu(ml);
				}else if(nowHistory.menuList==page("store")){
					Billing.purchase(t.name,paid);
				}
				break;
		}
	}
	public virtual MenuList page (string name){
		foreach(MenuList ml in list){
			if(ml.name==name) return ml;
		}
		return null;
	}
	public virtual void makeMenu (MenuList ml){
		clear();
		ml.makeList=new UnityScript.Lang.Array();
		foreach(Menus m in ml.buttons){
			m.trans=((GameObject)Instantiate(button)).transform;
			m.trans.name=m.name;
			m.trans.parent=transform;
			m.trans.localPosition=m.pos;
			m.trans.localEulerAngles=Vector3.zero;
			setMat(m);
			// The template has two materials; index 1, the second one, takes the button's text
			// texture, and buttons without one keep the template's texture.
			if(m.text) m.trans.renderer.materials[1].mainTexture=m.text;
			if(m.name=="share") m.trans.gameObject.AddComponent(typeof(ShareGame));
			ml.makeList.Push(m.trans.gameObject);
		}
		StartCoroutine(maskShow());
		// The entry is made from the page and the previous entry, and process is then read from
		// it.
		nowHistory=new MenuHistory(ml,nowHistory);
		history.Push(nowHistory);
		process=nowHistory.process;
	}
	public virtual void setMat (Menus m){
		// A store product already bought shows locked.
		m.trans.renderer.material=IAP.purchaseIDs.Contains(m.name)?m.matLock:m.mat;
	}
	public virtual void clear (){
		if(nowHistory!=null && nowHistory.menuList.makeList!=null){
			foreach(GameObject go in nowHistory.menuList.makeList) Destroy(go);
			nowHistory.menuList.makeList=new UnityScript.Lang.Array();
		}
	}
	public virtual void back (){
		// The top of history is the page shown. Both it and the entry beneath are removed, because
		// makeMenu pushes that entry again: with main, play and network, network and play are
		// removed, nowHistory becomes main, and makeMenu(play) leaves main and play. With one page
		// or none, nothing happens.
		if(history.length>1){
			if(nowHistory.menuList==page("store")) StartCoroutine(storeClose());
			clear();
			history.RemoveAt(history.length-1);
			MenuHistory last=(MenuHistory)history[history.length-1];
			history.RemoveAt(history.length-1);
			nowHistory=history.length>0?(MenuHistory)history[history.length-1]:null;
			makeMenu(last.menuList);
		}
	}
	public virtual IEnumerator storeClose (){
		// A frame later, so the tap that closed the store is not taken by the room or the match too.
		yield return new WaitForEndOfFrame();
		IAP.store=false;
	}
	public virtual IEnumerator maskShow (){
		// The mask covers the change of page for half a second.
		maskTime=Time.time;
		// Each call stamps maskTime. If another maskShow or maskHide changes the stamp within the
		// half second, this call leaves the mask alone, so a page opened 0.3 s later keeps the
		// mask shown until its own 0.5 s are up.
		float keepTime=maskTime;
		mask.gameObject.SetActiveRecursively(true);
		yield return new WaitForSeconds(0.5f);
		if(keepTime==maskTime) mask.gameObject.SetActiveRecursively(false);
	}
	public virtual void maskHide (){
		// -1 can never equal a stamp taken from Time.time, so a maskShow still waiting will not
		// act.
		maskTime=-1;
		mask.gameObject.SetActiveRecursively(false);
	}
	public virtual void room (int mode,string name){
		data.Game.mode=mode;
		chooseName=name;
		makeMenu(page("room"));
		data.Game.manager.makeStage(1);
	}
	public virtual void makeStore (){
		IAP.store=true;
		makeMenu(page("store"));
	}
	public virtual void paid (string id,bool done){
		if(!done){
			data.Game.sys.messagePaidShow("Not paid.");
		}else{
			// The id is recorded before setMat runs, so the bought button switches to its locked
			// material; a money product adds the number after "money", 1000 for money1000.
			IAP.purchaseIDs.Add(id);
			if(id=="removeAds") data.Game.sys.paid_removeAds();
			else if(id=="unlockAll") data.Game.sys.paid_unlockAll();
			else data.Game.sys.paid_money(int.Parse(id.Replace("money",string.Empty)));
			foreach(Menus m in nowHistory.menuList.buttons){
				if(m.name==id) setMat(m);
			}
			data.Game.sys.messagePaidShow("Thank you!");
		}
	}
	public virtual void gameStart (){
		makeMenu(page("match"));
		// The match page has no buttons, so makeMenu only clears the room's buttons; maskHide then
		// cancels the half-second mask that makeMenu just started.
		maskHide();
		helpShow(true);
		data.Game.manager.makeStage(2);
	}
	public virtual void backRoom (){
		makeMenu(page("room"));
		maskHide();
		hideAllHelp();
		challengeShow(false);
		data.Game.sys.display_Info(null);
		data.Game.sys.musicFadeOut(true);
		data.Game.menuG.gameObject.SetActiveRecursively(false);
		data.Game.manager.makeStage(1);
	}
	public virtual IEnumerator setScene (){
		clear();
		maskHide();
		data.Game.menuG.gameObject.SetActiveRecursively(true);
		data.Game.menuG.upName();
		data.Game.menuG.refresh();
		data.Game.menuG.StartCoroutine(data.Game.menuG.upHSActive(false));
		yield break;
	}
	public virtual void helpShow (bool state){
		foreach(GameObject go in help) go.SetActiveRecursively(state);
	}
	public virtual void hideAllHelp (){
		helpShow(false);
		tips.SetActiveRecursively(false);
	}
	public virtual IEnumerator tipsHide (){
		tipsTime=Time.time;
		float keepTime=tipsTime;
		// The scale falls by 4 per second, from 1 to 0 in about a quarter second. The loop stops
		// early if tips is turned off or a newer tipsHide restamps tipsTime, and only the latest
		// call hides tips and restores scale 1.
		float time=1;
		while(keepTime==tipsTime && tips.active && time>0){
			time-=4*Time.deltaTime;
			tips.transform.localScale=Vector3.one*time;
			yield return new WaitForFixedUpdate();
		}
		if(keepTime==tipsTime){
			tips.SetActiveRecursively(false);
			tips.transform.localScale=Vector3.one;
		}
	}
	public virtual void challengeShow (bool state){
		data.Game.challenge.gameObject.SetActiveRecursively(state);
	}
	public virtual IEnumerator pingLow (bool state){
		ping.SetActiveRecursively(state);
		yield break;
	}
	public virtual void shareFriend (){
		MailApp.compose(data.Game.Emails,"Badminton","Play badminton with me: "+IAP.urlAPK);
		data.Game.Shared=true;
		data.Game.sys.StartCoroutine(data.Game.sys.save());
		// Finds the button named share on the page, since makeMenu names each instance after its
		// button.
		Transform share=transform.Find("share");
		if(share) Destroy(share.gameObject);
	}
}
