using LuaInterface;

/// <summary>
/// Registers the project's Lua wraps with a LuaState.
/// </summary>
public static class LuaBinder
{
	public static void Bind(LuaState L)
	{
	}
}
