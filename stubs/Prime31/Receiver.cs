// Stand-in for how Prime31's Android plug-ins answer: the Java side sends a message by name to the
// plug-in's manager object, which the plug-in creates on first use.
using UnityEngine;

namespace Prime31
{
	static class Receiver
	{
		public static void Send<T>(string message, string value) where T : MonoBehaviour
		{
			GameObject receiver = GameObject.Find(typeof(T).Name);
			if (receiver == null)
			{
				receiver = new GameObject(typeof(T).Name);
				receiver.AddComponent<T>();
				Object.DontDestroyOnLoad(receiver);
			}
			receiver.SendMessage(message, value);
		}
	}
}
