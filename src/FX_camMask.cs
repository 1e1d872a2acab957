/*
 * Scrolls the mask texture vertically along a sine, with slight random jitter each physics step.
 */
using UnityEngine;

[System.Serializable]
public class FX_camMask : MonoBehaviour
{
	public void FixedUpdate()
	{
		renderer.material.SetTextureOffset("_MainTex", new Vector2(0, Random.Range(-0.02f, 0.02f) - Mathf.Sin(Time.time)));
	}
}
