// Stand-in for the Unity engine: WWW and WWWForm, real HTTP requests through one shared HttpClient (its default
// proxy honours the http_proxy setting, which is how the game's fixed server names reach the game-server stand-in).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>A GET, or with a form a POST of application/x-www-form-urlencoded; a coroutine yielding it waits until done.</summary>
	public sealed class WWW
	{
		/// <summary>Not Unity API: the proxy of each WWW and MasterServer request (through via), http_proxy's by default (read once a
		/// process); a test in the same process sets its own.</summary>
		public static IWebProxy proxy = HttpClient.DefaultProxy;
		internal static readonly IWebProxy via = new Via();
		sealed class Via : IWebProxy
		{
			public ICredentials Credentials { get; set; }
			public Uri GetProxy(Uri u) => proxy.GetProxy(u);
			public bool IsBypassed(Uri u) => proxy.IsBypassed(u);
		}
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { Proxy = via }) { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task request;
		string body = "", failure;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			request = Task.Run(async () =>
			{
				try
				{
					using var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					body = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e) { failure = e.Message; }
			});
		}

		public string url { get; }
		public bool isDone => request.IsCompleted;
		/// <summary>Null on success; a message on a failure or a status other than 2xx.</summary>
		public string error => isDone ? failure : null;
		public string text => isDone ? body : "";
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}
}
