// Stand-in for Unity's Component, Behaviour and MonoBehaviour: components attached to a game
// object, the messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, ...)
// found by name as the engine does, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Message methods are found by name through reflection on the type and its bases below
	/// MonoBehaviour, cached per type with a parameterless overload preferred, and run only on
	/// MonoBehaviours. An IEnumerator result is started as a coroutine and an exception is logged.
	/// A copy made by CopyComponent loses its Awake, Start and OnEnable flags and its coroutines,
	/// so it goes through the lifecycle again.
	/// </summary>
	public class Component : Object
	{
		internal GameObject attachedTo;

		public GameObject gameObject { get { return attachedTo; } }
		public Transform transform { get { return attachedTo.transform; } }
		public string tag { get { return attachedTo.tag; } set { attachedTo.tag = value; } }
		public override string name { get { return attachedTo != null ? attachedTo.name : base.name; } set { if (attachedTo != null) attachedTo.name = value; else base.name = value; } }

		public T GetComponent<T>() { return attachedTo.GetComponent<T>(); }
		public T[] GetComponents<T>() { return attachedTo.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return attachedTo.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return attachedTo.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return attachedTo.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return attachedTo.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return attachedTo.GetComponentsInParent<T>(includeInactive); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted; destroy the game object instead.");
				return;
			}
			if (this is Behaviour b)
			{
				b.Deactivate();
				b.SendDestroy();
			}
			attachedTo.RemoveComponent(this);
			base.DestroyNow();
		}

		internal void MarkDestroyed() { base.DestroyNow(); }

		internal virtual Component CopyComponent(GameObject owner)
		{
			// A new instance, as the engine makes: its field initializers run, then it takes the copied fields.
			Component copy = (Component)Activator.CreateInstance(GetType(), true);
			copy.attachedTo = owner;
			CopyFieldsTo(copy);
			return copy;
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, started, enabledCalled;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (gameObject == null || !gameObject.activeInHierarchy) return;
				if (value) Activate(); else if (enabledCalled) { enabledCalled = false; SendMessageNow("OnDisable"); }
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }

		internal void Activate()
		{
			if (!awoken)
			{
				awoken = true;
				SendMessageNow("Awake");
				if (destroyed || !gameObject.activeInHierarchy) return;
			}
			if (isEnabled && !enabledCalled)
			{
				enabledCalled = true;
				SendMessageNow("OnEnable");
			}
		}

		internal void Deactivate()
		{
			if (this is MonoBehaviour mb) mb.StopAllCoroutines();
			if (enabledCalled)
			{
				enabledCalled = false;
				SendMessageNow("OnDisable");
			}
		}

		internal void SendDestroy()
		{
			if (awoken) SendMessageNow("OnDestroy");
			awoken = false;
		}

		internal override Component CopyComponent(GameObject owner)
		{
			Behaviour copy = (Behaviour)base.CopyComponent(owner);
			copy.awoken = copy.started = copy.enabledCalled = false;
			if (copy is MonoBehaviour mb) mb.ResetRoutines();
			return copy;
		}

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// <summary>Finds a message method by name on the type or its bases, private ones included.</summary>
		internal static MethodInfo FindMessage(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			if (!messageCache.TryGetValue(type, out methods)) messageCache[type] = methods = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (methods.TryGetValue(name, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					{
						found = m;
						if (m.GetParameters().Length == 0) break;
					}
				}
			}
			return methods[name] = found;
		}

		internal void SendMessageNow(string message)
		{
			if (!(this is MonoBehaviour mb)) return;
			MethodInfo method = FindMessage(GetType(), message);
			if (method != null) mb.InvokeMessage(method, null);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		List<Coroutine> ownRoutines;

		List<Coroutine> Routines { get { return ownRoutines ?? (ownRoutines = new List<Coroutine>()); } }

		internal void ResetRoutines() { ownRoutines = null; }

		internal void InvokeMessage(MethodInfo method, object[] args)
		{
			try
			{
				object result = method.Invoke(this, args);
				if (result is IEnumerator routine) StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			Routines.Add(co);
			EngineHost.StartRoutine(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Routines.ToArray()) co.Stop();
			Routines.Clear();
		}

		internal void RoutineEnded(Coroutine co) { Routines.Remove(co); }
	}
}
