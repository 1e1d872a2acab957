/*
 * Scrolls the main texture offset of the UV object's materials while the component is enabled.
 * OnEnable starts multiLayer when the renderer has more than one material and singleLayer
 * otherwise, and also starts resetMovement to keep the shared offset bounded. OnDisable clears
 * UVOn, which ends each loop. A non-negative layer scrolls one material, and a negative layer
 * scrolls all of them.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class UV_anima : MonoBehaviour {

	public GameObject UV;
	public int layer = -1;
	public Vector2 move = new Vector2(1,1);

	private Vector2 movement;
	private bool UVOn; 



	void OnDisable() {
		UVOn = false;
	}
	
	void OnEnable () {
		UVOn = true;
		movement = Vector2.zero;
		if (UV){
			if (UV.renderer.materials.Length > 1)
			StartCoroutine (multiLayer());
			else
			StartCoroutine (singleLayer());
			StartCoroutine (resetMovement());	
		}
	}

	void Start () {
		if (!UV) 
			Destroy (this);
	}
	

		
	public IEnumerator multiLayer () {
		int length = UV.renderer.materials.Length;
		// A layer index at or past the material count removes the component.
		if (layer >= length) {
			Destroy (this);
		} else if (layer < 0) {
			while (UVOn) {	
				movement += move * Time.deltaTime;
				foreach (Material m in UV.renderer.materials) 
					m.SetTextureOffset("_MainTex", movement);
				yield return new WaitForEndOfFrame();	
			}
		} else {
			while (UVOn) {
				movement += move * Time.deltaTime;
				UV.renderer.materials[layer].SetTextureOffset("_MainTex", movement);
				yield return new WaitForEndOfFrame();
			}
		}
		yield return null;
	}		
	

		/********** custom **********/
	public IEnumerator singleLayer () {
		layer = 0;
		while (UVOn) {	
			movement += move * Time.deltaTime;
			UV.renderer.material.SetTextureOffset("_MainTex", movement);
			yield return new WaitForEndOfFrame();	
		}
	}

	public IEnumerator resetMovement () {
		float howFar = 100;
		while (UVOn) {
			// Every 3 seconds, each axis beyond ±100 is pulled back by 100, so 100.4 becomes 0.4
			// and the offset stops growing without limit.
			if (movement.x >howFar)	movement.x = movement.x - howFar;
			else if (movement.x < -howFar)	movement.x = movement.x + howFar;
			if (movement.y >howFar)	movement.y = movement.y - howFar;
			else if (movement.y < -howFar)	movement.y = movement.y + howFar;
			yield return new WaitForSeconds (3);
		}
	}
}
