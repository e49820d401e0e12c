// Stand-in for the Unity engine: an HTTP GET (or POST with a form) run in the background; WWW_BASE_URL, when set, replaces scheme and host.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Requests run on HttpClient with a 30-second timeout; a failed status keeps the body in text
	/// and puts the code and reason in error.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task mTask;
		byte[] mBytes = new byte[0];
		string mError;


		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			mTask = Run(Rebase(url), form);
		}

		static string Rebase(string url)
		{
			string b = Environment.GetEnvironmentVariable("WWW_BASE_URL");
			Uri u;
			if (string.IsNullOrEmpty(b) || !Uri.TryCreate(url, UriKind.Absolute, out u)) return url;
			return b.TrimEnd('/') + u.PathAndQuery;
		}

		async Task Run(string u, WWWForm form)
		{
			try
			{
				HttpResponseMessage r = form == null ? await sClient.GetAsync(u).ConfigureAwait(false)
					: await sClient.PostAsync(u, new FormUrlEncodedContent(form.mFields)).ConfigureAwait(false);
				mBytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!r.IsSuccessStatusCode) mError = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e) { mError = e.GetBaseException().Message; }
		}

		public bool isDone { get { return mTask.IsCompleted; } }
		public string error { get { return isDone ? mError : null; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(mBytes) : ""; } }
	}
}
