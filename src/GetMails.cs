using UnityEngine;

[System.Serializable]
public class GetMails : MonoBehaviour
{
	public virtual void onCheck()
	{
		// Checking removes the whole object.
		Destroy(gameObject);
	}
}
