/*
 * Update starts flashGo every frame, but it acts only while the flash is hidden and its cooldown
 * has passed. It then shows the flash for one frame at a random spot, angle and scale.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FX_logoFlash : MonoBehaviour
{
	public MeshRenderer flash;
	private float lastTime;

	public void OnEnable()
	{
		flash.enabled = false;
	}

	public void Update()
	{
		StartCoroutine(flashGo());
	}

	public virtual IEnumerator flashGo()
	{
		if(!flash.enabled && lastTime < Time.time)
		{
			flash.transform.localPosition = new Vector3(Random.Range(-0.38f, 0.38f), Random.Range(-0.18f, 0.18f), -0.18f);
			Vector3 tempEuler = flash.transform.localEulerAngles;
			tempEuler.z = Random.Range(0, 90);
			flash.transform.localEulerAngles = tempEuler;
			flash.transform.localScale = Vector3.one * Random.Range(0.48f, 1.2f);
			flash.enabled = true;
			yield return new WaitForEndOfFrame();
			flash.enabled = false;
			// Waits 0.1 to 0.6 s before the next flash.
			lastTime = Time.time + Random.Range(0.1f, 0.6f);
		}
	}
}
