// Stand-in for Unity's UnityEngine.Networking UnityWebRequest (GET) and DownloadHandlerBuffer:
// real HTTP through HttpClient on a background task; Send's AsyncOperation is done when the
// response has been read or the request failed. isError means a system error (the server could
// not be reached), not an HTTP status.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public abstract class DownloadHandler
	{
		internal byte[] bytes;

		public byte[] data { get { return bytes; } }
		public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); } }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string url;

		public DownloadHandler downloadHandler { get; set; }
		public string error { get; private set; }
		public bool isError { get { return error != null; } }

		UnityWebRequest(string url) { this.url = url; }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

		public AsyncOperation Send()
		{
			AsyncOperation operation = new AsyncOperation { isDone = false };
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage response = await client.GetAsync(url);
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					if (downloadHandler != null) downloadHandler.bytes = body;
				}
				catch (Exception e)
				{
					error = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
				operation.isDone = true;
			});
			return operation;
		}

		public void Dispose() { }
	}
}
