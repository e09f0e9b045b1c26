// Stand-in for Unity's ScriptableObject: a data asset that is an engine Object and nothing more.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
	}
}
