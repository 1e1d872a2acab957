/*
 * Drives the game ball in a badminton match. While kinematic it floats and spins at ballResetPos,
 * waiting for a serve. setPower or _setPower launches it under physics, and it deflects off the
 * net. When it lands on layer 11, the scorer is decided. Match state is shared through
 * data.badminton, which this class both reads and writes, including touchGround, myTurns,
 * whoGetScore, the scores and ballResetPos. dropGround judges a landing locally, passes it to
 * data.Game.server and starts a counted _reset. _dropGround applies a landing reported from the
 * other side. _reset and _color_Lerp stamp a time field so that only their latest run finishes its
 * work.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class balls : MonoBehaviour
{
	public Transform shadow;
	public Transform dropPoint;
	public GameObject glow;
	public TrailRenderer trail;

	float leftTime;
	/// <summary>
	/// Phase of the sine bob used while the ball waits to be served.
	/// </summary>
	float floatTime;

	/// <summary>
	/// Set when the ball lands while the other side judges the point; Update then pins the ball at
	/// touchGroundPos.
	/// </summary>
	bool touchGround;
	Vector3 touchGroundPos;
	Vector3 touchGroundRot;
	/// <summary>
	/// Makes the net deflection apply only once per shot; setPower and _setPower clear it.
	/// </summary>
	bool hitNetOn;
	/// <summary>
	/// Start stamp of the latest _color_Lerp; an older blend stops once this changes.
	/// </summary>
	float colorChangeTime;
	/// <summary>
	/// Start stamp of the latest _reset; an older reset skips placing the ball once this changes.
	/// </summary>
	float ballResetTime;
	
	//	接觸與碰撞偵測
	public virtual void OnTriggerEnter (Collider other)
	{
		switch( other.tag )
		{
			case "NPC":
				// The AI returns the ball only while the rally is live and the game is not over.
				if( !data.badminton.touchGround && !data.Game.over )
					data.Game.AI.StartCoroutine( data.Game.AI.shootBall() );
				break;
			case "Net":
				hitNet( other );
				break;
		}
	}
	
	public virtual void OnCollisionEnter (Collision other)
	{
		// Ground hits count only during a live rally, and only layer 11 is handled.
		if( !data.badminton.touchGround )
		switch( other.gameObject.layer )
		{
			case 11:
				// In single or challenge mode, or on the local turn, this side judges the landing
				// at the average contact point, e.g. contacts at (1,0,2) and (3,0,4) give (2,0,3).
				// Otherwise the ball is only frozen once, at height 0.228.
				if( data.Game.mode==state.single || data.Game.mode==state.challenge || data.badminton.myTurns )
				{
					Vector3 point = Vector3.zero;
					foreach( ContactPoint contact in other.contacts )
						point += contact.point;
					point /= other.contacts.Length;
					dropGround( point );
				}
				else if( !touchGround && !data.badminton.myTurns )
				{
						//	拿球形物件短暫碰撞地面判斷結果的第一次
					touchGround = true;
					touchGroundPos = new Vector3( transform.position.x , 0.228f , transform.position.z );
					touchGroundRot = transform.localEulerAngles;
					data.Game.menu.StartCoroutine( data.Game.menu.pingLow( true ) );
				}
				break;
		}
	}
	
	public virtual void Update ()
	{
		if( !data.Game.over && !data.Game.pause )
		{
			// Waiting to be served: the ball bobs 0.1 around ballResetPos.y at 3 radians per
			// second and spins 90 degrees per second about z.
			if( rigidbody.isKinematic )
			{
				floatTime += 3*Time.deltaTime;
				Vector3 position = transform.position;
				position.y = data.badminton.ballResetPos.y + 0.1f*Mathf.Sin(floatTime);
				transform.position = position;
				Vector3 euler = transform.localEulerAngles;
				euler.z = Time.time*90;
				transform.localEulerAngles = euler;
			}
			else
			{
				if( touchGround )
				{
					transform.position = touchGroundPos;
					transform.localEulerAngles = touchGroundRot;
				}
				else if( !data.badminton.touchGround )
				{
					// Points the ball's nose along its flight direction.
					transform.LookAt( transform.position + rigidbody.velocity );
				}
				shadow.position = new Vector3( transform.position.x , 0 , transform.position.z );
			}
		
			data.badminton.outStageX = Mathf.Abs( transform.position.x ) > data.badminton.areaSize.x;
			data.badminton.outStageZ = Mathf.Abs( transform.position.z ) > data.badminton.areaSize.y;
			
			// Started every frame, but the coroutine returns at once unless the glow must change.
			StartCoroutine( glowShowUp( !data.badminton.touchGround && data.badminton.myTurns && data.Game.logic.isInArea() ) );
		}
	}

	public virtual IEnumerator glowShowUp( bool show )
	{
		if( show )
		{
			if( !glow.active )
			{
				glow.SetActiveRecursively( true );
				float time = 0;
				// Grows the glow over about 1/6 second, because time rises by 6 per second up to
				// 1; it stops early if the glow is turned off.
				while( glow.active && time<1 )
				{
					time += 6*Time.deltaTime;
					glow.transform.localScale = Vector3.Lerp( Vector3.zero , Vector3.one , time );
					yield return typeof(WaitForEndOfFrame);
				}
			}
		}
		else
		{
			if( glow.active )
			{
				glow.SetActiveRecursively( false );
				glow.transform.localScale = Vector3.zero;
			}
		}
	}
	
	//	擊球音效
	public virtual void playHitSound() { data.Game.manager.sound( Random.Range(2,4) , transform.position ); }
	
	public virtual void hitNet( Collider other )
	{
		if( !hitNetOn && !rigidbody.isKinematic )
		{
			hitNetOn = true;
			other.animation.Stop();
			// Horizontal speed is cut to 0.6, and vertical speed becomes the old total speed
			// capped at 3.8. Speed 10 thus gives y = 3.8.
			float val = rigidbody.velocity.magnitude;
				val = ( val>=3.8f ) ? 3.8f : val;
			rigidbody.velocity = rigidbody.velocity*0.6f;
			Vector3 velocity = rigidbody.velocity;
			velocity.y = val;
			rigidbody.velocity = velocity;
			// Above height 1.5 the ball passes over with a z speed of at least 3 in its own
			// direction. Lower, z is set to 3 against its direction so it bounces back.
			if( transform.position.y>1.5f )
			{
				if( Mathf.Abs( rigidbody.velocity.z )<3 )
				{
					velocity = rigidbody.velocity;
					velocity.z = ( rigidbody.velocity.z>=0 ) ? 3 : -3;
					rigidbody.velocity = velocity;
				}

				other.animation.Play("pass");
			}
			else
			{
				velocity = rigidbody.velocity;
				velocity.z = ( rigidbody.velocity.z<=0 ) ? 3 : -3;
				rigidbody.velocity = velocity;
				other.animation.Play("stop");
			}
			data.Game.manager.sound( 5 , transform.position );
		}
	}

	public virtual void dropGround( Vector3 point )
	{
		data.badminton.touchGround = true;
		_setDropPoint( point );	//	設定落點
		RaycastHit hit;

			//	落地偵測
		if( Physics.Raycast( new Vector3(point.x,-10,point.z), new Vector3(0,10,0), out hit , 2048 ) )
		{
				//	某選手使球落地結果之判別
			bool isNice = data.badminton._isNiceShot( transform , hit.transform );	//	是否漂亮球
			string tagGet = hit.transform.gameObject.tag;
			switch( tagGet )
			{
				case "Area":
					// With whoGetScore positive, a landing at z < 0 gives -1; otherwise a nice
					// shot gives 1, else -1. The other branch mirrors this. Other tags leave
					// whoGetScore unchanged.
					if( data.badminton.whoGetScore>0 )	//	自己發球時
						data.badminton.whoGetScore	= ( transform.position.z<0 ) ? -1 : ( isNice ) ? 1 : -1;
					else	//	對手發球時
						data.badminton.whoGetScore	= ( transform.position.z>0 ) ? 1 : ( isNice ) ? -1 : 1;
					break;
				case "OutZone":
					data.badminton.whoGetScore = ( data.badminton.myTurns ) ? 1 : -1;
					break;
			}
			// Flashes the surface blue when whoGetScore is zero or more, red when it is below
			// zero.
			StartCoroutine( _color_Lerp( hit.transform.gameObject.renderer.material , (data.badminton.whoGetScore>=0)? Color.blue:Color.red) );
			data.Game.manager.sound( 4 , transform.position );
		}
		
			//	接下來的流程
		data.Game.server.StartCoroutine( data.Game.server.dropGround( data.badminton.whoGetScore , transform.position , rigidbody.velocity , point ) );
		StartCoroutine( _reset(true) );
	}
	
	public virtual void _dropGround( int whoGetScore , Vector3 pos , Vector3 pow , Vector3 point )
	{
		// The reported result is from the sender's side, so its sign is flipped. Clearing the
		// local touchGround stops Update from pinning the ball away from the reported position.
		data.badminton.whoGetScore = -whoGetScore;
		data.badminton.touchGround = true;
		touchGround = false;
		_setDropPoint( point );

			//	依網路上情況來重設本機
		transform.position = pos;
		rigidbody.velocity = pow;

			//	落地偵測
		RaycastHit hit;
		if( Physics.Raycast( new Vector3(pos.x,-10,pos.z), new Vector3(0,10,0), out hit , 2048 ) )
		StartCoroutine( _color_Lerp( hit.transform.gameObject.renderer.material , (data.badminton.whoGetScore>=0)? Color.blue:Color.red) );

			//	重設羽球
		StartCoroutine( _reset(true) );
	}
	
	public virtual void _setDropPoint( Vector3 pos )
	{
		if( dropPoint )
			dropPoint.position = new Vector3( pos.x , 0 , pos.z );
	}
	
	public virtual IEnumerator _color_Lerp( Material mat , Color toColor )
	{
		if( mat )
		{
			colorChangeTime = Time.time;
			yield return typeof(WaitForEndOfFrame);
			Color fromColor = mat.color;
			float keepTime = colorChangeTime;
			float time = 0.0f;
			// Blends from toColor back to the color read after one frame over about one second,
			// then restores that color.
			while( time<1&&keepTime==colorChangeTime )
			{
				yield return typeof(WaitForEndOfFrame);
				time += Time.deltaTime;
				mat.color = Color.Lerp( toColor , fromColor , time );
			}
			mat.color = fromColor;
		}
	}
	
		//	進行下一輪球權的設置
	public virtual void _round_reset()
	{
		int given = data.badminton.roundP + data.badminton.roundN;
		// Reduces the round total to its parity, e.g. rounds 2 + 1 give 1, so myTurns is true and
		// whoGetScore is -1.
		given -= 2*(given/2);
		if( given==0 )
		{
			data.badminton.myTurns = false;
			data.badminton.whoGetScore = 1;
		}
		else
		{
			data.badminton.myTurns = true;
			data.badminton.whoGetScore = -1;
		}
			//	輪到的發球者，其 ID，需依主機情形而調整
		if( ((data.Game.mode!=state.wifi&&data.Game.mode!=state.local)?data.Game.server.BT_isServer():Network.isClient)
			|| (data.player.challenge!=null&&data.player.agent[0].ID>data.player.agent[1].ID) )
		{
			// Swaps the serve when BT_isServer() is true (outside wifi/local), on a network
			// client, or in a challenge where agent[0].ID exceeds agent[1].ID.
			data.badminton.myTurns = !data.badminton.myTurns;
			data.badminton.whoGetScore = -data.badminton.whoGetScore;
		}
		_reset();
	}
	
	//	主機端球的力學
	public virtual void setPower( Vector3 pow , float sta )
	{
		StartCoroutine( setPower(pow,sta,true) );
	}

	public virtual IEnumerator setPower( Vector3 pow , float sta , bool isPlayer )
	{
		hitNetOn = false;
		// From rest, the ball switches to physics and shows its trail, then waits a frame before
		// its velocity is set.
		if( rigidbody.isKinematic )
		{
			rigidbody.isKinematic = false;
			trail.enabled = true;
			yield return typeof(WaitForEndOfFrame);
		}
		rigidbody.velocity = pow;
		transform.LookAt( transform.position+pow );
		playHitSound();
		// Reports the shot's position, velocity and sta to the server.
		data.Game.server.StartCoroutine( data.Game.server.shootBall( transform.position , pow , sta ) );
	}
	
	//	客戶端球的力學
	public virtual void _setPower( Vector3 pos , Vector3 pow , float sta )
	{
		// Applies a shot reported from the other side, at its position, and restarts the AI and
		// ping state.
		touchGround = hitNetOn = false;
		data.Game.menu.StartCoroutine( data.Game.menu.pingLow(false) );
		data.Game.AI.StartCoroutine( data.Game.AI._shootBall(transform) );
		data.Game.AI._sweatSet( sta );
		
		if( rigidbody.isKinematic )
		{
			rigidbody.isKinematic = false;
			trail.enabled = true;
		}
		rigidbody.velocity = pow;
		transform.position = pos;
		transform.LookAt( transform.position+pow );
		playHitSound();
	}
	
	public virtual void _reset()	{ StartCoroutine( _reset(false) ); }

	public virtual IEnumerator _reset( bool countScore )
	{
		ballResetTime = Time.time;
		float keepTime = ballResetTime;
		
		data.Game.menu.StartCoroutine( data.Game.menu.pingLow(false) );

		if( !countScore )
			data.Game.menuG.refresh();
		else
		{
			// A positive result scores for P, a negative one for N, and zero scores nothing.
			if( data.badminton.whoGetScore>0 )
				data.badminton.scoreP++;
			else if( data.badminton.whoGetScore<0 )
				data.badminton.scoreN++;

			yield return data.Game.menuG.upScore();
			
			yield return new WaitForSeconds(2);
		}

		// Skipped if a newer _reset started during the waits.
		if( keepTime==ballResetTime )
		{
			data.badminton.myTurns = data.badminton.whoGetScore>=0;	//	重設發球權
			data.badminton.shootTimes = ( data.badminton.whoGetScore>=0 ) ? 0 : state.timesMax ;	//	決定是否產生灰塵
			
			data.badminton.lastGetScore = data.badminton.whoGetScore;
			data.badminton.ballResetPos = new Vector3( 0 , -1 , 0 );

				//	在沒結束的情況下將球放置在球場對應的位置上
			if( !(data.Game.finish || data.Game.over) )
			{
				// The serve spot uses half the court x and 0.3 of its z. For N it is on +z, on the
				// left when scoreN is even. For P it is on -z, on the right when scoreP is even.
				// With areaSize (6,10) and scoreP 3, it is (-3,1,-3). After a finish it stays at
				// (0,-1,0).
				float posX = data.badminton.areaSize.x*0.5f;
				float posZ = data.badminton.areaSize.y*0.3f;
				if( data.badminton.whoGetScore<0 )
					data.badminton.ballResetPos = new Vector3( ((data.badminton.scoreN-2*(data.badminton.scoreN/2))<=0?-1:1)*posX , 1 , posZ );
				else
					data.badminton.ballResetPos = new Vector3( ((data.badminton.scoreP-2*(data.badminton.scoreP/2))<=0?1:-1)*posX , 1 , -posZ );
			}
			
			while( data.Game.pause ) yield return new WaitForSeconds(1);
			
			// Checked again, because a reset may start during the pause wait.
			if( keepTime==ballResetTime )
			{
				if( data.badminton.shootTimes==0&&data.badminton.myTurns )
					data.Game.logic.StartCoroutine( data.Game.logic.shoot_waiting() );
		
					//	先將球定格， Kinematic
				rigidbody.isKinematic = true;
				trail.enabled = false;
				yield return typeof(WaitForEndOfFrame);
				transform.position = data.badminton.ballResetPos;
				transform.eulerAngles = new Vector3(78,128,128);
				// The shadow is dropped to the floor only when the reset spot is above ground.
				shadow.position = ( data.badminton.ballResetPos.y>=0 )?new Vector3( transform.position.x , 0 , transform.position.z ):transform.position;
				
				dropPoint.localPosition = Vector3.zero;
				
				// Clears both landing flags so the next rally can be judged.
				touchGround = data.badminton.touchGround = false;
				data.Game.AI.StartCoroutine( data.Game.AI.standby() );
			}
		}
	}
}
