// Stand-in for Unity's WWW and WWWForm: real HTTP (GET, and POST of a form or bytes) through
// HttpClient on a background task, and local files (file:// URLs and plain paths).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? string.Empty));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		volatile bool done;
		byte[] data;
		string failure;
		AssetBundle bundle;

		public string url { get; private set; }

		public WWW(string url) : this(url, (byte[])null) { }

		/// <summary>Escapes s for a URL: %XX codes, a space as '+'.</summary>
		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
		public WWW(string url, WWWForm form) : this(url, form.data) { }

		public WWW(string url, byte[] postData)
		{
			this.url = url;
			Task.Run(() => Fetch(postData));
		}

		async Task Fetch(byte[] postData)
		{
			try
			{
				if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					HttpResponseMessage response;
					if (postData == null)
					{
						response = await client.GetAsync(url);
					}
					else
					{
						ByteArrayContent content = new ByteArrayContent(postData);
						content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
						response = await client.PostAsync(url, content);
					}
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				else
				{
					string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
					data = File.ReadAllBytes(path);
				}
			}
			catch (Exception e)
			{
				failure = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			done = true;
		}

		public override bool keepWaiting { get { return !done; } }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 or 1 here; Unity's WWW reports fractions while the download runs.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done && failure == null ? data : new byte[0]; } }

		public string text
		{
			get
			{
				if (!done || data == null) return string.Empty;
				string s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && done && failure == null)
				{
					string path = url.Split('?')[0];
					bundle = new AssetBundle(Path.GetFileNameWithoutExtension(path), data);
				}
				return bundle;
			}
		}

		/// <summary>
		/// Only drops the received data: the background fetch keeps running and can still set data,
		/// error and done afterwards, whereas Unity's Dispose aborts an unfinished download.
		/// </summary>
		public void Dispose() { data = null; }
	}
}
