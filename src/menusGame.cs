/*
 * Drives the in-match HUD: score and round text, the serve indicator, the score-history panel, the
 * power and stamina bars, the on-screen racket and the slide of mainUI. upScore() refreshes the
 * score text, then either closes a round (adding the scores to PST/NST, giving the round to one
 * side through upRound(false) and starting _game_Over or _round_Over) or announces the point with
 * a message and a sound. The coroutines upPower and gameMenuShow store Time.time in a field when
 * they start and stop once a later call overwrites it, so a newer call cancels an older one. All
 * match state is read from and written to data.badminton.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class menusGame : MonoBehaviour
{
	public TextMesh			nameP			;
	public TextMesh			nameN			;
	public TextMesh			scoreP			;
	public TextMesh			scoreN			;
	public TextMesh[]		scoreH			;
	public GameObject		scoreRay		;
	public TextMesh			roundP			;
	public TextMesh			roundN			;
	public Transform		whoTurnT		;
	public Transform		racketT			;
	/// <summary>
	/// Number of sayWhat calls in a row where whoGetScore was positive; it is reset to 0 on any
	/// other call.
	/// </summary>
	int keepGetPoint=0;
	/// <summary>
	/// Pool of sound ids drawn without replacement and refilled with 29, 30 and 31 when empty, so
	/// all three play before any repeats.
	/// </summary>
	UnityScript.Lang.Array sayList=new UnityScript.Lang.Array();
	public ParticleSystem	sweat			;
	public Transform[]		powerBar		;
	/// <summary>
	/// Time.time of the latest upPower call; an older upPower loop exits once this no longer
	/// matches its own start time.
	/// </summary>
	float upPowerTime		;
	/// <summary>
	/// Bar values on screen now; upPower eases them toward its targets and upStamina sets staKeep
	/// directly.
	/// </summary>
	float powKeep			;
	float staKeep			;
	float racketSpeed=2;
	public Transform mainUI;
	float menuShowTime;
	public virtual void Start (){
		// The HUD starts hidden.
		gameObject.SetActiveRecursively(false);
	}
	public virtual bool upScore (){
		upScore(data.badminton.scoreP,data.badminton.scoreN);
		// A true result ends the round; a false one is an ordinary point.
		if(data.Game.logic.compare_score()){
			data.badminton.roteTime=Mathf.PI;
			data.badminton.PST+=data.badminton.scoreP;
			data.badminton.NST+=data.badminton.scoreN;
			// upRound returns compare_round, which picks game over or round over.
			if(upRound(false)){
				data.Game.logic.StartCoroutine_Auto(data.Game.logic._game_Over());
			}else{
				data.Game.logic.StartCoroutine_Auto(data.Game.logic._round_Over());
			}
		}else{
			// The same side scoring twice in a row announces the point; a change of scorer
			// announces "Service Over".
			if(data.badminton.lastGetScore==data.badminton.whoGetScore){
				// whoGetScore of zero or less names agent 1, otherwise "You".
				data.Game.sys.roundMessage((data.badminton.whoGetScore<=0?data.player._agentName(1):"You")+" got 1 point.");
				data.Game.manager.sound(sayWhat());
			}else{
				if(!data.Game.logic.compare_score()){
					data.Game.sys.roundMessage("Service Over");
					data.Game.manager.sound(26);
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Returns a sound id: 27 when whoGetScore is not positive, else 28. When myTurns is false, the
	/// third positive call in a row and every later one draw from the pool instead. Example:
	/// positive calls give 28, 28, then one of 29 to 31.
	/// </summary>
	public virtual int sayWhat (){
		if(data.badminton.whoGetScore>0){
			keepGetPoint++;
			int say=28;
			if(!data.badminton.myTurns && keepGetPoint>2){
				if(sayList.length==0)sayList=new UnityScript.Lang.Array(){29,30,31};
				int id=UnityEngine.Random.Range(0,sayList.length);
				say=(int)sayList[id];
				sayList.RemoveAt(id);
			}
			return say;
		}else{
			keepGetPoint=0;
			return 27;
		}
	}
	public virtual bool upRound (bool reset){
		// A tie in scores gives the round to the N side, since only a strictly higher scoreP
		// counts for P.
		if(!reset){
			if(data.badminton.scoreP>data.badminton.scoreN){
				data.badminton.roundP++;
			}else{
				data.badminton.roundN++;
			}
		}else{
			// reset clears only the scores; the round counts stay and are just redrawn.
			data.badminton.scoreP=data.badminton.scoreN=0;
		}
		upRound(data.badminton.roundP,data.badminton.roundN);
		return data.Game.logic.compare_round();
	}
	public virtual IEnumerator upHSActive (bool show){
		float time=0;
		Transform scoreHistoryRoot=scoreH[0].transform.parent;
		scoreHistoryRoot.gameObject.SetActiveRecursively(show);
		if(show){
			// scoreRay is hidden unless the match is decided and roundP is not below roundN.
			if(!data.Game.logic.compare_round() || data.badminton.roundP<data.badminton.roundN)scoreRay.SetActiveRecursively(false);
		}
		while(scoreHistoryRoot.gameObject.active && time<1){
			// Each step is capped at 0.1 s, so the panel grows from zero to full size in about 1/6
			// s and never jumps more than 0.6 at once.
			time+=6*((Time.deltaTime>=.1f)?.1f:Time.deltaTime);
			scoreHistoryRoot.localScale=Vector3.Lerp(Vector3.zero,Vector3.one,time);
			yield return typeof(WaitForFixedUpdate);
		}
	}
	/// <summary>
	/// scoreH[0] collects the finished rows and scoreH[1] holds placeholders for rounds 1 to 3.
	/// Writing a row removes the matching placeholder. The round number is roundP+roundN, so this
	/// must run after upRound has counted the round. Example: round 2 with scores 21 and 9 adds
	/// "2th. 21:09 *"; a row ends in "*" only when scoreP beats scoreN.
	/// </summary>
	public virtual void upHistoryScore (bool reset){
		if(reset){
			scoreH[0].text="Transcripts\n\n";
			scoreH[1].text="\n\n1th. --:-- -\n2th. --:-- -\n3th. --:-- -\n\n......";
		}else{
			int round=data.badminton.roundP+data.badminton.roundN;
			scoreH[0].text+=round+"th. "+((data.badminton.scoreP<10)?"0":"")+data.badminton.scoreP+":"+((data.badminton.scoreN<10)?"0":"")+data.badminton.scoreN+((data.badminton.scoreP<=data.badminton.scoreN)?" -":" *")+"\n";
			if(data.Game.logic.compare_round()){
				scoreH[0].text+=((round<=2)?"\n\n":"\n")+((data.badminton.roundP<=data.badminton.roundN)?"You lose.":"You Win!");
				// Once the match is decided, the trailing "......" is dropped from the placeholder
				// column.
				scoreH[1].text=scoreH[1].text.Replace("......",string.Empty);
			}
			scoreH[1].text=scoreH[1].text.Replace(round+"th. --:-- -",string.Empty);
		}
	}
	public virtual void refresh (){
		upScore(data.badminton.scoreP,data.badminton.scoreN);
		upRound(data.badminton.roundP,data.badminton.roundN);
	}
	public virtual void upName (){
		nameP.text=data.player._agentName(0);
		nameN.text=data.player._agentName(1);
	}
	public virtual void upScore (int PS,int NS){
		scoreP.text=PS.ToString();
		scoreN.text=NS.ToString();
		// The serve marker is flipped upside down when whoGetScore is negative.
		if(data.badminton.whoGetScore<0)whoTurnT.localScale=new Vector3(1,-1,1);
		else whoTurnT.localScale=new Vector3(1,1,1);
	}
	public virtual void upRound (int PR,int NR){
		roundP.text=PR.ToString();
		roundN.text=NR.ToString();
	}
	public virtual IEnumerator upPower (float pow,float sta){
		float time=0;
		float keepTime=Time.time;
		upPowerTime=keepTime;
		// Sweat appears only below half stamina. For example, sta 0 gives rate 6 and size 0.016,
		// and sta 0.25 gives rate 3 and size 0.013.
		if(sta<.5f){
			sweat.emissionRate=Mathf.Lerp(6,0,sta*2);
			sweat.startSize=Mathf.Lerp(0.016f,.01f,sta*2);
		}else{
			sweat.emissionRate=sweat.startSize=0;
		}
		while(upPowerTime==keepTime && time<1){
			time+=Time.deltaTime*2;
			// time feeds both the step count and the Lerp factor, so the bars reach their targets
			// in half a second unless a newer call stops this loop.
			powKeep=Mathf.Lerp(powKeep,pow,time);
			staKeep=Mathf.Lerp(staKeep,sta,time);
			Vector3 pos=powerBar[0].localPosition;
			// Power moves the bar from x -0.026 to 0.026; the stamina bar runs the other way.
			pos.x=Mathf.Lerp(-.026f,.026f,powKeep);
			powerBar[0].localPosition=pos;
			pos=powerBar[1].localPosition;
			pos.x=Mathf.Lerp(.026f,-.026f,staKeep);
			powerBar[1].localPosition=pos;
			yield return typeof(WaitForFixedUpdate);
		}
	}
	public virtual void upStamina (float sta){
		// Keeping staKeep in step lets a running upPower continue from this value.
		staKeep=sta;
		Vector3 pos=powerBar[1].localPosition;
		pos.x=Mathf.Lerp(.026f,-.026f,sta);
		powerBar[1].localPosition=pos;
	}
	public virtual void racket_nowPos (Vector2 pos){
		// The racket is placed 0.38 units from the camera under the touch point and tilts in
		// proportion to its local x.
		racketT.position=data.player.camera.ScreenToWorldPoint(new Vector3(pos.x,pos.y,.38f));
		racketT.localEulerAngles=new Vector3(0,-racketT.localPosition.x*80,-racketT.localPosition.x*280);
	}
	public virtual void racket_idle (){
		// Eases toward a rest point at x ±0.12 on whichever side the racket is now, at y -0.28.
		racketT.localPosition=Vector3.Lerp(racketT.localPosition,new Vector3(.12f*((racketT.localPosition.x>=0)?1:-1),-0.28f,0),racketSpeed*Time.deltaTime);
	}
	public virtual IEnumerator gameMenuShow (bool state){
		racketT.gameObject.active=state;
		racketT.localPosition=new Vector3(0,-0.28f,0);
		menuShowTime=Time.time;
		yield return typeof(WaitForEndOfFrame);
		if(!mainUI.gameObject.active)mainUI.gameObject.SetActiveRecursively(true);
		// Showing slides mainUI z from -0.1 to 0 and hiding slides it back over about half a
		// second; a newer call stops this one through menuShowTime.
		float start=(!state)?0:-.1f;
		float end=(!state)?-.1f:0;
		float time=0;
		float keepTime=menuShowTime;
		while(time<1){
			if(keepTime!=menuShowTime)yield break;
			time+=Time.deltaTime*2;
			Vector3 pos=mainUI.localPosition;
			pos.z=Mathf.Lerp(start,end,time);
			mainUI.localPosition=pos;
			yield return typeof(WaitForFixedUpdate);
		}
		if(!state) mainUI.gameObject.SetActiveRecursively(false);
	}
}
