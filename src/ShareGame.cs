/// <summary>
/// Makes the object pulse in size and removes it once the game is shared or no emails are stored;
/// buttonIndex("0") waits one second, then calls the menu's shareFriend.
/// </summary>
[System.Serializable]
public class ShareGame: UnityEngine.MonoBehaviour {
	public virtual void Start() {
		if (data.Game.Shared || System.String.IsNullOrEmpty(data.Game.Emails)) UnityEngine.Object.Destroy(this.gameObject);
	}
	
	public virtual void FixedUpdate() {
		// The scale swings between 0.8 and 1.2, about 2.4 cycles per second (15 rad/s ÷ 2π).
		this.transform.localScale = UnityEngine.Vector3.one * (1 + 0.2f * UnityEngine.Mathf.Sin(15 * UnityEngine.Time.time));
	}
	
	public virtual System.Collections.IEnumerator buttonIndex(string post) {
		yield return new UnityEngine.WaitForSeconds(1);
		switch (post) {
			case "0":
				data.Game.menu.shareFriend();
				break;
		}
	}
	
	public virtual void mailResult(string post) {
		
	}
	
}
