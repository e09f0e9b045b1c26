// Stand-in for Unity's UnityEngine.GameObject: components, active state with the messages it
// sends (Awake, OnEnable, OnDisable, OnDestroy), tags, layers, SendMessage and the finders.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Tags are unchecked here: any string can be set, and FindGameObjectWithTag gives null for a
	/// tag no object has, unlike Unity, which throws for a tag not defined in the project.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			AddComponentInternal(typeof(Transform));
			foreach (Type type in components) AddComponent(type);
		}

		internal GameObject(string name, bool bare) { this.name = name; }

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool wasActive = activeInHierarchy;
			active = value;
			if (!wasActive && activeInHierarchy) ActivateTree();
			else if (wasActive && !activeInHierarchy) DeactivateTree();
		}

		/// <summary>Sends Awake and OnEnable to what became active in the hierarchy under this object.</summary>
		internal void ActivateTree()
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray())
				if (c is Behaviour b && !b.destroyed) b.Activate();
			foreach (Transform child in transform.Children()) child.gameObject.ActivateTree();
		}

		internal void DeactivateTree()
		{
			foreach (Transform child in transform.Children())
				if (child.gameObject.activeSelf) child.gameObject.DeactivateTree();
			foreach (Component c in components.ToArray())
				if (c is Behaviour b) b.Deactivate();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component c = AddComponentInternal(componentType);
			if (c is Behaviour b && activeInHierarchy) b.Activate();
			return c;
		}

		Component AddComponentInternal(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.attachedTo = this;
			c.name = name;
			if (c is Transform t && components.Count > 0)
			{
				// A RectTransform takes the place of the plain Transform.
				t.TakeOver((Transform)components[0]);
				components[0].MarkDestroyed();
				components[0] = t;
			}
			else
			{
				components.Add(c);
			}
			return c;
		}

		internal void RemoveComponent(Component c) { components.Remove(c); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Convert<T>(GetComponents(typeof(T))); }
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component[] found = GetComponentsInChildren(typeof(T), includeInactive);
			return found.Length > 0 ? (T)(object)found[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Convert<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in transform.Children()) child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		/// <summary>
		/// The walk up the parents also passes through inactive objects, whereas Unity's
		/// GetComponentInParent returns only components on active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents(typeof(T)));
			return Convert<T>(list.ToArray());
		}

		static T[] Convert<T>(Component[] found) { return Array.ConvertAll(found, c => (T)(object)c); }

		/// <summary>
		/// Only whole names are compared; Unity's Find also takes a slash-separated path through
		/// the hierarchy, which here matches only an object literally named so.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject g in FindObjectsOfType<GameObject>())
				if (g.name == name) return g;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Array.Find(FindObjectsOfType<GameObject>(), g => g.tag == tag);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				MethodInfo method = Behaviour.FindMessage(c.GetType(), methodName);
				if (method == null) continue;
				received = true;
				ParameterInfo[] ps = method.GetParameters();
				mb.InvokeMessage(method, ps.Length == 0 ? null : new object[] { value });
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (activeInHierarchy) DeactivateTree();
			foreach (Transform child in transform.Children()) child.gameObject.DestroyNow();
			foreach (Component c in components.ToArray())
			{
				if (c is Behaviour b) b.SendDestroy();
				c.MarkDestroyed();
			}
			Transform parent = transform.parent;
			if (parent != null) parent.RemoveChild(transform);
			base.DestroyNow();
		}

		/// <summary>Copies this object, its components and its children, recording each copy in map.</summary>
		internal GameObject CopyHierarchy(Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(name, true);
			copy.active = active;
			copy.layer = layer;
			copy.tag = tag;
			map[this] = copy;
			foreach (Component c in components)
			{
				if (c.destroyed) continue;
				Component cc = c.CopyComponent(copy);
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in transform.Children())
			{
				GameObject childCopy = child.gameObject.CopyHierarchy(map);
				childCopy.transform.AttachTo(copy.transform);
			}
			return copy;
		}
	}
}
