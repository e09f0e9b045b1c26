using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour (or outlives one) on a hidden runner object.
/// </summary>
public class Coroutines : MonoBehaviour
{
	private static Coroutines runner = null;

	public class CoroutineInfo
	{
		public Coroutine coroutine;

		public void Stop()
		{
			if (runner != null && coroutine != null)
			{
				runner.StopCoroutine(coroutine);
			}
		}
	}

	public static CoroutineInfo Start(IEnumerator routine)
	{
		if (runner == null)
		{
			runner = new GameObject(typeof(Coroutines).ToString()).AddComponent<Coroutines>();
			DontDestroyOnLoad(runner.gameObject);
		}

		CoroutineInfo info = new CoroutineInfo();
		info.coroutine = runner.StartCoroutine(routine);
		return info;
	}
}
