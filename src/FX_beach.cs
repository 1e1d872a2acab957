/*
 * Plays or stops the audio on start according to the sound setting. Each frame it drives the boat
 * and sea from one sine of time.
 */
using UnityEngine;

[System.Serializable]
public class FX_beach : MonoBehaviour
{
	public MeshRenderer sea;
	public Transform boat;

	public virtual void Start()
	{
		if(data.Game.sound) audio.Play(); else audio.Stop();
	}

	public void Update()
	{
		var sin = Mathf.Sin(Time.time);
		// Boat height and yaw both swing between -0.5 and 0.5.
		var seaSin = sin * 0.5f;
		var tempPos = boat.localPosition;
		tempPos.y = seaSin;
		boat.localPosition = tempPos;
		var tempEuler = boat.localEulerAngles;
		tempEuler.y = seaSin;
		boat.localEulerAngles = tempEuler;

		sea.material.SetTextureOffset("_MainTex", new Vector2(sin, 0));
	}
}
