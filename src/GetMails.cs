using UnityEngine;

[System.Serializable]
public class GetMails : MonoBehaviour
{
	public virtual void Start()
	{
		// The phone's mail accounts are the addresses the game is shared with.
		data.Game.Emails = string.Join(",", MailApp.accounts);
		onCheck();
	}

	public virtual void onCheck()
	{
		// Checking removes the whole object.
		Destroy(gameObject);
	}
}
