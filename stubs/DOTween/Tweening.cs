// Stand-in for DOTween (DG.Tweening): tweens run by a hidden runner object on the frame loop, with
// linear easing; OnComplete runs when a tween reaches its end value.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear = 1 }

	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public class Tween
	{
		internal float duration, elapsed;
		internal Action<float> apply;
		internal TweenCallback onComplete;
		internal bool active = true;

		public bool IsPlaying() { return active; }

		public void Kill(bool complete = false)
		{
			if (!active) return;
			if (complete) Step(duration - elapsed);
			active = false;
		}

		internal void Step(float dt)
		{
			elapsed = Mathf.Min(elapsed + dt, duration);
			apply(duration <= 0f ? 1f : elapsed / duration);
			if (elapsed >= duration)
			{
				active = false;
				if (onComplete != null) onComplete();
			}
		}
	}

	public class Tweener : Tween { }

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		/// <summary>
		/// The ease is ignored here, so every tween moves linearly, unlike DOTween, which applies
		/// the given ease curve.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static TweenRunner runner;

		internal static T Add<T>(T tween) where T : Tween
		{
			// This runner object is not marked DontDestroyOnLoad, unlike DOTween's own. A scene
			// load destroys it, so tweens stall until the next Add creates a new runner.
			if (runner == null) runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
			tweens.Add(tween);
			return tween;
		}

		internal static void Update(float dt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.active) t.Step(dt);
				if (!t.active) tweens.Remove(t);
			}
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			Vector3 start = getter();
			return Add(new Tweener { duration = duration, apply = p => setter(start + (endValue - start) * p) });
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			Color start = getter();
			return Add(new Tweener { duration = duration, apply = p => setter(Color.Lerp(start, endValue, p)) });
		}

		// Moves through endValues in turn, the i-th leg taking durations[i].
		public static Tweener ToArray(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3[] endValues, float[] durations)
		{
			Vector3 start = getter();
			float total = 0f;
			foreach (float d in durations) total += d;
			return Add(new Tweener { duration = total, apply = p =>
			{
				float t = p * total;
				Vector3 from = start;
				for (int i = 0; i < endValues.Length; i++)
				{
					if (t <= durations[i] || i == endValues.Length - 1)
					{
						setter(Vector3.Lerp(from, endValues[i], durations[i] <= 0f ? 1f : t / durations[i]));
						return;
					}
					t -= durations[i];
					from = endValues[i];
				}
			} });
		}
	}

	internal class TweenRunner : MonoBehaviour
	{
		void Update() { DOTween.Update(Time.deltaTime); }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, v => { if (target != null) target.localScale = v; }, endValue, duration);
		}
	}
}
