// Stand-in for Unity's UnityEngine.Events: UnityAction<T0> and UnityEvent<T0> with listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> listeners = new List<Delegate>();
		protected void Call(params object[] args)
		{
			foreach (Delegate d in listeners.ToArray()) d.DynamicInvoke(args);
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { Call(arg0); }
	}
}
