// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: there is no Java VM, so objects hold
// their class name and arguments, every call is recorded in `calls` (host-side, for the tests), and
// calls answer a stand-in object for an AndroidJavaObject result, the default value otherwise.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Host side: each call as "class.method" with its arguments, oldest first.</summary>
		public static readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

		public readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			if (!(this is AndroidJavaClass)) Record("<init>", args);
		}

		void Record(string method, object[] args)
		{
			calls.Add(new KeyValuePair<string, object[]>(className + "." + method, args));
		}

		T Answer<T>(string member)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaClass(className + "." + member);
			return default(T);
		}

		public void Call(string methodName, params object[] args) { Record(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
