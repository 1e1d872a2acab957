/*
 * Lets the player pick a join ID from 0 to 255 on a text mesh. A horizontal drag changes the ID by
 * the distance dragged. A short tap left or right of centre steps it by one. A tap in the middle
 * resets it to the player's own ID. Input is read only while data.player.canTouch is set.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ChoosePort : MonoBehaviour
{
	public TextMesh textM;

	private float setTime;
	private RaycastHit hit;
	private bool canTouch;
	private Vector2 touchFirst, touchNow;
	/// <summary>
	/// Tap threshold is 5% of screen height, taken once when the component starts.
	/// </summary>
	private float touchMin;
	/// <summary>
	/// The ID when the press began. Drags are measured from it, and a tap counts only if the ID is
	/// unchanged.
	/// </summary>
	private int keepNowID;
	private float moveFix;

	void Start()
	{
		touchMin = Screen.height * 0.05f;
		// Scales pixel distances as if the screen were 320 pixels high.
		moveFix = 320f/Screen.height;
	}

	public virtual void reset()
	{
		textM.text = IAP.ipMy.ToString();
		IAP.ipJoin = IAP.ipMy;
		if(data.Game.selection) data.Game.selection.StartCoroutine(data.Game.selection._flashText(IAP.ipJoin == IAP.ipMy ? "This my ID" : "Join this ID"));
	}

	public virtual IEnumerator setID(int id)
	{
		if(IAP.ipJoin != id)
		{
			while(id > 255) id -= 256;
			while(id < 0) id += 256;
			IAP.ipJoin = id;
			textM.text = id.ToString();

			data.Game.manager.sound(18);
			if(data.Game.selection) data.Game.selection.StartCoroutine(data.Game.selection._flashText(IAP.ipJoin == IAP.ipMy ? "This my ID" : "Join this ID"));

			setTime = Time.time;
			float keepTime = setTime;
			// Sine runs from 1 to 0 as time falls from π/2 at 10 per second. The text shrinks from
			// 1.38 to 1 in about 0.16 s.
			float time = Mathf.PI * 0.5f;
			Vector3 toScale = Vector3.one * 1.38f;
			// A setID call in a later frame changes setTime, which ends this pulse so only the
			// newest one animates.
			while(setTime == keepTime && time > 0)
			{
				time -= Time.deltaTime * 10;
				textM.transform.localScale = Vector3.Lerp(Vector3.one, toScale, Mathf.Sin(time));
				yield return new WaitForEndOfFrame();
			}
			textM.transform.localScale = Vector3.one;
		}
	}

	public void Update()
	{
		if(data.player.canTouch)
		if(Input.GetKeyDown(KeyCode.Mouse0))
			canTouch = keyDown(Input.mousePosition);
		else if(canTouch)
		{
			if(Input.GetKey(KeyCode.Mouse0))
				touchNow = keyMove(Input.mousePosition);
			else if(Input.GetKeyUp(KeyCode.Mouse0))
				keyUp(Input.mousePosition);
		}
		else
		{
			// Not pressing or dragging eases the text back to x = 0.
			Vector3 tempPos = textM.transform.localPosition;
			tempPos.x = Mathf.Lerp(tempPos.x, 0, Time.deltaTime * 8);
			textM.transform.localPosition = tempPos;
		}
	}

	public virtual bool keyDown(Vector2 pos)
	{
		touchFirst = touchNow = Input.mousePosition;
		keepNowID = IAP.ipJoin;
		var ret = false;
		// 2 << 11 is the mask for layer 12 alone.
		if(Physics.Raycast(data.player.camera.ScreenPointToRay(pos), out hit, 100, 2 << 11) && hit.transform == textM.transform) ret = true;
		return ret;
	}

	public virtual Vector2 keyMove(Vector2 pos)
	{
		if(touchNow != pos)
		{
			// Measured at the previous pointer position, so it lags one frame.
			var dis = (touchNow.x - touchFirst.x) * moveFix;
			// A normalized drag of 100 adds 10.
			StartCoroutine(setID((int)(keepNowID + (dis * 0.1f))));
			var disOK = dis * 0.01f;
			// The text follows the drag only while the drag is under 30 normalized pixels.
			if(Mathf.Abs(disOK) < 0.3f)
			{
				Vector3 tempPos = textM.transform.localPosition;
				tempPos.x = -disOK;
				textM.transform.localPosition = tempPos;
			}
		}
		return pos;
	}

	public virtual void keyUp(Vector2 pos)
	{
		canTouch = false;
		if(Vector2.Distance(touchFirst, pos) < touchMin && keepNowID == IAP.ipJoin)
		{
			// Compares the hit point stored at press time with the text centre.
			if(hit.point.x < hit.transform.position.x - 0.6f) StartCoroutine(setID(IAP.ipJoin - 1));
			else if(hit.point.x > hit.transform.position.x + 0.6f) StartCoroutine(setID(IAP.ipJoin + 1));
			else StartCoroutine(setID(IAP.ipMy));
		}
	}
	
}
