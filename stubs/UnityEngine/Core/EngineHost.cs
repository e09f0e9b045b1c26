// Host-side entry of the engine stand-in, outside Unity's API: runs frames (Start, coroutines,
// Update, LateUpdate, OnGUI, deferred destroys), sets the application paths
// and takes the scene down. The Player stand-in and the tests drive the game through it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal enum Phase { Fixed, Update }

		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly Stopwatch clock = Stopwatch.StartNew();

		/// <summary>Simulated seconds a frame lasts.</summary>
		public static float frameTime = 1f / 30f;
		/// <summary>URLs the game asked the OS to open, in order.</summary>
		public static readonly List<string> openedURLs = new List<string>();
		/// <summary>Set when the game called Application.Quit.</summary>
		public static bool quitRequested;

		public static void SetPaths(string persistentDataPath, string streamingAssetsPath)
		{
			Application.persistentDataPath = persistentDataPath;
			Application.streamingAssetsPath = streamingAssetsPath;
			Application.dataPath = System.IO.Path.GetDirectoryName(streamingAssetsPath);
		}

		/// <summary>Places an engine object in a bundle as the engine would have serialized it there.</summary>
		public static void PlaceInBundle(string bundleName, string assetName, Object asset)
		{
			AssetBundle.placed[bundleName + "/" + assetName] = asset;
		}

		/// <summary>Places an object at a path of the Resources folder.</summary>
		public static void PlaceResource(string path, Object asset) { Resources.placed[path] = asset; }

		internal static void StartRoutine(Coroutine co)
		{
			co.Step();
			if (!co.finished) routines.Add(co);
		}

		internal static void ScheduleDestroy(Object obj, float when)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, when));
		}

		static IEnumerable<Behaviour> Behaviours()
		{
			foreach (Object o in Object.live.ToArray())
				if (o is Behaviour b && !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy) yield return b;
		}

		static void Send(string message)
		{
			foreach (Behaviour b in Behaviours())
				if (b.isActiveAndEnabled && b.started) b.SendMessageNow(message);
		}

		static void StepRoutines(Phase phase)
		{
			foreach (Coroutine co in routines.ToArray())
				if (!co.finished && co.Ready(phase)) co.Step();
			routines.RemoveAll(co => co.finished);
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = frameTime;
			Time.unscaledDeltaTime = frameTime;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup = (float)clock.Elapsed.TotalSeconds;

			foreach (Behaviour b in Behaviours())
			{
				if (b.started || !b.isActiveAndEnabled) continue;
				b.started = true;
				b.SendMessageNow("Start");
			}
			StepRoutines(Phase.Fixed);
			Send("Update");
			StepRoutines(Phase.Update);
			Send("LateUpdate");
			Canvas.SendWillRenderCanvases();
			Send("OnGUI");

			foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToArray())
			{
				if (pending.Value > Time.time) continue;
				pendingDestroys.Remove(pending);
				if (pending.Key) pending.Key.DestroyNow();
			}
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		/// <summary>Runs frames until the condition holds, giving background work a moment each frame;
		/// false when it did not hold within the given real seconds.</summary>
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 20f)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
				Frame();
				Thread.Sleep(1);
			}
			return true;
		}

		/// <summary>Sends OnApplicationQuit, then destroys every object and clears the engine's state.</summary>
		public static void Shutdown()
		{
			foreach (Object o in Object.live.ToArray())
				if (o is Behaviour b && !b.destroyed && b.awoken) b.SendMessageNow("OnApplicationQuit");
			foreach (Object o in Object.live.ToArray())
				if (o is GameObject g && !g.destroyed && g.transform.parent == null) g.DestroyNow();
			foreach (Object o in Object.live.ToArray()) o.DestroyNow();
			routines.Clear();
			pendingDestroys.Clear();
			openedURLs.Clear();
			AssetBundle.placed.Clear();
			Resources.placed.Clear();
			quitRequested = false;
		}
	}
}
