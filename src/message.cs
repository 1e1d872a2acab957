/*
 * Shows short-lived text. round() pops a message in, holds it for wait seconds and squashes it
 * out. info() makes a second text pulse until another info call replaces it. Each coroutine stores
 * Time.time in its own field, and when a newer call changes that field the older loop stops and
 * leaves the objects to the newer call.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class message : MonoBehaviour
{
	public GameObject messageRoot;
	public TextMesh pg;
	float messageTime;
	public TextMesh infoTM;
	float infoTime;
	public virtual void Start (){
		// The copied material lets alpha changes here leave other renderers that share the
		// material alone.
		infoTM.renderer.material=(Material)Instantiate(infoTM.renderer.material);
	}
	public virtual IEnumerator round (string text,float wait){
		messageTime=Time.time;
		// Empty text hides the message at once.
		if(string.IsNullOrEmpty(text)){
			pg.text=string.Empty;
			messageRoot.SetActiveRecursively(false);
		}else{
			pg.text=text;
			messageRoot.SetActiveRecursively(true);
			float keepTime=messageTime;
			float time=0;
			while(messageTime==keepTime && time<1){
				time+=5*Time.deltaTime;
				pg.transform.localScale=Vector3.Lerp(Vector3.zero,Vector3.one,time);
				// The background alpha follows the text's vertical scale.
				float a=pg.transform.localScale.y;
				Color c=messageRoot.renderer.material.color;
				c.a=a;
				messageRoot.renderer.material.color=c;
				yield return typeof(WaitForFixedUpdate);
			}
			if(messageTime==keepTime) yield return new WaitForSeconds(wait);
			while(messageTime==keepTime && time>0){
				time-=3.8f*Time.deltaTime;
				// As time falls back to 0, the text widens toward x 3 while its height, and with
				// it the alpha, drops to 0.
				pg.transform.localScale=Vector3.Lerp(new Vector3(3,0,0),Vector3.one,time);
				float a=pg.transform.localScale.y;
				Color c=messageRoot.renderer.material.color;
				c.a=a;
				messageRoot.renderer.material.color=c;
				yield return typeof(WaitForFixedUpdate);
			}
			if(messageTime==keepTime)messageRoot.SetActiveRecursively(false);
		}
	}
	public virtual IEnumerator info (string text){
		infoTime=Time.time;
		float keepTime=infoTime;
		if(!string.IsNullOrEmpty(text)){
			infoTM.text=text;
			infoTM.gameObject.active=true;
			while(keepTime==infoTime){
				// Lerp clamps its factor, so the text is hidden during the negative half of each
				// sine cycle of about 2.1 s.
				float a=Mathf.Lerp(0,1,Mathf.Sin(Time.time*3));
				Color c=infoTM.renderer.material.color;
				c.a=a;
				infoTM.renderer.material.color=c;
				yield return typeof(WaitForFixedUpdate);
			}
		}
		// A non-empty call leaves its loop only after a newer call, so only an empty text reaches
		// the hide here.
		if(keepTime==infoTime)infoTM.gameObject.active=false;
	}
}
