// Stand-in for the phone's mail: the mail accounts on the phone (from the setting BADMINTON_MAIL_ACCOUNTS,
// comma-separated) and the mail composer, which keeps each mail it is given instead of sending it.
using System.Collections.Generic;

public static class MailApp
{
	public static List<string[]> sent = new List<string[]>();

	public static string[] accounts
	{
		get
		{
			string set = System.Environment.GetEnvironmentVariable("BADMINTON_MAIL_ACCOUNTS");
			return string.IsNullOrEmpty(set) ? new string[0] : set.Split(',');
		}
	}

	public static void compose(string to, string subject, string body)
	{
		sent.Add(new string[] { to, subject, body });
		UnityEngine.Debug.Log("Mail to " + to + ": " + subject + " / " + body);
	}
}
