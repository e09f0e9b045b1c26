// Stand-in for ToLua's LuaLooper and LuaCoroutine: the looper calls the script's global
// Update(deltaTime, unscaledDeltaTime) each frame when the script defines one.
using UnityEngine;

namespace LuaInterface
{
	public class LuaLooper : MonoBehaviour
	{
		public LuaState luaState;

		void Update()
		{
			if (luaState == null || luaState.main == null)
				return;
			LuaFunction update = luaState.GetFunction("Update", false);
			try
			{
				update?.Call(Time.deltaTime, Time.unscaledDeltaTime);
			}
			catch (LuaException e)
			{
				Debug.LogError(e.Message);
			}
			update?.Dispose();
		}

		public void Destroy()
		{
			luaState = null;
		}
	}

	public static class LuaCoroutine
	{
		public static void Register(LuaState state, MonoBehaviour behaviour)
		{
		}
	}
}
