/*
 * Spins continuously at the speed that scale sets. scale grows the object from zero to ten times
 * S, then fades its alpha while it keeps swelling.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FX_shootPower : MonoBehaviour
{
	public MeshRenderer MR;
	private float roteSpeed;

	public virtual IEnumerator scale(float S)
	{
		roteSpeed = 360 * S;
		float time = 0;
		var size = Vector3.one * S * 10;
		// The growth phase lasts 1/(6S) seconds. For S = 0.5 that is about 0.33 s to reach size 5.
		var growSpeed = S * 6;
		while(time < 1)
		{
			time += growSpeed * Time.deltaTime;
			transform.localScale = Vector3.Lerp(Vector3.zero, size, time);
			yield return new WaitForFixedUpdate();
		}

		while(MR.material.color.a > 0)
		{
			// Alpha drops 2 per second, so fading out from full opacity takes about 0.5 s.
			time = 2*Time.deltaTime;
			Color tempColor = MR.material.color;
			tempColor.a = MR.material.color.a - time;
			MR.material.color = tempColor;
			transform.localScale += Vector3.one * time;
			yield return new WaitForFixedUpdate();
		}
	}

	public virtual void FixedUpdate()
	{
		Vector3 tempEuler = transform.localEulerAngles;
		tempEuler.z = transform.localEulerAngles.z + roteSpeed * Time.deltaTime;
		transform.localEulerAngles = tempEuler;
	}
}
