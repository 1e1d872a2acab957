/*
 * Runs the quit-confirmation dialog. Start loads its textures, stretches the mask to the screen
 * aspect ratio and hides the dialog. open() blocks touch, hides the challenge object, centers the
 * dialog in front of the camera and slows time outside wifi and bluetooth modes; if the dialog is
 * already open, it closes it instead. Update treats a short press and release as a tap, raycasts
 * it on layer 13 and either quits or calls close(). close() restores time, pulses the No button,
 * turns touch back on and hides the dialog.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class quitGame : MonoBehaviour
{
	public Renderer quitInfo;
	public Renderer quitYes;
	public Renderer quitNo;
	RaycastHit hit;
	Vector2 touchFirst;
	float touchMin;
	public GameObject mask;
	public GameObject challenge;
	public virtual IEnumerator Start (){
		// The tap threshold is 5% of screen height, for example 54 px on a 1080 px screen.
		touchMin=Screen.height*0.05f;
		yield return typeof(WaitForEndOfFrame);
		data.Game.sys.SetTexture(quitInfo,1,"quitGame/"+quitInfo.materials[1].mainTexture.name);
		data.Game.sys.SetTexture(quitYes,0,"quitGame/"+quitYes.materials[0].mainTexture.name);
		data.Game.sys.SetTexture(quitNo,0,"quitGame/"+quitNo.materials[0].mainTexture.name);
		// The aspect ratio sets the mask width, for example 1.78 on a 1920×1080 screen.
		float m=1.0f*Screen.width/Screen.height;
		Vector3 maskS=mask.transform.localScale;
		maskS.x=m;
		mask.transform.localScale=maskS;
		gameObject.SetActiveRecursively(false);
	}
	public virtual void Update (){
		if(Input.GetKeyDown(KeyCode.Mouse0) ){
			touchFirst=Input.mousePosition;
		}else if(Input.GetKeyUp(KeyCode.Mouse0)){
			if(Vector2.Distance(touchFirst,Input.mousePosition)<touchMin){
				if(Physics.Raycast(data.player.camera.ScreenPointToRay(Input.mousePosition),out hit,100f,1<<13)){
					Transform t=hit.transform;
					if(t==quitYes.transform)Application.Quit();
					else if(t==quitNo.transform)StartCoroutine_Auto(close());
				}
			}
		}
	}
	public virtual void open (){
		data.player.canTouch=false;
		// Nothing happens while the menu mask is shown.
		if(!data.Game.menu.mask.gameObject.active){
			if(challenge.active)challenge.SetActiveRecursively(false);
			if(!gameObject.active){
				data.Game.manager.sound(7);
				data.Game.menu.StartCoroutine_Auto(data.Game.menu.tipsHide());
				if(data.player.camera)transform.position=data.player.camera.ScreenToWorldPoint(new Vector3(Screen.width*.5f,Screen.height*.5f,.15f));
				if(data.Game.mode!=state.wifi && data.Game.mode!=state.bluetooth){
					Time.timeScale=0.2f;
					// fixedDeltaTime follows timeScale, so at 0.2 physics steps every 0.004 s.
					Time.fixedDeltaTime=0.02f*Time.timeScale;
				}
				gameObject.SetActiveRecursively(true);
			}else{
				StartCoroutine_Auto(close());
			}
		}
	}
	public virtual IEnumerator close (){
		Time.timeScale=1f;
		Time.fixedDeltaTime=0.02f*Time.timeScale;
		data.Game.manager.sound(6);
		// time runs from π to 0 at 25 per second, about 0.13 s, so sin swells the No button to 1.5
		// and back.
		float time=Mathf.PI;
		Vector3 toV3=Vector3.one*1.5f;
		while(gameObject.active && time>0){
			time-=Time.deltaTime*25;
			quitNo.transform.localScale=Vector3.Lerp(Vector3.one,toV3,Mathf.Sin(time));
			yield return typeof(WaitForEndOfFrame);
		}
		// Scales are reset even if the loop ended early because the object was already inactive.
		quitYes.transform.localScale=quitNo.transform.localScale=Vector3.one;
		data.player.canTouch=true;
		gameObject.SetActiveRecursively(false);
	}
}
