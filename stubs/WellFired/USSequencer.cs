// Stand-in for WellFired uSequencer (USSequencer, USEventBase and the event attributes): Play runs
// the events found under the sequencer over time (FireEvent at an event's FireTime, ProcessEvent
// while it runs, EndEvent after its Duration) and raises PlaybackFinished at the sequence's end;
// Pause/Play pause and resume running events, Stop stops and undoes fired events, setting
// RunningTime hands the new time to fired events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WellFired
{
	[AttributeUsage(AttributeTargets.Class)]
	public class USequencerEventAttribute : Attribute
	{
		public USequencerEventAttribute(string eventPath) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class USequencerFriendlyNameAttribute : Attribute
	{
		public USequencerFriendlyNameAttribute(string friendlyName) { }
	}

	public abstract class USEventBase : MonoBehaviour
	{
		public float FireTime;
		public float Duration;
		public GameObject Target;
		public string TargetName;

		public abstract void FireEvent();
		public abstract void ProcessEvent(float runningTime);
		public abstract void PauseEvent();
		public abstract void ResumeEvent();
		public abstract void StopEvent();
		public abstract void EndEvent();
		public abstract void UndoEvent();
		public abstract void ManuallySetTime(float deltaTime);
	}

	public class USSequencer : MonoBehaviour
	{
		public delegate void PlaybackDelegate(USSequencer sequencer);

		public PlaybackDelegate PlaybackFinished;
		public float Duration = 10f;

		float runningTime;
		bool playing, paused;
		readonly List<USEventBase> fired = new List<USEventBase>();
		readonly List<USEventBase> ended = new List<USEventBase>();

		public bool IsPlaying { get { return playing; } }

		public float RunningTime
		{
			get { return runningTime; }
			set
			{
				runningTime = value;
				foreach (USEventBase e in fired)
					e.ManuallySetTime(runningTime - e.FireTime);
			}
		}

		public void Play()
		{
			if (paused)
				foreach (USEventBase e in Running())
					e.ResumeEvent();
			paused = false;
			playing = true;
		}

		public void Pause()
		{
			if (!playing)
				return;
			playing = false;
			paused = true;
			foreach (USEventBase e in Running())
				e.PauseEvent();
		}

		public void Stop()
		{
			foreach (USEventBase e in fired)
				e.StopEvent();
			for (int i = fired.Count - 1; i >= 0; i--)
				fired[i].UndoEvent();
			Reset();
		}

		void Reset()
		{
			playing = paused = false;
			runningTime = 0f;
			fired.Clear();
			ended.Clear();
		}

		List<USEventBase> Running()
		{
			return fired.FindAll(e => !ended.Contains(e));
		}

		void Update()
		{
			if (!playing)
				return;

			runningTime += Time.deltaTime;
			foreach (USEventBase e in GetComponentsInChildren<USEventBase>())
			{
				if (!fired.Contains(e) && runningTime >= e.FireTime)
				{
					fired.Add(e);
					e.FireEvent();
				}
				if (!fired.Contains(e) || ended.Contains(e))
					continue;
				if (runningTime < e.FireTime + e.Duration)
					e.ProcessEvent(runningTime - e.FireTime);
				else
				{
					ended.Add(e);
					e.EndEvent();
				}
			}

			if (runningTime < Duration)
				return;
			Reset();
			if (PlaybackFinished != null)
				PlaybackFinished(this);
		}
	}
}
