// Stand-in for Unity's UnityEngine.Object: identity, names, Destroy (deferred to the end of the
// frame or after a delay), Instantiate as a copy of the hierarchy (each component a new instance
// taking the fields Unity serializes, a Material its own values), and the engine's null rule: a
// destroyed object equals null and is false.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		internal static readonly List<Object> live = new List<Object>();

		int instanceId;
		internal bool destroyed;
		string objectName = string.Empty;

		public Object()
		{
			instanceId = nextId++;
			live.Add(this);
		}

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>What the object does when it is really destroyed (components and game objects override).</summary>
		internal virtual void DestroyNow() { destroyed = true; live.Remove(this); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineHost.ScheduleDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj)) obj.DestroyNow();
		}

		/// <summary>
		/// Unity keeps the target alive across scene loads, while this stub's body is empty and
		/// does nothing with it.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach (Object o in live.ToArray())
			{
				if (o.destroyed || !(o is T t)) continue;
				if (o is Component c && !c.gameObject.activeInHierarchy) continue;
				if (o is GameObject g && !g.activeInHierarchy) continue;
				result.Add(t);
			}
			return result.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }

		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }

		static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// MemberwiseClone gives a plain object's copy the same array and list instances as
				// the original, while Unity's copy gets its own serialized arrays and lists.
				Object copy = original is Material material ? new Material(material) : original.CopyObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = source.CopyHierarchy(map);
			clone.name = source.name + "(Clone)";
			foreach (Object copy in map.Values) RemapReferences(copy, map);
			if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation.Value; }
			if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
			clone.ActivateTree();
			return original is GameObject ? clone : map[original];
		}

		/// <summary>A shallow copy with a new identity.</summary>
		internal Object CopyObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = nextId++;
			copy.destroyed = false;
			live.Add(copy);
			return copy;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return fieldCache[type] = list.ToArray();
		}

		/// <summary>Gives a copy the engine stand-in's own state, run-time (readonly) tables aside, and of a
		/// script the fields Unity serializes: public or [SerializeField], not [NonSerialized], of a type it serializes.</summary>
		internal void CopyFieldsTo(Object copy)
		{
			foreach (FieldInfo field in FieldsOf(GetType()))
			{
				Type t = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? field.FieldType.GetGenericArguments()[0] : field.FieldType;
				bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsDefined(typeof(NonSerializedAttribute), false)
					&& (t.IsEnum || typeof(Object).IsAssignableFrom(t) || t != typeof(object) && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false));
				if (!field.IsInitOnly && (field.DeclaringType.Assembly == typeof(Object).Assembly || serialized)) field.SetValue(copy, field.GetValue(this));
			}
		}

		/// <summary>Points references into the copied hierarchy at the copies and gives the copy its own events, arrays and lists, as the engine does.</summary>
		static void RemapReferences(Object copy, Dictionary<Object, Object> map)
		{
			if (copy is GameObject || copy is Transform) return;
			foreach (FieldInfo field in FieldsOf(copy.GetType()))
			{
				object value = field.GetValue(copy);
				Object target;
				if (value is Object o && map.TryGetValue(o, out target))
				{
					field.SetValue(copy, target);
				}
				else if (value is Events.UnityEventBase)
				{
					// Listeners added at run time are not part of the copy.
					field.SetValue(copy, Activator.CreateInstance(value.GetType()));
				}
				else if (value is Array array && array.Rank == 1)
				{
					Array fresh = (Array)array.Clone();
					for (int i = 0; i < fresh.Length; i++)
						if (fresh.GetValue(i) is Object e && map.TryGetValue(e, out target)) fresh.SetValue(target, i);
					field.SetValue(copy, fresh);
				}
				else if (value is IList list && !(value is Array) && value.GetType().IsGenericType)
				{
					IList fresh = (IList)Activator.CreateInstance(value.GetType());
					foreach (object e in list) fresh.Add(e is Object eo && map.TryGetValue(eo, out target) ? target : e);
					field.SetValue(copy, fresh);
				}
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	/// <summary>
	/// These attributes take a header or tooltip string and drop it, while Unity's attributes keep
	/// it in a field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	/// <summary>
	/// Unity adds the required component to a game object when this one is added; this stub ignores
	/// the type and adds nothing.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
}
