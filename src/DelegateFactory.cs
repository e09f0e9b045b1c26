using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using LuaInterface;

/// <summary>
/// Makes C# delegates of any type from Lua functions: the delegate calls the function with its
/// arguments and takes the function's first result as its own.
/// </summary>
public static class DelegateFactory
{
	public static Delegate CreateDelegate(Type t, LuaFunction func)
	{
		MethodInfo invoke = t.GetMethod("Invoke");
		ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
		Expression call = Expression.Call(Expression.Constant(new LuaCall(func, invoke.ReturnType)), typeof(LuaCall).GetMethod("Invoke"),
			Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
		if (invoke.ReturnType != typeof(void))
			call = Expression.Convert(call, invoke.ReturnType);
		return Expression.Lambda(t, call, ps).Compile();
	}

	internal class LuaCall
	{
		readonly LuaFunction func;
		readonly Type returnType;

		public LuaCall(LuaFunction func, Type returnType)
		{
			this.func = func;
			this.returnType = returnType;
		}

		public object Invoke(object[] args)
		{
			object[] r = func.Call(args);
			object o = r != null ? r[0] : null;
			// A bool result is Lua's truth: anything but nil and false.
			if (returnType == typeof(bool))
				return o != null && !false.Equals(o);
			if (o is double d && (returnType.IsEnum || returnType.IsPrimitive))
				return LuaBinder.FromNumber(d, returnType);
			return o == null && returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : o;
		}
	}
}
