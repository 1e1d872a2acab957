// Stand-in for the phone app store's billing service (in-app purchases). No store is reached and nothing is
// charged: every purchase is answered unpaid. Only a test's own call to payNext() makes the next purchase answer paid.
public static class Billing
{
	static bool payOnce;

	public static void payNext() { payOnce = true; }

	public static void purchase(string productId, System.Action<string, bool> answer)
	{
		bool paid = payOnce;
		payOnce = false;
		UnityEngine.Debug.Log("Billing: " + productId + (paid ? " paid" : " not paid"));
		answer(productId, paid);
	}
}
