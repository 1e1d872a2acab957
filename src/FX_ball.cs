/*
 * Turns the glow to face the player camera each frame.
 */
using UnityEngine;

[System.Serializable]
public class FX_ball : MonoBehaviour
{
	public Renderer ray;
	public Transform glow;
	private float time;

	public void Update()
	{
		glow.LookAt(data.player.camera.transform);
	}
}
