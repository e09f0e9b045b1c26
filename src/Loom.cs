using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs work on the thread pool and hands callbacks back to the main thread, which runs them each frame.
/// </summary>
public class Loom : MonoBehaviour
{
	private static Loom current = null;
	private static List<Action> actions = new List<Action>();

	public static void Initialize()
	{
		if (current == null)
		{
			current = new GameObject(typeof(Loom).ToString()).AddComponent<Loom>();
			DontDestroyOnLoad(current.gameObject);
		}
	}

	public static void QueueOnMainThread(Action action)
	{
		lock (actions)
		{
			actions.Add(action);
		}
	}

	public static void RunAsync(Action action)
	{
		Initialize();
		ThreadPool.QueueUserWorkItem(delegate (object state)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		});
	}

	void Update()
	{
		Action[] running;
		lock (actions)
		{
			running = actions.ToArray();
			actions.Clear();
		}

		foreach (Action action in running)
		{
			action();
		}
	}
}
