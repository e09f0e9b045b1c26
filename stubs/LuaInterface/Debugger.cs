// Stand-in for ToLua's Debugger: its log calls write through UnityEngine.Debug.
namespace LuaInterface
{
	public static class Debugger
	{
		public static void LogError(string message) { UnityEngine.Debug.LogError(message); }
	}
}
