// Stand-in for Unity's coroutine types: Coroutine, WaitForFixedUpdate, CustomYieldInstruction
// and AsyncOperation. A coroutine steps once a frame through EngineHost, following nested
// IEnumerators and the instruction it yielded last.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForFixedUpdate { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation
	{
		public virtual bool isDone { get; internal set; } = true;
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		internal bool finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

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
			if (phase != EngineHost.Phase.Update) return false;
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
				return;
			}
		}
	}
}
