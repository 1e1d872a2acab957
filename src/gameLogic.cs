/*
 * Runs a badminton match for the local player: Start builds the court size, both players and the
 * ball, then _game_Reset resets scores and stamina and starts the _game_Start coroutine. Update
 * turns the mouse or the first touch into _key_Down, _key_Move and _key_Up; a press near the ball
 * on screen arms a swing, and shoot_ball turns the drag's length, direction and speed into a
 * launch force. FixedUpdate moves the camera, orbiting while paused and following the ball or the
 * player's spot while playing. Shared state lives in data.badminton and in the data.Game flags
 * pause, over, finish and active; _round_Over, _game_Over and _game_Pause set them, and Update
 * reads them to choose whether a tap resumes, restarts or quits.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class gameLogic : MonoBehaviour
{
	public playerState player;//玩家属性
	public skill[] skill;//球员属性
	public AI NPC;//AI对象

	public Transform camTrans;
	public Transform ballTrans;

	private Vector2 touchMenu;//点击菜单按钮 - 决定用
	private Vector2 touchFirst;
	/// <summary>
	/// Set in Start to 5% of screen height; a release farther than this from the press, without
	/// having hit the ball, plays a swipe sound.
	/// </summary>
	private float touchMin;
	private bool haveTouchBall;
	/// <summary>
	/// Time of the press; shoot_ball rejects swings older than 0.5 s and divides the drag by this
	/// elapsed time to get swipe speed.
	/// </summary>
	private float firstMoveTime;
	private float firstTouchTime;//手指遮挡住视线需要后退的时间
	
	/// <summary>
	/// Until this time the paused camera swings back toward angle PI; after it, the camera orbits
	/// slowly.
	/// </summary>
	private float fixCameraTime;//转换视角修正时间
	/// <summary>
	/// Lerp rate for the player spot and the camera; shoot_ball lowers it as stamina drops.
	/// </summary>
	private float fixCameraSpeed;//推进视角到最后落地点的速度
	private float fixCameraFar = 12.8f;//暂停视角距离
	
	/// <summary>
	/// Set to 1.5 × areaSize.x; past it the camera stops following the ball sideways.
	/// </summary>
	private float maxSideLine;
	private Vector3 lastCamPos;

	/// <summary>
	/// Made negative in _iniBase, so the waiting spot is on the player's half (z &lt; 0).
	/// </summary>
	private float standAt;//等待球员时，停在后场的场地百分比 - 1为底线，0.5为中线

	/// <summary>
	/// Turns pixels into a screen-independent unit: 1.5 (3 on pad) over the shorter screen side, so
	/// a 540 px drag on a 1080 px side gives 0.75.
	/// </summary>
	private float fixPower;
	private float minPowerDis = 0.12f;//允许只通过点触方式回球的最小横移距离
	/// <summary>
	/// Index 0 caps upward drags, index 1 downward ones; with power 100 both come to 26.
	/// </summary>
	private float[] shootPowerMax;

	private float pauseTime;
	/// <summary>
	/// Holds the ball's kinematic state from the moment of pausing, for the restore on resume.
	/// </summary>
	private bool isKinematic;

	private float showPlayerTime;
	public GameObject ribbonObj;
	
	/// <summary>
	/// Hit radius in pixels, 22% of screen height, around the ball's screen position.
	/// </summary>
	private float ballHitFix;//击球偏差值
	/// <summary>
	/// Set by isTouchBall to now + touchFixTime; _key_Move fires no swing before it.
	/// </summary>
	private float touchBallTime;//击球后触碰无效的时间
	private float touchFixTime = 0.08f;//X秒内视为无效触碰

	void Start()
	{
		// Screen-based sizes come first, and this object is registered before the scene is built.
		touchMin = Screen.height * 0.05f;
		ballHitFix = 0.22f * Screen.height;
		data.Game.logic = this;
		data.player.scene = data.Game.manager.makeScene (transform);
		// checkBase must run before _game_Reset, because _iniBase reads the agents and
		// data.Game.ball that it creates.
		checkBase ();
		_game_Reset ();
	}

	public void checkBase()
	{
		Vector3 front = ((BoxCollider)GameObject.Find("_Area1/Front").GetComponent (typeof(BoxCollider))).size;
		Vector3 back = ((BoxCollider)GameObject.Find("_Area1/Back_R").GetComponent (typeof(BoxCollider))).size;
		// x is the back box width, y the back and front depths together, z the front depth; a back
		// depth of 4 and a front depth of 2 give y = 6.
		data.badminton.areaSize = new Vector3 (back.x, back.z + front.z, front.z);

		checkPlayer(0);
		checkPlayer (1);
		// The ball is spawned below the floor and parented to the stage; the balls component on
		// its "ball" child is what the rest of the code uses.
		GameObject obj = (GameObject)Instantiate(Resources.Load("Ball"), new Vector3(0, -1, 0), Quaternion.identity);
		obj.transform.parent = data.player.stage.transform;
		data.Game.ball = (balls)obj.transform.Find ("ball").GetComponent(typeof(balls));
	}

	public void _iniBase()
	{
		// Agent 0 is always the local player, so skill[0] is its own and skill[1] the opponent's;
		// this runs on every reset, so the cache follows a replaced opponent.
		player = data.player.agent [0];
		skill = new skill[]{
			data.player.agent [0].setting.skill,
			data.player.agent [1].setting.skill
		};
		NPC = data.Game.AI;
		fixCameraSpeed = skill [0].now.speed * 0.5f;
		
		camTrans = data.player.camera.transform;
		ballTrans = data.Game.ball.transform;
		standAt = -data.badminton.areaSize.y * skill [0].standAt;
		maxSideLine = 1.5f * data.badminton.areaSize.x;
		
		shootPowerMax = new float[]{
			skill [0].now.power * 0.06f + 20,
			skill [0].now.power * 0.18f + 8,
		};
		fixPower = (data.Game.isPad ? 3f : 1.5f) / Mathf.Min (Screen.width, Screen.height);
	}

	public void checkPlayer(int id)
	{
		playerState ps = data.player.agent [id];
		
		// Player A stands at z -4 and Player B at z 4, turned 180°, so each faces the other across
		// the net at z 0.
		ps.root = new GameObject (id!=0 ? "Player B" : "Player A").transform;//不支持3台机器以上的蓝牙、乔迁
		ps.root.gameObject.layer = 2;
		ps.root.tag = id!=0 ? "NPC": "Player";
		ps.root.position = new Vector3 (0, 0, id!=0? 4: -4);
		Vector3 euler = ps.root.localEulerAngles;
		euler.y = 180 * id;
		ps.root.localEulerAngles = euler;
		ps.root.parent = data.player.stage.transform;

		ps.model = data.player._newPlayer (data.player.agent [id].setting, ps.root, false);
		ps.racket = data.player._newRacket (ps);

		// Only the opponent keeps a collider: a trigger sphere with radius equal to reach over
		// height, lifted 0.68 on the model.
		if (id != 0) 
		{
			//碰撞组件
			GameObject col = ps.model.gameObject;
			col.layer = 9;
			col.tag = "NPC";
			SphereCollider sphereC = (SphereCollider)col.AddComponent (typeof(SphereCollider));
			sphereC.radius = ps.setting.skill.canGetHeight / ps.setting.skill.height;
			sphereC.center = new Vector3 (0.0f, 0.68f, 0.0f);
			sphereC.isTrigger = true;

			//添加AI
			data.Game.AI = (AI)ps.root.gameObject.AddComponent (typeof(AI));
			data.Game.AI.sweat = ((GameObject)Instantiate(Resources.Load("Players/sweat",typeof(GameObject)))).GetComponent(typeof(ParticleSystem)) as ParticleSystem;
			data.Game.AI.sweat.transform.parent = ps.model;
			data.Game.AI.sweat.transform.localPosition = new Vector3 (0, 1, 0.5f);
			data.Game.AI.sweat.transform.localEulerAngles = Vector3.zero;

			//单机双人地板去碰撞
			if (data.Game.mode == state.local || data.Game.mode == state.wifi || data.Game.mode == state.bluetooth)
				cleanCol(ps.model.gameObject);
		} 
		else cleanCol(ps.model.gameObject);
		StartCoroutine(playAnima(id,"waiting"));
	}

	public void cleanCol(GameObject col)
	{
		col.layer = 2;
		col.tag = "Untagged";
		Destroy (col.collider);
	}

	void Update ()//event 3 = PC/MAC/Editor运行端的玩家触控事件
	{
		// Input is dropped entirely while canTouch is off.
		if (!data.player.canTouch) return;
		if (!data.Game.pause)
		{
			// The mouse is read only when there are no touches; otherwise only the first touch
			// counts.
			if (Input.touchCount == 0)
			{
				if (Input.GetKeyDown(KeyCode.Mouse0)) _key_Down(Input.mousePosition);
				else if (Input.GetKey(KeyCode.Mouse0))
				{
					_key_Move(Input.mousePosition);
					data.Game.menuG.racket_nowPos(Input.mousePosition);
				}
				else if (Input.GetKeyUp(KeyCode.Mouse0)) _key_Up(Input.mousePosition);
				else data.Game.menuG.racket_idle();
			}
			else
			{
				Touch touch = Input.touches [0];
				if (touch.phase==TouchPhase.Began) 
				{
					_key_Down(touch.position);
					data.Game.menuG.racket_nowPos(touch.position);
				}
				else if (touch.phase==TouchPhase.Stationary || touch.phase==TouchPhase.Moved) 
				{
					_key_Move(touch.position);
					data.Game.menuG.racket_nowPos(touch.position);
				}
				else if (touch.phase==TouchPhase.Ended || touch.phase==TouchPhase.Canceled) _key_Up (touch.position);
			}
		} 
		else
		{
			// While paused, a release does something only after continueTime has passed and while
			// the store is closed: once the match is finished it quits, and after a round it
			// starts the next one.
			if (Input.GetKeyUp (KeyCode.Mouse0)) 
			{
				if (data.Game.finish) {
					if (!IAP.store &&
					    data.Game.continueTime < Time.time) 
					{
						_game_Quit ();
					}
				} else if (data.Game.over && !IAP.store && data.Game.continueTime < Time.time)
					StartCoroutine (_game_Start ());
			}
		}
	}

	public void _key_Down(Vector2 pos)//event 4 = shoot_mouseDown() || shoot_touchBegan
	{
		// A press tests the ball with start and end equal, so the player must also be within reach
		// (inArea).
		firstMoveTime = Time.time;
		touchFirst = pos;
		haveTouchBall = isTouchBall (touchFirst, pos);		
	}
	
	public void _key_Move(Vector2 pos)//event 5 = shoot_mouseMove() || shoot_touchIn
	{
		// Until the ball is hit, each move re-tests the midpoint of the press and the current
		// point. Once it is hit, a swing fires after touchFixTime if the ball is airborne and it
		// is our turn; shoot_ball clears myTurns, so only one swing happens per turn.
		if (!haveTouchBall)
			haveTouchBall = isTouchBall (touchFirst, pos);
		else if (touchBallTime < Time.time && 
		    !data.badminton.touchGround && 
		    data.badminton.myTurns)
		    	shoot_ball (pos);
	}
	
	public void _key_Up(Vector2 pos)//event 6 = shoot_mouseUp() || shoot_touchEnd
	{
		if (haveTouchBall) 
		{
			if (!data.badminton.touchGround && data.badminton.myTurns) shoot_ball (pos);
		} 
		else if (Vector2.Distance (touchFirst, pos) > touchMin)//犀利滑动时，随机发声提醒
			data.Game.manager.sound (Random.Range (0, 2));
	}
	
	void FixedUpdate ()
	{
		Vector3 camPos = new Vector3 ();
		float fixSpeed;

		// Paused: fixed smoothing of 2/s. After fixCameraTime the camera orbits at 0.38 rad/s with
		// radius 12.8 and height about 2.3. Before it, roteTime steps by PI per second toward PI
		// and hovers there, which puts the camera 12.8 units down -z at eye height.
		if (data.Game.pause) {
			fixSpeed = 2 * Time.deltaTime;
			if (fixCameraTime < Time.time) {
				data.badminton.roteTime += Time.deltaTime * 0.38f;
				camPos = new Vector3 (Mathf.Sin (data.badminton.roteTime), 0.18f, Mathf.Cos (data.badminton.roteTime)) * fixCameraFar;
			} else {
				data.badminton.roteTime += Time.deltaTime * (data.badminton.roteTime <= Mathf.PI ? Mathf.PI : -Mathf.PI);
				camPos = new Vector3 (Mathf.Sin (data.badminton.roteTime) * fixCameraFar, skill [0].height, Mathf.Cos (data.badminton.roteTime) * fixCameraFar);
			}
			data.badminton.camPos = camPos;
			data.badminton.lookPos = Vector3.Lerp (data.badminton.lookPos, new Vector3 (0, 2.8f, 0), fixSpeed);
		} else {
			data.badminton.roundTime += Time.deltaTime;
			fixSpeed = fixCameraSpeed * Time.deltaTime;
			// On our turn the camera tracks the ball's x unless it is beyond maxSideLine, and
			// tracks 1 unit behind the ball while the ball is on our half; otherwise it keeps the
			// last player spot.
			if (data.badminton.myTurns) {
				float pX = Mathf.Abs (ballTrans.position.x) <= maxSideLine ? ballTrans.position.x : data.badminton.playerPos.x;
				float pY = skill [0].height;
				float pZ = ballTrans.position.z < 0 ? ballTrans.position.z - 1 : data.badminton.playerPos.z;
				camPos = new Vector3 (pX, pY, pZ);
			} else if (ballTrans.rigidbody.isKinematic && data.badminton.whoGetScore < 0)
				camPos = new Vector3 (0, skill [0].height, standAt);
			else
				camPos = data.badminton.playerPos;
			// The player spot eases toward the target; the camera sits at eye height, 0.8 + reach
			// behind the target.
			data.badminton.playerPos = Vector3.Lerp (data.badminton.playerPos, camPos, fixSpeed);
			data.badminton.camPos = new Vector3 (camPos.x, skill [0].height, camPos.z - 0.8f - skill [0].canGetHeight);
			// cameraMode off looks at the ball at double rate; on, it looks at a point 38% of the
			// way from the ball to the NPC.
			data.badminton.lookPos = !data.Game.cameraMode ? Vector3.Lerp (data.badminton.lookPos, ballTrans.position, 2f * fixSpeed) :
				Vector3.Lerp (data.badminton.lookPos, Vector3.Lerp (ballTrans.position, NPC.transform.position, 0.38f), fixSpeed);
		}

		camTrans.position = Vector3.Lerp (camTrans.position, data.badminton.camPos, fixSpeed);
		camTrans.LookAt (data.badminton.lookPos);
	}

	public float cam_fixTime()
	{
		// Wraps roteTime into [0, 2π) and returns the swing time back to PI: 2/3 s + distance/π.
		// At 3π/2 that is 2/3 + 0.5 ≈ 1.17 s, and FixedUpdate keeps swinging until then.
		data.badminton.roteTime = data.badminton.roteTime - Mathf.Floor (0.5f * data.badminton.roteTime / Mathf.PI) * 2 * Mathf.PI;
		float deActive = Mathf.Abs(data.badminton.roteTime - Mathf.PI);
		float re;
		if (deActive != 0) {
			float pauseFixSpeed = 2f/3 + deActive / Mathf.PI;
			fixCameraTime = Time.time + pauseFixSpeed;
			re = pauseFixSpeed;
		} else re = Time.deltaTime;
		return re;
	}
	public float cam_start(float time)//场景游戏开始时拉近视线
	{
		// Snaps the camera 18 units behind the player's side, with the angle at PI, and returns
		// the given time so the caller can wait it out.
		cam_setPos ();
		data.Game.menu.StartCoroutine (data.Game.menu.setScene());
		fixCameraTime = Time.time + time;
		data.badminton.roteTime = Mathf.PI;
		return time;
	}
	
	public void cam_setPos()
	{
		camTrans.position = data.badminton.camPos = new Vector3(0, 3.8f, (player.model.position.z<=0) ? -18: 18);
		camTrans.LookAt(data.badminton.lookPos);
	}
	
	public void shoot_ball(Vector2 pos)
	{
		// Swings count only within reach (isInArea) and while the ball is on our half.
		if (!data.badminton.inArea) return;

		if (ballTrans.position.z < 0) {
			float deTime = Time.time - firstMoveTime;
			if (deTime > 0.5f) return;

			Vector3 myPower = new Vector3 ();
			float kinetic = 0;
			
			Vector2 direction = (pos-touchFirst) * fixPower;
			float absDet = direction.magnitude;

			// For the rally's first shot with a drag of at most 0.12, the serve aims at the
			// mirrored x and 58% of areaSize.y on the far side. The lift is half the horizontal
			// length, the whole is scaled by 1.8, and kinetic is fixed at 0.8.
			if (data.badminton.shootTimes == 0 && absDet <= minPowerDis)
			{//随机一次发球,力量与力点均受控
				myPower = new Vector3(-ballTrans.position.x, 0, data.badminton.areaSize.y * 0.58f) - ballTrans.position;
				myPower.y = myPower.magnitude * 0.5f;
				myPower *= 1.8f;
				kinetic = 0.8f;
			}
			else
			{
				Vector3 speed = direction / deTime;
				float speedLen = speed.magnitude;
				// The direction is clamped to unit length, but speed keeps the unclamped drag per
				// second.
				if (absDet > 1) {
					direction /= absDet;
					absDet = 1;
				}
				float speedFix;
				// A still tap or a downward drag past 0.12 scales forward speed by 1 + length.
				// Other drags scale it by 1/length, so shorter flicks push harder forward: length
				// 0.5 gives 2.
				if (pos == touchFirst || direction.y <= -minPowerDis) {//朝前推少许向量就可以判断为挡拍并且向上
					speedFix = 1 + absDet;//挡拍时才放大炸拍的概率
				} else speedFix = 1 / absDet;
				speed.z = speedLen * speedFix;
				// The Lerp parameter clamps at 1, so any drag of 0.12 or more uses only the swipe
				// vector; a drag of 0.06 blends halfway with a straight shot of the player's
				// power.
				myPower = Vector3.Lerp (camTrans.TransformDirection (new Vector3 (0, 0, skill[0].now.power)), camTrans.TransformDirection (speed) * 1.28f, absDet / minPowerDis);///minPowerDis可以更改炸拍的命中率
				// Kinetic is force/25, capped at 1. The force keeps its direction and gets a
				// length between 6.8 and the cap for an up or down drag; kinetic 0.5 with a cap of
				// 26 gives 16.4.
				kinetic = myPower.magnitude;
				myPower /= kinetic;
				kinetic /= 25;
				if (kinetic > 1) kinetic = 1;

				if (direction.y <= 0) myPower *= Mathf.Lerp (6.8f, shootPowerMax [1], kinetic);
				else myPower *= Mathf.Lerp (6.8f, shootPowerMax [0], kinetic);
			}

			// Each swing costs kinetic³ stamina, so a full swing costs 1 and a half swing 0.125.
			if (skill[0].staminaP > 0)
				skill[0].staminaP -= Mathf.Pow (kinetic, 3);//每次消耗的力量值计算
			else skill[0].staminaP = 0;
			float staminaRate = (skill[0].staminaP / skill[0].now.stamina);//力量扣血后的值
			// At or below half stamina, force and camera speed fall linearly from 1.0 at rate 0.5
			// to 0.8 at rate 0.
			float staminaPower = staminaRate <= 0.5f ? staminaRate * 0.4f + 0.8f : 1; //死亡时的力量值与速度值
			fixCameraSpeed = skill [0].now.speed * staminaPower * 0.5f;

			data.Game.menuG.StartCoroutine(data.Game.menuG.upPower(kinetic * staminaPower, staminaRate));
			data.Game.ball.setPower(myPower * staminaPower, staminaRate);
			data.badminton.shootTimes++;
			data.badminton.myTurns = false;
			NPC.StartCoroutine (NPC.moving ());
		}
	}

	public IEnumerator shoot_waiting()
	{
		// Each unpaused second counts down, with messages at 2, 1 and 0. On the ninth pass it
		// waits one more second and, if still unserved, swings at touchFirst with a fresh
		// firstMoveTime, so the zero-length drag takes the serve path.
		int waitTime = 8;//random auto shoot
		while (data.badminton.shootTimes == 0) 
		{
			if (!data.Game.pause)
			{
				waitTime--;
				if (waitTime < 0) {
					yield return new WaitForSeconds(1);
					if (data.badminton.shootTimes == 0)
					{
						firstMoveTime = Time.time;
						shoot_ball (touchFirst);
					}
				} else if (waitTime < 3) data.Game.sys.roundMessage ("Auto shoot less " + waitTime.ToString ("F0"), 1);
			}
			yield return new WaitForSeconds(1);
		}
	}

//-------------------------------------------------------------------------
	public void _game_setMode()
	{
		// A game ends at 11 with a 2-point lead or at 20; the match is best of 3 rounds.
		data.badminton.quitScore1 = 11;
		data.badminton.quitScore2 = 20;
		data.badminton.quitRound = 3;
	}

	public void _game_Reset()
	{
		// _iniBase runs first so skill and NPC match the current agents before stamina is reset.
		_iniBase ();//有关数值都在这里压缩或者插补
		data.badminton.roundTime = data.badminton.scoreP = data.badminton.scoreN = data.badminton.roundP = data.badminton.roundN =  data.badminton.PST = data.badminton.NST = 0;
		skill [0].staminaP = skill [0].now.stamina;
		skill [1].staminaN = skill [1].min.stamina;
		
		data.Game.active = data.Game.finish = data.Game.over = false;
		// pause and touchGround start true, so no swing is possible until _game_Start clears
		// pause.
		data.Game.pause = true;
		data.badminton.touchGround = true;
		if (data.Game.mode!=state.challenge || data.player.livePlayers.Length==data.player.playerSum) 
			data.badminton.roteTime = Mathf.PI;
		else 
		{
			StartCoroutine(playAnima(0,"waiting"));
			StartCoroutine(playAnima(1,"waiting"));
		}
		data.Game.menuG.upName ();
		data.Game.menuG.upHistoryScore (true);
		data.Game.menuG.upRound (true);
		data.Game.server.gameReadyReset ();
		_game_setMode ();
		StartCoroutine(_game_Start ());	
	}	

	public IEnumerator _game_Start()
	{
		// The active flag stops a second start; _round_Over clears it so the next tap in Update
		// can start a new round.
		if (!data.Game.active) 
		{
			data.Game.active = true;
			if (data.Game.mode == state.challenge) {
				data.Game.challenge.setState ();
				data.Game.menu.helpShow (false);
				data.Game.menu.challengeShow (true);
			}
			data.Game.menu.StartCoroutine (data.Game.menu.pingLow (false));
			data.Game.menuG.StartCoroutine (data.Game.menuG.upHSActive (false));
			data.Game.sys.roundMessage (null);
			data.Game.sys.display_Info("Tap to continue...");
			data.badminton.playerPos = new Vector3(player.model.position.x, 2, player.model.position.z);
			data.badminton.scoreP = data.badminton.scoreN = 0;
			// Stamina recovers halfway toward its base between rounds: 40 of 100 becomes 70.
			skill [0].staminaP = (skill [0].staminaP + skill [0].now.stamina) * 0.5f;
			skill [1].staminaN = (skill [1].staminaN + skill [1].min.stamina) * 0.5f;
			data.Game.menuG.StartCoroutine (data.Game.menuG.upPower (1, skill [0].staminaP / skill [0].now.stamina));
			data.Game.AI.StartCoroutine (data.Game.AI._sweatSet ());

			bool showHelp = (data.badminton.roundP+data.badminton.roundN)>0;
			// Only before the first round does this wait for a key press.
			if (!showHelp)
				while (!Input.anyKeyDown) yield return typeof(WaitForFixedUpdate);

			// In the two-human modes the round waits until the server reports both sides ready.
			if (data.Game.mode == state.local || data.Game.mode == state.wifi || data.Game.mode == state.bluetooth)
			{
				data.Game.server.StartCoroutine (data.Game.server.gameReady ());
				data.Game.sys.display_Info("Waiting for another player...");
				while (!data.Game.server.allReady())
					yield return typeof(WaitForFixedUpdate);
			}

			data.Game.menu.hideAllHelp ();
			StartCoroutine (show_Player (false));
			// Walks the player in and waits the 1 s camera approach before unpausing.
			yield return new WaitForSeconds (cam_start (1));

			data.Game.sys.roundMessage("Round "+(data.badminton.roundP+data.badminton.roundN+1));
			data.Game.sys.display_Info(null);
			data.Game.sys.musicFadeOut (false);
			data.Game.finish = data.Game.over = data.Game.pause = false;
			data.Game.ball._round_reset ();
			data.Game.manager.sound (12);
		}
	}

	public IEnumerator _round_Over()
	{
		// Clears active and sets over and pause, so after continueTime (3.8 s) a tap in Update
		// starts the next round.
		data.Game.active = data.Game.finish = false;
		data.Game.over = data.Game.pause = true;
		data.Game.server.gameReadyReset ();
		data.Game.sys.musicFadeOut (true);
		data.Game.continueTime = Time.time + 3.8f;//胜利庆祝跳3+1.5+0.3,总共5.8
		data.player.playTime += data.badminton.roundTime;
		StartCoroutine (show_Player (true));
		data.Game.manager.sound (24);//被击中的鼓声
		yield return new WaitForSeconds (data.Game.sys.roundMessage( "Round Over"));

		data.Game.sys.display_Info ("Tap to continue...");
		data.Game.menuG.upHistoryScore (false);
		data.Game.menuG.StartCoroutine (data.Game.menuG.upHSActive (true));
	}

	public IEnumerator _game_Over()
	{
		// Setting finish routes the next tap in Update to _game_Quit instead of a new round.
		data.Game.finish = data.Game.over = data.Game.pause = true;
		data.Game.server.gameReadyReset ();
		data.Game.sys.musicFadeOut (true);
		data.Game.continueTime = Time.time + 3.8f;
		NPC.StartCoroutine (NPC.moving ());

		StartCoroutine (show_Player (true));
		data.player.playTime += data.badminton.roundTime;

		if (data.badminton.roundP > data.badminton.roundN)
		{
			data.Game.AI.playAnima("sad", true);
			data.Game.manager.sound (22);
			show_Ribbon();
		} else {
			data.Game.AI.playAnima("happy", true);
			data.Game.manager.sound (23);
		}

		yield return new WaitForSeconds (data.Game.sys.roundMessage ("Match Over!"));

		//进行奖励结算
		int points = 0, prize=0;
		int mode = data.Game.mode;
		// Only a local Bluetooth win earns a medal.
		if (mode == state.bluetooth && data.badminton.roundP > data.badminton.roundN)
		{
			IAP.bluetooth++;
			GameCenter.reportScore(IAP.bluetooth, "Badminton2_bluetooth");
			yield return new WaitForSeconds (data.Game.sys.roundMessage ("You got 1 Bluetooth Medal."));
		}
		if (mode == state.bluetooth || mode == state.wifi || mode == state.local)
		{
			if (data.badminton.roundP > data.badminton.roundN) {
				IAP.win++;
				GameCenter.reportScore(IAP.win, "Badminton2_win");
			} else {
				IAP.lose++;
				GameCenter.reportScore(IAP.lose, "Badminton2_lose");
			}
			// Half the points come from the round share and half from the PST share: rounds 2-1
			// with PST 30 and NST 20 give 33.3 + 30, stored as 63.
			points = (int)(50f * data.badminton.roundP / (data.badminton.roundP + data.badminton.roundN)
			              +50f * data.badminton.PST / (data.badminton.PST + data.badminton.NST));
			IAP.score += points;
			GameCenter.reportScore(IAP.score, "Badminton2_TS");
			yield return new WaitForSeconds (data.Game.sys.roundMessage ("You got accumulate "+points+" points."));
		}
		else if (mode == state.challenge)
		{
			// The loser's agent is marked dead. In each live pair, one side is dropped by a draw
			// in which the first survives 49 times in 100.
			data.player.agent [data.badminton.roundP > data.badminton.roundN ? 1 : 0].live = false;//更换挑战序列
			if (data.player.livePlayers != null) {
				for (int i=0; i < data.player.livePlayers.Length; i+=2)
				if (data.player.livePlayers [i].live && data.player.livePlayers [i + 1].live) {
					bool firstStays = Random.Range (0, 100) > 50;
					data.player.livePlayers [i].live = firstStays;
					data.player.livePlayers [i + 1].live = !firstStays;
				}
				data.player.opponent ();
				if (data.badminton.roundP > data.badminton.roundN) {
					// The prize is paid only when livePlayers is null after opponent(); the CST
					// count is capped at 99999.
					if (data.player.livePlayers == null) {
						prize = data.player.bonus;
						data.badminton.CST += 1;
						if (data.badminton.CST > 99999)
							data.badminton.CST = 99999;
						yield return new WaitForSeconds (data.Game.sys.roundMessage ("You got $" + prize));
						IAP.moneyChange(prize);
					}
				} else {
					data.player.cleanChallenge ();
					yield return new WaitForSeconds (data.Game.sys.roundMessage ("You lose."));
				}
			}
		}
		else
		{
			if (data.badminton.roundP > data.badminton.roundN)
			{
				// Other modes pay half the opponent's price on a win.
				prize = (int)(data.player.agent[1].setting.price * 0.5f);
				IAP.moneyChange (prize);
				yield return new WaitForSeconds (data.Game.sys.roundMessage ("You got $"+prize));

			}  else yield return new WaitForSeconds (data.Game.sys.roundMessage ("You lose."));
		}
		data.Game.sys.StartCoroutine (data.Game.sys.save ());

		data.Game.menuG.upHistoryScore (false);
		data.Game.menuG.StartCoroutine (data.Game.menuG.upHSActive (true));
		data.Game.sys.display_Info(data.player.challengeOver() is true ? "Tap to continue..." : "Tap to back...");//挑战成功后返回
	}

	public void _game_Quit()//event 18 = B菜单的点击事件
	{
		if (data.Game.mode == state.challenge) 
		{
			// While challengers remain, the opponent is replaced and rebuilt before _game_Reset,
			// which needs the new AI that checkPlayer registers.
			if (data.player.livePlayers != null) {
				cam_start (1);
				Destroy (data.player.agent[1].root.gameObject);
				data.player.agent[1] = data.player.opponentPlayer;
				checkPlayer(1);
				_game_Reset ();
			} else data.Game.menu.backRoom ();//challengeOver后会跳回
		}
		else data.Game.menu.backRoom();
	}

	public IEnumerator _game_Pause(bool pause)//event 2 = 返回主菜单游戏或者返回房间
	{
		// In modes other than challenge and single, only the music changes; the pause state is
		// left alone.
		data.Game.sys.StartCoroutine(data.Game.sys.musicFadeOut (pause, false));

		if (data.Game.mode == state.challenge)
			data.Game.menu.challengeShow (pause);
		else if (data.Game.mode != state.single)
			yield break;
		// A newer call restamps pauseTime, so an older call still waiting for the camera skips the
		// ball restore below.
		pauseTime = Time.time;
		float keepTime = pauseTime;
		StartCoroutine (show_Player (pause));
		if (!pause) {
			yield return new WaitForSeconds (cam_fixTime ());
			data.Game.manager.sound (9);
		} else data.badminton.roteTime = Mathf.PI;

		// Pausing freezes a moving ball and saves its velocity; resuming restores the saved
		// kinematic flag and velocity.
		if (keepTime == pauseTime && !data.badminton.touchGround) 
		{
			if (pause) 
			{//暂停游戏保持物理引擎运动，解除暂停恢复之前状态
				if (!data.Game.ball.rigidbody.isKinematic) 
				{
					data.badminton.power = data.Game.ball.rigidbody.velocity;
					data.Game.ball.rigidbody.isKinematic = true;
					isKinematic = false;
				} else {
					isKinematic = true;
					data.badminton.power = Vector3.zero;
				}
			} 
			else 
			{
				data.Game.ball.rigidbody.isKinematic = isKinematic;
				if(!data.Game.ball.rigidbody.isKinematic)
					data.Game.ball.rigidbody.velocity = data.badminton.power;
			}
		}
		data.Game.finish = data.Game.over = false;
		data.Game.pause = pause;
	}
//-------------------------------------------------------------------------
	public bool compare_score()
	{
		bool quit = false;
		// True when either side reaches 11 with a lead over 1, or reaches 20: 11-9 ends, 11-10
		// goes on, 20-19 ends.
		if (data.badminton.scoreP>=data.badminton.quitScore1 || data.badminton.scoreN>=data.badminton.quitScore1)
			if (Mathf.Abs(data.badminton.scoreP-data.badminton.scoreN)>1) quit = true;
			else if (data.badminton.scoreP>=data.badminton.quitScore2 || data.badminton.scoreN>=data.badminton.quitScore2) quit = true;
		return quit;
	}
	
	public bool compare_round()
	{
		// With 3 rounds, a 2-0 lead or 3 rounds played ends the match.
		return Mathf.Abs(data.badminton.roundP-data.badminton.roundN)>data.badminton.quitRound*0.5f || data.badminton.roundP+data.badminton.roundN>=data.badminton.quitRound;
	}

	//event = 19
	public IEnumerator show_Player(bool show)//_user_hideUp || _game_Pause
	{
		// The timestamp lets a newer call stop this walk.
		showPlayerTime = Time.time;
		Transform playerRoot = player.root;
		float keepTime = showPlayerTime;
		Vector3 backPos = new Vector3(data.Game.ball.transform.position.x, 0, -12);
		// Walks between z -12 behind the ball's x and a spot 1 unit behind the player spot, or 60%
		// of areaSize.y back once the match is finished.
		Vector3 frontPos = data.Game.finish ? new Vector3(0, 0, -0.6f * data.badminton.areaSize.y) : 
			new Vector3(data.badminton.playerPos.x, 0, data.badminton.playerPos.z - 1);
		if (show) playerRoot.gameObject.SetActiveRecursively(show);

		playAnima("walk");
		float time=0;
		// This rate covers the distance at 5 units per second, so 10 units take 2 s.
		float speed=5/Mathf.Abs(backPos.z-frontPos.z);
		while (time<1)
		{
			if (keepTime!=showPlayerTime) yield break;
			time += speed * Time.deltaTime;
			playerRoot.position = !show ? Vector3.Lerp (frontPos, backPos, time) : Vector3.Lerp (backPos, frontPos, time);
			yield return typeof(WaitForFixedUpdate);
		}

		if (!data.Game.finish) playAnima("waiting");
		else if (data.badminton.roundP > data.badminton.roundN) playAnima("happy");
		else playAnima ("sad");
		
		if (!show) playerRoot.gameObject.SetActiveRecursively(show);
	}

	public void show_Ribbon()
	{
		Instantiate (ribbonObj, new Vector3 (0, 6, 0), Quaternion.identity);
	}

	//-------------------------------------------------------------------------
	public bool isTouchBall (Vector2 S, Vector2 E)
	{
		touchBallTime = Time.time + touchFixTime;
		Vector2 ballPos = data.player.camera.WorldToScreenPoint (ballTrans.position);
		// The midpoint of the two points must lie within ballHitFix of the ball on screen; a still
		// press must also be within reach.
		bool re = Vector2.Distance ((S+E) * 0.5f, ballPos) < ballHitFix;
		return S == E ? re ? data.badminton.inArea : false : re;
	}
	
	public bool isInArea ()
	{
		// Caches reach against the player spot in inArea, which shoot_ball checks.
		data.badminton.inArea = Vector3.Distance (ballTrans.position, data.badminton.playerPos) < skill[0].canGetHeight;
		return data.badminton.inArea;
	}
	
	public bool isOutStage()
	{
		// Sideways out counts only while the ball moves outward (x and velocity x share a sign),
		// so a ball coming back is not flagged.
		data.badminton.outStageX = ballTrans.position.x * ballTrans.rigidbody.velocity.x >= 0 ? 
			Mathf.Abs(ballTrans.position.x) > data.badminton.areaSize.x : false;
		data.badminton.outStageZ = Mathf.Abs(ballTrans.position.z) > data.badminton.areaSize.y;
		return data.badminton.outStageX || data.badminton.outStageZ;
	}
//--------------------------------------------------
	public void playAnima(string clip)
	{
		StartCoroutine(playAnima(0, clip));
	}

	public IEnumerator playAnima(int id, string clip)
	{
		// Checks one frame later, and starts the clip only if it is not already playing, so
		// repeated calls do not restart it.
		yield return typeof(WaitForEndOfFrame);
		if (!data.player.agent[id].model.animation.IsPlaying(clip))
			data.player.agent[id].model.animation.Play(clip);
	}
}
