using System;
using LuaInterface;
using Pathfinding;

/// <summary>
/// Makes C# delegates of the types the wraps take from Lua functions.
/// </summary>
public static class DelegateFactory
{
	public static Delegate CreateDelegate(Type t, LuaFunction func)
	{
		if (t == typeof(GraphNodeDelegateCancelable))
		{
			// Goes on while the Lua function returns a true value (anything but nil and false).
			return new GraphNodeDelegateCancelable(node =>
			{
				object[] r = func.Call(node);
				return r != null && r[0] != null && !false.Equals(r[0]);
			});
		}
		if (t == typeof(OnScanStatus))
		{
			return new OnScanStatus(progress => func.Call(progress));
		}
		throw new LuaException("Delegate " + t.FullName + " not register");
	}
}
