using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Registers the project's Lua wraps with a LuaState: the RecastGraph wrap and, in place of the
/// generated wraps the project lacks, one registration by reflection of the game's public types,
/// the engine objects (assets, GameObject, components) of the engine and plug-ins, Path, List&lt;Vector3&gt;,
/// DateTime, BinaryReader and arrays (list and array elements from index 0).
/// Overloads are picked by the count and types of the Lua arguments.
/// </summary>
public static class LuaBinder
{
	const BindingFlags Members = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

	// The value types that travel as tables, with what reads each from one.
	static readonly Dictionary<Type, Func<IntPtr, int, object>> tableValues = new Dictionary<Type, Func<IntPtr, int, object>>
	{
		{ typeof(Vector2), (L, pos) => ToLua.ToVector2(L, pos) },
		{ typeof(Vector3), (L, pos) => ToLua.ToVector3(L, pos) },
		{ typeof(Color), (L, pos) => ToLua.ToColor(L, pos) },
		{ typeof(Quaternion), (L, pos) => ToLua.ToQuaternion(L, pos) },
	};

	public static void Bind(LuaState L)
	{
		L.BeginModule(null);
		L.BeginModule("Pathfinding");
		Pathfinding_RecastGraphWrap.Register(L);
		L.EndModule();
		L.EndModule();

		Assembly game = typeof(LuaBinder).Assembly;
		List<Type> types = game.GetExportedTypes().Where(t => !t.IsInterface && !t.IsGenericTypeDefinition).ToList();
		// The engine objects of the engine and plug-ins the game uses: assets, GameObject, components.
		foreach (AssemblyName used in game.GetReferencedAssemblies())
			types.AddRange(Assembly.Load(used).GetExportedTypes().Where(t => typeof(UnityEngine.Object).IsAssignableFrom(t)));
		types.AddRange(new[] { typeof(Pathfinding.Path), typeof(List<Vector3>), typeof(DateTime), typeof(BinaryReader), typeof(Array) });
		foreach (Type t in types)
			Register(L, t, types);
	}

	static void Register(LuaState L, Type t, List<Type> types)
	{
		Type baseType = t.BaseType;
		while (baseType != null && !types.Contains(baseType))
			baseType = baseType.BaseType;
		// The members of the registered base are found through its own class table.
		Func<MemberInfo, bool> own = m => baseType == null || !m.DeclaringType.IsAssignableFrom(baseType);
		L.BeginClass(t, baseType);
		MethodInfo[] methods = t.GetMethods(Members).Where(m => !m.IsSpecialName && !m.ContainsGenericParameters).ToArray();
		foreach (string name in methods.Where(own).Select(m => m.Name).Distinct())
		{
			MethodBase[] overloads = methods.Where(m => m.Name == name).ToArray();
			L.RegFunction(name, l => Call(l, t.FullName + "." + name, overloads));
		}
		if (!t.IsAbstract && t.GetConstructors().Length > 0)
			L.RegFunction("New", l => Call(l, t.FullName + ".New", t.GetConstructors()));
		foreach (FieldInfo f in t.GetFields(Members).Where(f => own(f)))
			L.RegVar(f.Name, l => Get(l, f.IsStatic, t, o => f.GetValue(o)), f.IsInitOnly || f.IsLiteral ? null : l => Set(l, f.IsStatic, t, f.FieldType, f.SetValue));
		foreach (PropertyInfo p in t.GetProperties(Members).Where(p => own(p) && p.GetIndexParameters().Length == 0).GroupBy(p => p.Name).Select(g => g.First()))
		{
			MethodInfo get = p.GetGetMethod(), set = p.GetSetMethod();
			L.RegVar(p.Name, get == null ? null : l => Get(l, get.IsStatic, t, o => Invoke(get, o, null)), set == null ? null : l => Set(l, set.IsStatic, t, p.PropertyType, (o, v) => Invoke(set, o, new[] { v })));
		}
		if (typeof(IList).IsAssignableFrom(t))
			L.RegFunction(".geti", l => Get(l, false, t, o => ((IList)o)[(int)LuaDLL.luaL_checknumber(l, 2)]));
		L.EndClass();
	}

	static object Invoke(MethodBase m, object target, object[] args)
	{
		return m is ConstructorInfo c ? c.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null) : m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
	}

	static int Get(IntPtr L, bool isStatic, Type t, Func<object, object> get)
	{
		ToLua.Push(L, get(isStatic ? null : ToLua.CheckObject(L, 1, t)));
		return 1;
	}

	static int Set(IntPtr L, bool isStatic, Type t, Type valueType, Action<object, object> set)
	{
		object target = isStatic ? null : ToLua.CheckObject(L, 1, t);
		if (Score(L, 2, valueType) < 0)
			throw new LuaException("invalid value for a " + valueType.FullName);
		set(target, ToType(L, 2, valueType));
		return 0;
	}

	static bool IsParams(ParameterInfo p)
	{
		return p.IsDefined(typeof(ParamArrayAttribute));
	}

	static int Call(IntPtr L, string name, MethodBase[] overloads)
	{
		int n = LuaDLL.lua_gettop(L), bestScore = -1;
		MethodBase best = null;
		foreach (MethodBase m in overloads)
		{
			int score = Match(L, m, n);
			if (score > bestScore)
				(best, bestScore) = (m, score);
		}
		if (best == null)
			throw new LuaException("invalid arguments to method: " + name);
		bool self = !best.IsStatic && !best.IsConstructor;
		ParameterInfo[] ps = best.GetParameters();
		object[] args = new object[ps.Length];
		for (int i = 0, pos = self ? 2 : 1; i < ps.Length; i++, pos++)
		{
			if (IsParams(ps[i]))
			{
				Array rest = Array.CreateInstance(ps[i].ParameterType.GetElementType(), Math.Max(0, n - pos + 1));
				for (int k = 0; k < rest.Length; k++)
					rest.SetValue(ToType(L, pos + k, ps[i].ParameterType.GetElementType()), k);
				args[i] = rest;
			}
			else
				args[i] = pos <= n ? ToType(L, pos, ps[i].ParameterType) : ps[i].DefaultValue;
		}
		object r = Invoke(best, self ? ToLua.ToObject(L, 1) : null, args);
		int count = 0;
		if (best.IsConstructor || ((MethodInfo)best).ReturnType != typeof(void))
		{
			ToLua.Push(L, r);
			count++;
		}
		// out and ref values follow the result, as in ToLua.
		for (int i = 0; i < ps.Length; i++)
		{
			if (ps[i].ParameterType.IsByRef)
			{
				ToLua.Push(L, args[i]);
				count++;
			}
		}
		return count;
	}

	// How well the Lua arguments fit m: -1 when they don't, else higher for closer types.
	static int Match(IntPtr L, MethodBase m, int n)
	{
		int pos = 1, score = 0;
		if (!m.IsStatic && !m.IsConstructor)
		{
			if (LuaDLL.lua_type(L, 1) != LuaTypes.LUA_TUSERDATA || !m.DeclaringType.IsInstanceOfType(ToLua.ToObject(L, 1)))
				return -1;
			pos = 2;
		}
		foreach (ParameterInfo p in m.GetParameters())
		{
			if (IsParams(p))
			{
				for (; pos <= n; pos++)
				{
					int s = Score(L, pos, p.ParameterType.GetElementType());
					if (s < 0)
						return -1;
					score += s;
				}
				return score;
			}
			if (pos > n)
			{
				if (!p.IsOptional)
					return -1;
				continue;
			}
			int fit = Score(L, pos++, p.ParameterType);
			if (fit < 0)
				return -1;
			score += fit;
		}
		return pos > n ? score : -1;
	}

	static int Score(IntPtr L, int pos, Type t)
	{
		if (t.IsByRef)
			t = t.GetElementType();
		switch (LuaDLL.lua_type(L, pos))
		{
			case LuaTypes.LUA_TNIL:
				return t.IsValueType ? -1 : 1;
			case LuaTypes.LUA_TBOOLEAN:
				return t == typeof(bool) ? 2 : t == typeof(object) ? 1 : -1;
			case LuaTypes.LUA_TNUMBER:
				return t.IsPrimitive && t != typeof(bool) || t.IsEnum ? 2 : t == typeof(object) ? 1 : -1;
			case LuaTypes.LUA_TSTRING:
				return t == typeof(string) ? 2 : t == typeof(byte[]) || t == typeof(object) ? 1 : -1;
			case LuaTypes.LUA_TFUNCTION:
				return t == typeof(LuaFunction) ? 2 : typeof(Delegate).IsAssignableFrom(t) || t == typeof(object) ? 1 : -1;
			case LuaTypes.LUA_TTABLE:
				return t == typeof(LuaTable) || tableValues.ContainsKey(t) || t.IsArray ? 2 : t == typeof(object) ? 1 : -1;
			case LuaTypes.LUA_TUSERDATA:
				object o = ToLua.ToObject(L, pos);
				return o == null || !t.IsInstanceOfType(o) ? -1 : o.GetType() == t ? 2 : 1;
		}
		return -1;
	}

	// A Lua number as a t: an enum, a whole number type truncated, an object or a float type as it is.
	internal static object FromNumber(double d, Type t)
	{
		if (t.IsEnum)
			return Enum.ToObject(t, (long)d);
		return t == typeof(object) ? d : Convert.ChangeType(t == typeof(float) || t == typeof(double) ? d : Math.Truncate(d), t);
	}

	// The Lua value at pos as a t, once Score has found that it fits.
	static object ToType(IntPtr L, int pos, Type t)
	{
		if (t.IsByRef)
			t = t.GetElementType();
		switch (LuaDLL.lua_type(L, pos))
		{
			case LuaTypes.LUA_TNUMBER:
				return FromNumber(LuaDLL.lua_tonumber(L, pos), t);
			case LuaTypes.LUA_TSTRING:
				return t == typeof(byte[]) ? ToLua.CheckByteBuffer(L, pos) : ToLua.ToObject(L, pos);
			case LuaTypes.LUA_TFUNCTION:
				return typeof(Delegate).IsAssignableFrom(t) ? DelegateFactory.CreateDelegate(t, ToLua.ToLuaFunction(L, pos)) : ToLua.ToObject(L, pos);
			case LuaTypes.LUA_TTABLE:
				if (tableValues.TryGetValue(t, out Func<IntPtr, int, object> fromTable))
					return fromTable(L, pos);
				if (t.IsArray)
				{
					Type e = t.GetElementType();
					string read = e.IsPrimitive ? "CheckNumberArray" : "CheckObjectArray";
					return Invoke(typeof(ToLua).GetMethod(read).MakeGenericMethod(e), null, new object[] { L, pos });
				}
				return t == typeof(object) ? ToLua.ToVarObject(L, pos) : ToLua.ToObject(L, pos);
		}
		return ToLua.ToObject(L, pos);
	}
}
