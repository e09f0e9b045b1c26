// Stand-in for Unity's coroutine types: YieldInstruction, Coroutine, WaitForSeconds,
// WaitForFixedUpdate, WaitForEndOfFrame, CustomYieldInstruction (WaitUntil, WaitWhile) and
// AsyncOperation. A coroutine steps once a frame through EngineHost, following nested
// IEnumerators and the instruction it yielded last.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get; internal set; } = true;
		public virtual float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		float resumeTime;
		internal bool finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

		internal void Stop()
		{
			if (finished) return;
			finished = true;
			stack.Clear();
			owner.RoutineEnded(this);
		}

		/// <summary>Whether the instruction yielded last lets the routine go on in this phase.</summary>
		internal bool Ready(EngineHost.Phase phase)
		{
			object w = waitingOn;
			if (w is WaitForFixedUpdate) return phase == EngineHost.Phase.Fixed;
			if (w is WaitForEndOfFrame) return phase == EngineHost.Phase.EndOfFrame;
			if (phase != EngineHost.Phase.Update) return false;
			if (w is WaitForSeconds) return Time.time >= resumeTime;
			if (w is Coroutine co) return co.finished;
			if (w is AsyncOperation op) return op.isDone;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			return true;
		}

		/// <summary>Runs the routine to its next yield.</summary>
		internal void Step()
		{
			while (!finished)
			{
				if (owner == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction))
				{
					stack.Push(nested);
					continue;
				}
				waitingOn = current;
				if (current is WaitForSeconds ws) resumeTime = Time.time + ws.seconds;
				return;
			}
		}
	}
}
