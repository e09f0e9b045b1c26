using LuaInterface;

/// <summary>
/// Registers the project's Lua wraps with a LuaState.
/// </summary>
public static class LuaBinder
{
	public static void Bind(LuaState L)
	{
		L.BeginModule(null);
		L.BeginModule("Pathfinding");
		Pathfinding_RecastGraphWrap.Register(L);
		L.EndModule();
		L.EndModule();
	}
}
