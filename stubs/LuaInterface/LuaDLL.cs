// Stand-in for ToLua's LuaDLL and its small types (LuaTypes, LuaIndexes, LuaGCOptions, LuaCSFunction,
// MonoPInvokeCallbackAttribute, LuaException), over KeraLua's Lua 5.4, with the module openers:
// cjson and cjson.safe over Newtonsoft.Json, bit (LuaJIT's, written in Lua by LuaState), and empty
// pb, sproto.core, protobuf.c, lpeg and socket.core. The check functions throw a
// LuaException instead of raising a Lua error, so no longjmp crosses C# frames: the wraps' catch
// turns it into toluaL_exception, and LuaState's trampoline raises it in Lua.
using System;
using System.Text;
using KeraLua;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LuaInterface
{
	public delegate int LuaCSFunction(IntPtr L);

	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}

	public class LuaException : Exception
	{
		public LuaException(string message) : base(message) { }
	}

	/// <summary>
	/// Unlike ToLua's enum, this one has no LUA_TNONE (-1) or LUA_TTHREAD (8). lua_type still
	/// returns those values for an absent slot or a coroutine, but they have no name here.
	/// </summary>
	public enum LuaTypes
	{
		LUA_TNIL, LUA_TBOOLEAN, LUA_TLIGHTUSERDATA, LUA_TNUMBER, LUA_TSTRING, LUA_TTABLE, LUA_TFUNCTION, LUA_TUSERDATA,
	}

	public enum LuaGCOptions
	{
		LUA_GCCOLLECT = 2,
	}

	public static class LuaIndexes
	{
		public const int LUA_REGISTRYINDEX = (int)LuaRegistry.Index;
	}

	public static class LuaDLL
	{
		internal static Lua Api(IntPtr L)
		{
			Lua l = Lua.FromIntPtr(L);
			l.Encoding = Encoding.UTF8;
			return l;
		}

		public static int lua_gettop(IntPtr L) => Api(L).GetTop();
		public static LuaTypes lua_type(IntPtr L, int index) => (LuaTypes)Api(L).Type(index);
		public static double lua_tonumber(IntPtr L, int index) => Api(L).ToNumber(index);
		public static bool lua_toboolean(IntPtr L, int index) => Api(L).ToBoolean(index);
		public static void lua_pushnumber(IntPtr L, double n) => Api(L).PushNumber(n);
		public static void lua_pushinteger(IntPtr L, long n) => Api(L).PushInteger(n);
		public static void lua_pushboolean(IntPtr L, bool b) => Api(L).PushBoolean(b);

		public static double luaL_checknumber(IntPtr L, int index)
		{
			Lua l = Api(L);
			if (!l.IsNumber(index))
				throw ArgError(l, index, "number");
			return l.ToNumber(index);
		}

		public static bool luaL_checkboolean(IntPtr L, int index)
		{
			Lua l = Api(L);
			if (l.Type(index) != LuaType.Boolean)
				throw ArgError(l, index, "boolean");
			return l.ToBoolean(index);
		}

		internal static LuaException ArgError(Lua l, int index, string expected)
		{
			return new LuaException($"bad argument #{index} ({expected} expected, got {l.TypeName(l.Type(index))})");
		}

		public static int luaL_throw(IntPtr L, string message)
		{
			throw new LuaException(message);
		}

		// Pushes the message and returns the error mark that LuaState's trampoline raises in Lua.
		public static int toluaL_exception(IntPtr L, Exception e, string msg = null)
		{
			Api(L).PushString(msg ?? e.Message);
			return -1;
		}

		public static int luaopen_pb(IntPtr L) => EmptyModule(L, "pb");
		public static int luaopen_sproto_core(IntPtr L) => EmptyModule(L, "sproto.core");
		public static int luaopen_protobuf_c(IntPtr L) => EmptyModule(L, "protobuf.c");
		public static int luaopen_lpeg(IntPtr L) => EmptyModule(L, "lpeg");
		public static int luaopen_socket_core(IntPtr L) => EmptyModule(L, "socket.core");

		static int EmptyModule(IntPtr L, string name)
		{
			Lua l = Api(L);
			l.NewTable();
			SetLoaded(l, name);
			return 1;
		}

		static void SetLoaded(Lua l, string name)
		{
			l.GetField(LuaRegistry.Index, "_LOADED");
			l.PushCopy(-2);
			l.SetField(-2, name);
			l.Pop(1);
		}

		// LuaJIT's bit module on 32-bit integers, written in Lua by LuaState's start chunk.
		public static int luaopen_bit(IntPtr L)
		{
			Lua l = Api(L);
			LuaState.Get(L).PushTool(l, "bit");
			SetLoaded(l, "bit");
			l.PushCopy(-1);
			l.SetGlobal("bit");
			return 1;
		}

		public static int luaopen_cjson(IntPtr L) => OpenJson(L, false);
		public static int luaopen_cjson_safe(IntPtr L) => OpenJson(L, true);

		static int OpenJson(IntPtr L, bool safe)
		{
			Lua l = Api(L);
			LuaState s = LuaState.Get(L);
			l.NewTable();
			s.PushFunction(l, safe ? SafeEncode : JsonEncode);
			l.SetField(-2, "encode");
			s.PushFunction(l, safe ? SafeDecode : JsonDecode);
			l.SetField(-2, "decode");
			l.PushLightUserData(IntPtr.Zero);
			l.SetField(-2, "null");
			return 1;
		}

		static int JsonEncode(IntPtr L)
		{
			Lua l = Api(L);
			l.PushString(ToJson(l, 1, 0).ToString(Formatting.None));
			return 1;
		}

		static int JsonDecode(IntPtr L)
		{
			Lua l = Api(L);
			if (l.Type(1) != LuaType.String)
				throw ArgError(l, 1, "string");
			JToken token;
			try
			{
				var reader = new JsonTextReader(new System.IO.StringReader(l.ToString(1, false))) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
				token = JToken.ReadFrom(reader);
				if (reader.Read())
					throw new LuaException("Expected the end but found invalid token at character " + reader.LinePosition);
			}
			catch (JsonException e)
			{
				throw new LuaException(e.Message);
			}
			PushJson(l, token);
			return 1;
		}

		static int SafeEncode(IntPtr L) => Safe(L, JsonEncode);
		static int SafeDecode(IntPtr L) => Safe(L, JsonDecode);

		static int Safe(IntPtr L, LuaCSFunction f)
		{
			try
			{
				return f(L);
			}
			catch (Exception e)
			{
				Lua l = Api(L);
				l.PushNil();
				l.PushString(e.Message);
				return 2;
			}
		}

		static JToken ToJson(Lua l, int index, int depth)
		{
			if (depth > 1000)
				throw new LuaException("Cannot serialise, excessive nesting (1001)");
			switch (l.Type(index))
			{
				case LuaType.Nil:
				case LuaType.LightUserData when l.ToUserData(index) == IntPtr.Zero:
					return JValue.CreateNull();
				case LuaType.Boolean:
					return new JValue(l.ToBoolean(index));
				case LuaType.String:
					return new JValue(l.ToString(index, false));
				case LuaType.Number:
					if (l.IsInteger(index))
						return new JValue(l.ToInteger(index));
					double d = l.ToNumber(index);
					return d == Math.Floor(d) && Math.Abs(d) < 1e15 ? new JValue((long)d) : new JValue(d);
				case LuaType.Table:
					index = l.AbsIndex(index);
					long n = l.RawLen(index);
					int count = 0;
					l.PushNil();
					while (l.Next(index))
					{
						count++;
						l.Pop(1);
					}
					// Only a table whose entry count equals its length becomes an array. A table
					// with holes such as {[1]=1, [3]=3} has 2 entries and a length of 1 or 3, so
					// it is written as an object with keys "1" and "3". lua-cjson by default
					// writes such a short sparse array as [1,null,3].
					if (n > 0 && count == n)
					{
						var array = new JArray();
						for (long i = 1; i <= n; i++)
						{
							l.RawGetInteger(index, i);
							array.Add(ToJson(l, -1, depth + 1));
							l.Pop(1);
						}
						return array;
					}
					var obj = new JObject();
					l.PushNil();
					while (l.Next(index))
					{
						l.PushCopy(-2);
						string key = l.Type(-1) == LuaType.Number || l.Type(-1) == LuaType.String ? l.ToString(-1, false) : throw new LuaException("Cannot serialise table: table key must be a number or string");
						l.Pop(1);
						obj[key] = ToJson(l, -1, depth + 1);
						l.Pop(1);
					}
					return obj;
				default:
					throw new LuaException("Cannot serialise " + l.TypeName(l.Type(index)) + ": type not supported");
			}
		}

		static void PushJson(Lua l, JToken token)
		{
			l.CheckStack(3);
			switch (token.Type)
			{
				case JTokenType.Object:
					l.NewTable();
					foreach (var p in (JObject)token)
					{
						PushJson(l, p.Value);
						l.SetField(-2, p.Key);
					}
					break;
				case JTokenType.Array:
					l.NewTable();
					int i = 0;
					foreach (var item in (JArray)token)
					{
						PushJson(l, item);
						l.RawSetInteger(-2, ++i);
					}
					break;
				case JTokenType.Integer:
					object v = ((JValue)token).Value;
					if (v is long n)
						l.PushInteger(n);
					else
						l.PushNumber((double)(System.Numerics.BigInteger)v);
					break;
				case JTokenType.Float:
					l.PushNumber((double)token);
					break;
				case JTokenType.Boolean:
					l.PushBoolean((bool)token);
					break;
				case JTokenType.String:
					l.PushString((string)token);
					break;
				default:
					l.PushLightUserData(IntPtr.Zero);
					break;
			}
		}
	}
}
