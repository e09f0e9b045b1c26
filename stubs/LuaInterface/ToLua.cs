// Stand-in for ToLua's ToLua, TypeChecker and LuaOut<T>: the stack helpers the generated wraps call
// and the conversion of values between C# and Lua. Numbers come to C# as double and enums go to Lua
// as numbers; Vector3, Vector2, Color, Quaternion and Bounds travel as tables ({x, y, z}, {x, y},
// {r, g, b, a}, {x, y, z, w} and {center, size}); other C# objects as userdata.
using System;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
	public class LuaOut<T>
	{
	}

	public static class ToLua
	{
		internal static void PushAny(Lua l, object o)
		{
			switch (o)
			{
				case null:
					l.PushNil();
					break;
				case bool b:
					l.PushBoolean(b);
					break;
				case string s:
					l.PushString(s);
					break;
				case byte[] bytes:
					l.PushBuffer(bytes);
					break;
				case sbyte or byte or short or ushort or int or uint or long:
					l.PushInteger(Convert.ToInt64(o));
					break;
				case float or double or decimal or ulong:
					l.PushNumber(Convert.ToDouble(o));
					break;
				case LuaBaseRef r:
					r.Push(l);
					break;
				case Vector3 v:
					PushVector3(l, v);
					break;
				case Vector2 v:
					PushFields(l, "xy", v.x, v.y);
					break;
				case Color c:
					PushFields(l, "rgba", c.r, c.g, c.b, c.a);
					break;
				case Quaternion q:
					PushFields(l, "xyzw", q.x, q.y, q.z, q.w);
					break;
				case Bounds bounds:
					PushBounds(l, bounds);
					break;
				case Enum e:
					l.PushInteger(Convert.ToInt64(e));
					break;
				default:
					LuaState.Get(l.Handle).PushObject(l, o);
					break;
			}
		}

		internal static object ToAny(Lua l, int index)
		{
			switch (l.Type(index))
			{
				case LuaType.Boolean:
					return l.ToBoolean(index);
				case LuaType.Number:
					return l.ToNumber(index);
				case LuaType.String:
					return l.ToString(index, false);
				case LuaType.Function:
				case LuaType.Table:
					LuaState s = LuaState.Get(l.Handle);
					bool isFunction = l.Type(index) == LuaType.Function;
					l.PushCopy(index);
					IntPtr pointer = l.ToPointer(-1);
					int reference = l.Ref(LuaRegistry.Index);
					return isFunction ? new LuaFunction(s, reference, pointer) : new LuaTable(s, reference, pointer);
				case LuaType.UserData:
					return LuaState.Get(l.Handle).ToUserObject(l, index);
				default:
					return null;
			}
		}

		public static void CheckArgsCount(IntPtr L, int count)
		{
			int n = LuaDLL.lua_gettop(L);
			if (n != count)
				throw new LuaException($"no overload for method takes '{n}' arguments");
		}

		public static object ToObject(IntPtr L, int pos) => ToAny(LuaDLL.Api(L), pos);

		public static object CheckObject(IntPtr L, int pos, Type type)
		{
			Lua l = LuaDLL.Api(L);
			object o = ToAny(l, pos);
			if (type.IsInstanceOfType(o) || (o == null && l.IsNil(pos) && !type.IsValueType))
				return o;
			throw LuaDLL.ArgError(l, pos, type.FullName);
		}

		// A table with numbers at x, y and z is a Vector3.
		public static object ToVarObject(IntPtr L, int pos)
		{
			Lua l = LuaDLL.Api(L);
			if (l.Type(pos) != LuaType.Table)
				return ToAny(l, pos);
			pos = l.AbsIndex(pos);
			foreach (string k in new[] { "x", "y", "z" })
			{
				l.PushString(k);
				bool number = l.RawGet(pos) == LuaType.Number;
				l.Pop(1);
				if (!number)
					return ToAny(l, pos);
			}
			return ReadVector3(l, pos);
		}

		public static byte[] CheckByteBuffer(IntPtr L, int pos)
		{
			Lua l = LuaDLL.Api(L);
			if (l.Type(pos) != LuaType.String)
				throw LuaDLL.ArgError(l, pos, "string");
			return l.ToBuffer(pos);
		}

		public static LuaFunction ToLuaFunction(IntPtr L, int pos) => ToAny(LuaDLL.Api(L), pos) as LuaFunction;

		public static T[] CheckObjectArray<T>(IntPtr L, int pos) => CheckArray<T>(L, pos, o => (T)o);

		public static T[] CheckNumberArray<T>(IntPtr L, int pos) => CheckArray<T>(L, pos, o => (T)Convert.ChangeType(o, typeof(T)));

		static T[] CheckArray<T>(IntPtr L, int pos, Func<object, T> convert)
		{
			Lua l = LuaDLL.Api(L);
			object o = ToAny(l, pos);
			if (o == null && l.IsNil(pos) || o is T[])
				return (T[])o;
			if (l.Type(pos) != LuaType.Table)
				throw LuaDLL.ArgError(l, pos, typeof(T[]).FullName);
			var array = new T[l.RawLen(pos)];
			for (int i = 0; i < array.Length; i++)
			{
				l.RawGetInteger(pos, i + 1);
				array[i] = convert(ToAny(l, -1));
				l.Pop(1);
			}
			return array;
		}

		public static void Push(IntPtr L, object o) => PushAny(LuaDLL.Api(L), o);
		public static void PushValue(IntPtr L, ValueType v) => PushAny(LuaDLL.Api(L), v);

		public static void PushObject(IntPtr L, object o)
		{
			Lua l = LuaDLL.Api(L);
			if (o == null)
				l.PushNil();
			else
				LuaState.Get(L).PushObject(l, o);
		}

		public static void Push(IntPtr L, Vector3 v) => PushVector3(LuaDLL.Api(L), v);
		public static Vector3 ToVector3(IntPtr L, int pos) => ReadVector3(LuaDLL.Api(L), pos);

		public static Vector2 ToVector2(IntPtr L, int pos)
		{
			float[] f = ReadFields(LuaDLL.Api(L), pos, "xy", "Vector2");
			return new Vector2(f[0], f[1]);
		}

		public static Color ToColor(IntPtr L, int pos)
		{
			float[] f = ReadFields(LuaDLL.Api(L), pos, "rgba", "Color");
			return new Color(f[0], f[1], f[2], f[3]);
		}

		public static Quaternion ToQuaternion(IntPtr L, int pos)
		{
			float[] f = ReadFields(LuaDLL.Api(L), pos, "xyzw", "Quaternion");
			return new Quaternion(f[0], f[1], f[2], f[3]);
		}

		public static void Push(IntPtr L, Bounds b) => PushBounds(LuaDLL.Api(L), b);

		public static Bounds ToBounds(IntPtr L, int pos)
		{
			Lua l = LuaDLL.Api(L);
			pos = l.AbsIndex(pos);
			return new Bounds(SubVector3(l, pos, "center"), SubVector3(l, pos, "size"));
		}

		public static void PushLayerMask(IntPtr L, LayerMask mask) => LuaDLL.Api(L).PushInteger(mask.value);
		public static LayerMask ToLayerMask(IntPtr L, int pos) => (int)LuaDLL.Api(L).ToInteger(pos);

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int op_ToString(IntPtr L)
		{
			LuaDLL.Api(L).PushString(ToObject(L, 1)?.ToString() ?? "null");
			return 1;
		}

		/// <summary>
		/// In this stub a Vector3 reaches Lua as a plain table with no metatable. ToLua gives it
		/// its Lua Vector3 class, so methods called on the table from Lua script fail here.
		/// </summary>
		static void PushVector3(Lua l, Vector3 v) => PushFields(l, "xyz", v.x, v.y, v.z);

		static void PushFields(Lua l, string keys, params float[] values)
		{
			l.CreateTable(0, values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				l.PushNumber(values[i]);
				l.SetField(-2, keys.Substring(i, 1));
			}
		}

		static void PushBounds(Lua l, Bounds b)
		{
			l.CreateTable(0, 2);
			PushVector3(l, b.center);
			l.SetField(-2, "center");
			PushVector3(l, b.size);
			l.SetField(-2, "size");
		}

		static Vector3 ReadVector3(Lua l, int pos)
		{
			float[] v = ReadFields(l, pos, "xyz", "Vector3");
			return new Vector3(v[0], v[1], v[2]);
		}

		/// <summary>
		/// A field that is missing or not a number is read as 0 rather than raising an error, so {x
		/// = 1} gives a Vector3 of (1, 0, 0).
		/// </summary>
		static float[] ReadFields(Lua l, int pos, string keys, string type)
		{
			if (l.Type(pos) != LuaType.Table)
				throw LuaDLL.ArgError(l, pos, type);
			pos = l.AbsIndex(pos);
			var v = new float[keys.Length];
			for (int i = 0; i < v.Length; i++)
			{
				l.PushString(keys.Substring(i, 1));
				l.RawGet(pos);
				v[i] = (float)l.ToNumber(-1);
				l.Pop(1);
			}
			return v;
		}

		static Vector3 SubVector3(Lua l, int table, string key)
		{
			l.PushString(key);
			l.RawGet(table);
			try
			{
				return ReadVector3(l, -1);
			}
			finally
			{
				l.Pop(1);
			}
		}
	}

	public static class TypeChecker
	{
		public static bool CheckTypes(IntPtr L, int begin, params Type[] types)
		{
			Lua l = LuaDLL.Api(L);
			for (int i = 0; i < types.Length; i++)
				if (!CheckType(l, types[i], begin + i))
					return false;
			return true;
		}

		static bool CheckType(Lua l, Type t, int pos)
		{
			LuaType lt = l.Type(pos);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(LuaOut<>))
				return true;
			if (lt == LuaType.Nil)
				return !t.IsValueType;
			if (t == typeof(bool))
				return lt == LuaType.Boolean;
			if (t.IsPrimitive)
				return lt == LuaType.Number;
			if (t == typeof(Vector3) || t.IsArray && lt == LuaType.Table)
				return lt == LuaType.Table;
			if (lt == LuaType.Function)
				return typeof(Delegate).IsAssignableFrom(t);
			return t.IsInstanceOfType(ToLua.ToAny(l, pos));
		}
	}
}
