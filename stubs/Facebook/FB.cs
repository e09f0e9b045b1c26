// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB, AccessToken and the result types.
// No service is reached: Init completes at once, each call is recorded in `calls`, and the dialog
// or request waits until the host answers it with Respond (a Result, or null for no response);
// a successful login answer signs in with the answer's access_token and user_id.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum ShareDialogMode { AUTOMATIC, NATIVE }

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IGraphResult : IResult { }

	/// <summary>Host side: an answer of the service; ResultDictionary is RawResult's JSON.</summary>
	public class Result : ILoginResult, IAppRequestResult, IShareResult, IGraphResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }

		public IDictionary<string, object> ResultDictionary
		{
			get { return string.IsNullOrEmpty(RawResult) ? null : (Dictionary<string, object>)Plain(JToken.Parse(RawResult)); }
		}

		static object Plain(JToken token)
		{
			if (token is JObject o) return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
			if (token is JArray a) return a.Select(Plain).ToList();
			return ((JValue)token).Value;
		}
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		internal static void Set(IDictionary<string, object> login)
		{
			CurrentAccessToken = login == null ? null : new AccessToken { TokenString = login["access_token"].ToString(), UserId = login["user_id"].ToString() };
		}
	}

	public static class FB
	{
		/// <summary>Host side: the calls made, oldest first.</summary>
		public static readonly List<string> calls = new List<string>();

		static Action<Result> pending;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static class Mobile
		{
			public static ShareDialogMode ShareDialogMode { get; set; }
		}

		/// <summary>Host side: answers the waiting dialog or request.</summary>
		public static void Respond(Result result)
		{
			Action<Result> answer = pending;
			pending = null;
			answer(result);
		}

		static void Wait<T>(string call, FacebookDelegate<T> callback, Action<Result> before = null) where T : IResult
		{
			calls.Add(call);
			pending = r =>
			{
				if (before != null) before(r);
				if (callback != null) callback((T)(IResult)r);
			};
		}

		static string Join<T>(IEnumerable<T> items) { return items == null ? "null" : string.Join("|", items); }

		public static void Init(InitDelegate onInitComplete)
		{
			calls.Add("Init");
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { calls.Add("ActivateApp"); }

		public static void LogOut()
		{
			calls.Add("LogOut");
			AccessToken.Set(null);
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Wait("LogInWithReadPermissions " + Join(permissions), callback, r =>
			{
				if (r != null && string.IsNullOrEmpty(r.Error) && !r.Cancelled && !string.IsNullOrEmpty(r.RawResult)) AccessToken.Set(r.ResultDictionary);
			});
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			Wait(string.Join(" ", "AppRequest", message, Join(to), Join(filters), Join(excludeIds), maxRecipients, data, title), callback);
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			Wait(string.Join(" ", "ShareLink", contentURL, contentTitle, contentDescription, photoURL), callback);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Wait("API " + query + " " + method, callback);
		}
	}
}
