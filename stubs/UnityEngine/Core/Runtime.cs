// Stand-in for Unity's Time, Debug (writing to the console), Application (paths set by the host,
// OpenURL and Quit recorded) and Screen.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }
	public enum NetworkReachability { ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
			Application.Raise(text, type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		internal static void Raise(string text, LogType type)
		{
			LogCallback handler = logMessageReceived;
			// The stack trace is always passed as an empty string, while Unity fills it in for
			// errors and exceptions.
			if (handler != null) handler(text, string.Empty, type);
		}

		public static string persistentDataPath { get; internal set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent");
		public static string streamingAssetsPath { get; internal set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "StreamingAssets");
		public static string dataPath { get; internal set; } = System.IO.Path.GetTempPath();
		public static string absoluteURL { get { return string.Empty; } }
		public static bool isPlaying { get; set; } = true;
		/// <summary>
		/// This is a fixed local-network value, while Unity reports the device's actual
		/// reachability.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
			EngineHost.openedURLs.Add(url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.quitRequested = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Unity's width and height are read-only and give the real screen size; here they are
		/// settable, starting at 1280 by 720.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}
