using UnityEngine;
using System.Collections;

[System.Serializable]
public class AI : MonoBehaviour{
	/// <summary>
	/// Token for cancelling coroutines: playAnima and racketShootPos set it to Time.time, and
	/// standby, moving and waiting each keep their own copy and stop once it changes. Two calls in
	/// the same frame get the same value, so they do not cancel each other.
	/// </summary>
	private float activeTime;
	private Transform model;
	private Transform head;
	private Transform handR;
	private playerSetting agent;
	private skill skill;
	private Transform racket;
	private SphereCollider racketCOL;
	private Transform ballTrans;
	private Transform camTrans;

	/// <summary>
	/// Horizontal target ranges for returns, indexed by the id chosen in shootBall: index 0 is the
	/// wide range (0.5 to 1.18 of areaSize[0]), and index 1 runs from 0 to 0.8 of dropArea[0] times
	/// the width.
	/// </summary>
	private float[] fixMinH;
	private float[] fixMaxH;
	private float fixMinV;
	private float fixMaxV;
	private Vector3 lookPos;
	private bool followBall;
	/// <summary>
	/// Multiplier from 0.8 to 1 that lowers follow speed and shot power as stamina drops. It
	/// returns to 1 when a rally count resets.
	/// </summary>
	private float weaken = 1;
	private float netHeight = 1.55f;
	private Vector3 shootPower;
	public ParticleSystem sweat;
	public virtual void Start () {
		agent = data.player.agent[1].setting;
		model = data.player.agent[1].model;
		head = model.Find("root/head").GetChild(0);
		handR = model.Find("root/handR");
		racket = data.player.agent[1].racket;
		skill = data.player.agent[1].setting.skill;
		racketCOL = model.GetComponent(typeof(SphereCollider)) as SphereCollider;
		ballTrans = data.Game.ball.transform;
		camTrans = data.player.camera.transform;

		fixMinH = new float[]{data.badminton.areaSize[0] * 0.500f, data.badminton.areaSize[0] * 0x0};
		fixMaxH = new float[]{data.badminton.areaSize[0] * 1.180f, data.badminton.areaSize[0] * skill.dropArea[0] * 0.8f};
		// With dropArea[2] = 0 and dropArea[1] = 0.4, the depth range runs from 0.3 to 0.66 of
		// areaSize[1].
		fixMinV = data.badminton.areaSize[1] * (skill.dropArea[2] + 0.5f - skill.dropArea[1] * 0.5f);
		fixMaxV = data.badminton.areaSize[1] * (skill.dropArea[2] + 0.5f + skill.dropArea[1] * 0.4f);
		// Faces the body and the second child of the first child toward the other half: 0 degrees
		// when standing at z <= 0, otherwise 180.
		transform.GetChild(0).GetChild(1).localEulerAngles = transform.localEulerAngles = new Vector3(0, transform.position.z <= 0 ? 0 : 180, 0);
		StartCoroutine(_sweatSet());
	}
	public virtual void FixedUpdate () {
		if(!data.Game.pause){
			lookPos = Vector3.Lerp(lookPos, !data.badminton.touchGround ? ballTrans.position : camTrans.position, 2*Time.deltaTime);
			float z = transform.position.z - 2;
			// Caps the gaze target at 2 units below the player's own z, so the head never turns to
			// a point level with it or behind it.
			if(lookPos.z > z)   lookPos.z = z;
			head.LookAt(lookPos);
		}
	}
	public virtual IEnumerator standby (){
		if(racketCOL)   racketCOL.enabled = false;
		float time = 0;
		Vector3 firstPos = model.position;
		Vector3 gotoPos = data.badminton.lastGetScore >= 0 ? transform.position : new Vector3(0, 0, data.badminton.areaSize[1] * 0.6f);
		// Turns distance into a progress rate, so the walk takes distance divided by
		// skill.min.speed seconds whatever the length.
		float speed = skill.min.speed / Vector3.Distance(firstPos, gotoPos);
		float keepTime = playAnima("walk");
		while(time < 1){
			if(keepTime != activeTime)  yield break;
			time += speed * Time.deltaTime;
			model.position = Vector3.Lerp(firstPos, gotoPos, time);
			if(!data.Game.pause){
				yield return typeof(WaitForFixedUpdate);
			}else{
				keepTime = playAnima("waiting");
				while(data.Game.pause)  yield return new WaitForSeconds(1);
			}
		}
		// Hands over to moving only if no other animation or shot took over during the walk.
		if(keepTime == activeTime)   StartCoroutine(moving());
	}
	public virtual IEnumerator moving (){
		if(racketCOL)   racketCOL.enabled = true;
		float speed = skill.min.speed * weaken / 3;
		// In multiplayer, or before the last shot of a single-player rally, the model stands 1.5
		// units further along z than the shuttle.
		float posFix = (data.Game.mode != state.single || data.badminton.shootTimes < state.timesMax) ? 1.5f : 0;
		bool multiplayer = data.Game.mode != state.single;
		float keepTime = playAnima("walk");
		while(keepTime == activeTime){
			if(!data.Game.pause){
				if(!data.badminton.touchGround && data.badminton.shootTimes != 0){
					// The model follows only while the shuttle is on the positive-z half. On the
					// other half it holds its position without ending the loop.
					if(ballTrans.position.z > 0){
						if(multiplayer || (!data.badminton.outStageX && !data.badminton.outStageZ)){
							model.position = Vector3.Lerp(model.position, new Vector3(ballTrans.position.x, 0, ballTrans.position.z+posFix), Time.deltaTime * speed);
						}else{
							StartCoroutine(waiting(false));
							break;
						}
					}
				}else{
					StartCoroutine(waiting(false));
					break;
				}
			}else{
				keepTime = playAnima("waiting");
				while(data.Game.pause)  yield return typeof(WaitForFixedUpdate);
				keepTime = playAnima("walk");
			}
			yield return typeof(WaitForFixedUpdate);
		}
	}
	public virtual IEnumerator waiting (bool moveUp){
		if(racketCOL)   racketCOL.enabled = false;
		if(moveUp){
			float time = 0;
			Vector3 startPos = racket.localPosition;
			// The racket rest position shrinks as skill.height grows, and the model steps
			// skill.height forward in z at the racket's x.
			Vector3 endPos = (new Vector3(0, 0, 0.838f) / skill.height);
			Vector3 startMod = model.position;
			Vector3 gotoMod = new Vector3(racket.position.x , 0, startMod.z + skill.height);
			float speed = 2*skill.min.speed / Vector3.Distance(startMod, gotoMod);
			float keepTime = playAnima("walk");
			while(time < 1){
				// When interrupted, the model and racket snap to their end poses so they are never
				// left partway.
				if(keepTime != activeTime){
					model.position = gotoMod;
					racket.localPosition = endPos;
					yield break;
				}
				time += speed * Time.deltaTime;
				model.position = Vector3.Lerp(startMod, gotoMod, time);
				racket.localPosition = Vector3.Lerp(startPos, endPos, time);
				racket.LookAt(handR.position);
				yield return typeof(WaitForFixedUpdate);
			}
		}
		playAnima("waiting");
	}
	public virtual IEnumerator shootBall (){
		// Setting myTurns keeps later calls in the same turn from hitting again. Those calls only
		// go to waiting.
		if(!data.badminton.myTurns && !data.badminton.touchGround){
			data.badminton.myTurns = true;
			yield return racketShootPos();
			// Angle of the shuttle relative to the top of the net. At y 4.55 and z 3 it gives 90
			// minus -45, which is 135, so a smash is possible. At y 0.55 and z 1 it gives 45,
			// which sends the shot to the lift branch.
			float nowAngle = 90 - Mathf.Atan2(netHeight - ballTrans.position.y, ballTrans.position.z) * Mathf.Rad2Deg;
			if(nowAngle > 128 && UnityEngine.Random.Range(0.00f, 1.00f) < skill.smashing){
				// The negated target sends z toward the far half, and the ballSideLR factor pushes
				// x away from the side of playerPos.x.
				shootPower = -(new Vector3(UnityEngine.Random.Range(fixMinH[0], fixMaxH[0]) * ballSideLR(false), 0, UnityEngine.Random.Range(0.38f, 1.00f) * data.badminton.areaSize[1]) + ballTrans.position) * (100 + skill.min.power) * UnityEngine.Random.Range(0.0068f, 0.0100f);
				data.Game.manager.sound(!agent.male ? 15 : 14, transform.position);
			}else if(nowAngle > 55){
				if(data.badminton.shootTimes < state.timesMax){
					// With probability missBall, index 0 picks the wide, riskier horizontal range.
					int id = UnityEngine.Random.Range(0.00f, 1.00f) < skill.missBall ? 0 : 1;
					shootPower = -new Vector3(UnityEngine.Random.Range(fixMinH[id], fixMaxH[id]) * ballSideLR(false), 0, UnityEngine.Random.Range(fixMinV, fixMaxV)) - ballTrans.position;
				}else
					shootPower = -new Vector3(data.badminton.areaSize[0] * 0.28f * ballSideLR(true), 0, data.badminton.areaSize[1] * 0.6f) - ballTrans.position;
				// Adds lift equal to half the flat distance, then scales the whole vector up.
				shootPower.y = shootPower.magnitude * 0.5f;
				shootPower *= 1.8f;
			}else
				shootPower = (new Vector3(ballTrans.position.x, netHeight + 1 + 55 / nowAngle, 0) - ballTrans.position) * 3;

			float staRate = 0.6f;
			if(data.badminton.shootTimes >= state.timesMax){
				data.badminton.shootTimes = 1;
				weaken = 1;
			}else{
				data.badminton.shootTimes++;
				if(skill.staminaN > 0){
					// The drain is the cube of a ratio capped at 1. A power magnitude of 10 gives
					// 0.6, so 0.216 stamina is lost.
					float powMag = 1.5f * shootPower.magnitude / 25;
					if(powMag > 1)  powMag = 1;
					skill.staminaN -= Mathf.Pow(powMag, 3);
				}else skill.staminaN = 0;
				staRate = skill.staminaN / skill.min.stamina;
				// At staRate 0.25, weaken is 0.9. Above half stamina there is no penalty.
				weaken = staRate <= 0.5f ? staRate * 0.4f + 0.8f : 1;
			}
			data.Game.ball.StartCoroutine(data.Game.ball.setPower(shootPower*weaken, staRate, false));
			StartCoroutine(_sweatSet());
			StartCoroutine(waiting(true));
		}else StartCoroutine(waiting(false));
	}
	/// <summary>
	/// Records a hit and the turn change without computing any shot power.
	/// </summary>
	public virtual IEnumerator _shootBall(Transform other){
		yield return racketShootPos();
		if(data.badminton.shootTimes >= state.timesMax)
			data.badminton.shootTimes = 1;
		else data.badminton.shootTimes++;
		data.badminton.myTurns = true;
		StartCoroutine(waiting(true));
	}
	public virtual float ballSideLR (bool withBall){
		// Returns a full side sign from the player's x, or a half sign from the shuttle's x. An x
		// of zero counts as positive.
		return !withBall ? (data.badminton.playerPos.x >= 0 ? 1 : -1)
						 : (ballTrans.position.x >= 0 ? 0.5f : -0.5f);
	}
	public virtual bool racketShootPos (){
		// Updating the token here stops any walk still running before the racket snaps to the
		// shuttle.
		activeTime = Time.time;
		racket.position = ballTrans.position;
		racket.LookAt(handR.position);
		return true;
	}
	public virtual float playAnima (string clip){
		return playAnima(clip, false);
	}
	public virtual float playAnima (string clip, bool reset){
		activeTime = Time.time;
		// The head and racket are reset only when a clip starts, but the token is renewed on every
		// call. A speed of 4 gives a clip speed of 1.0.
		if(!model.animation.IsPlaying(clip)){
			model.animation[clip].speed = 0.68f + skill.min.speed * 0.08f;
			model.animation.Play(clip);
			if(reset)   head.localEulerAngles = Vector3.zero;
			racket.localEulerAngles = new Vector3(0, 180, 0);
		}
		return activeTime;
	}
	public virtual IEnumerator _sweatSet (){
		yield return typeof(WaitForEndOfFrame);
		_sweatSet(skill.staminaN / skill.min.stamina);
	}
	public virtual void _sweatSet(float sta){
		if(sta < 0.5f){
			// Below half stamina, sweat grows as stamina falls. At sta 0.25 the emission rate is
			// 1.25 and the start size is 0.55.
			float progress = sta*2;
			sweat.emissionRate = Mathf.Lerp(2, 0.5f, progress);
			sweat.startSize = Mathf.Lerp(0.8f, 0.3f, progress);
		}else
			sweat.emissionRate = sweat.startSize = 0;
	}
}
