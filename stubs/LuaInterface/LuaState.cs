// Stand-in for ToLua's LuaState: a real Lua 5.4 state (KeraLua) with files read through
// LuaFileUtils (DoFile and require), print to Debug.Log, C# objects as userdata and class
// registration for the generated wraps. C# functions reach Lua through one trampoline that never
// lets an exception or a Lua error cross native frames: an error comes back as a marked result
// that a small Lua wrapper raises with error().
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
	public class LuaState : IDisposable
	{
		const string StartChunk = """
			local M, log, read, gc, eq, tostr = ...
			local function chk(...)
				if rawequal((...), M) then local _, e = ...; error(e, 2) end
				return ...
			end
			local function wrap(f) return function(...) return chk(f(...)) end end
			log, read, gc, eq, tostr = wrap(log), wrap(read), wrap(gc), wrap(eq), wrap(tostr)
			local classes = {}
			-- o is nil for a class table's static members
			local function lookup(mt, o, k)
				while mt do
					local v = rawget(mt, k)
					if v ~= nil then return v end
					local g = rawget(mt, ".get")[k]
					if g then return g(o) end
					g = type(k) == "number" and rawget(mt, ".geti")
					if g then return g(o, k) end
					mt = classes[rawget(mt, ".base")]
				end
			end
			local function assign(mt, o, k, v)
				local c = mt
				while c do
					local s = rawget(c, ".set")[k]
					if s then return s(o, v) end
					c = classes[rawget(c, ".base")]
				end
				if o == nil then return rawset(mt, k, v) end
				error("field or property " .. tostring(k) .. " does not exist", 3)
			end
			local function index(o, k) return lookup(getmetatable(o), o, k) end
			local function newindex(o, k, v) return assign(getmetatable(o), o, k, v) end
			local statics = { __index = function(c, k) return lookup(c, nil, k) end, __newindex = function(c, k, v) return assign(c, nil, k, v) end }
			local function path(name, create)
				local t, last = _G, nil
				for k in name:gmatch("[^%.]+") do
					if last then
						local n = t[last]
						if n == nil and create then n = {}; t[last] = n end
						if type(n) ~= "table" then return nil end
						t = n
					end
					last = k
				end
				return t, last
			end
			local T = { wrap = wrap, ud = setmetatable({}, { __mode = "v" }), obj = { __cs = true, __gc = gc, __eq = eq, __tostring = tostr } }
			function T.class(name, base, t)
				local mt = { __cs = true, __gc = gc, __eq = eq, __tostring = tostr, __index = index, __newindex = newindex, [".get"] = {}, [".set"] = {}, [".base"] = base, [".type"] = t }
				classes[name] = mt
				local t, k = path(name, true)
				-- a nested class registered first left a plain table here
				if type(rawget(t, k)) == "table" then for kk, vv in pairs(rawget(t, k)) do rawset(mt, kk, vv) end end
				rawset(t, k, setmetatable(mt, statics))
				return mt
			end
			function typeof(c) return rawget(c, ".type") end
			function T.get(name) local t, k = path(name) if t then return t[k] end end
			function T.set(name, v) local t, k = path(name) if t then t[k] = v end end
			print = function(...)
				local t = table.pack(...)
				for i = 1, t.n do t[i] = tostring(t[i]) end
				log(table.concat(t, "\t", 1, t.n))
			end
			table.insert(package.searchers, 2, function(name)
				local code = read(name)
				if not code then return "\n\tno file '" .. name .. "' through LuaFileUtils" end
				return assert(load(code, "@" .. name)), name
			end)
			local function tobit(x)
				if math.type(x) ~= "integer" then
					local f = math.floor(x)
					local d = x - f
					if d > 0.5 or (d == 0.5 and f % 2 == 1) then f = f + 1 end
					x = math.tointeger(f % 4294967296)
				end
				x = x & 0xFFFFFFFF
				return x >= 0x80000000 and x - 0x100000000 or x
			end
			local function fold(op)
				return function(x, ...)
					x = tobit(x)
					for i = 1, select("#", ...) do x = tobit(op(x, tobit((select(i, ...))))) end
					return x
				end
			end
			T.bit = {
				tobit = tobit,
				band = fold(function(a, b) return a & b end),
				bor = fold(function(a, b) return a | b end),
				bxor = fold(function(a, b) return a ~ b end),
				bnot = function(x) return tobit(~tobit(x)) end,
				lshift = function(x, n) return tobit(tobit(x) << (tobit(n) & 31)) end,
				rshift = function(x, n) return tobit((tobit(x) & 0xFFFFFFFF) >> (tobit(n) & 31)) end,
				arshift = function(x, n) return tobit(tobit(x) // (1 << (tobit(n) & 31))) end,
			}
			return T
			""";

		static readonly ConcurrentDictionary<IntPtr, LuaState> states = new ConcurrentDictionary<IntPtr, LuaState>();
		static readonly KeraLua.LuaFunction trampoline = Trampoline;
		static readonly IntPtr errorMark = new IntPtr(0x70A);

		internal Lua main;
		readonly List<LuaCSFunction> functions = new List<LuaCSFunction>();
		readonly List<object> objects = new List<object>();
		readonly Stack<int> freeIds = new Stack<int>();
		readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		readonly Dictionary<Type, int> classRefs = new Dictionary<Type, int>();
		internal readonly ConcurrentQueue<int> deadRefs = new ConcurrentQueue<int>();
		readonly int toolsRef;
		Type currentClass;

		public LuaState()
		{
			main = new Lua(true);
			main.Encoding = Encoding.UTF8;
			states[main.Handle] = this;
			main.LoadString(StartChunk, "=tolua");
			main.PushLightUserData(errorMark);
			foreach (LuaCSFunction f in new LuaCSFunction[] { Log, Read, Collect, ObjectEquals, ToLua.op_ToString })
				PushRaw(main, f);
			Invoke(main, 0, 6, 1);
			toolsRef = main.Ref(LuaRegistry.Index);
		}

		internal static LuaState Get(IntPtr L)
		{
			return states.TryGetValue(L, out LuaState s) ? s : states[Lua.FromIntPtr(L).MainThread.Handle];
		}

		static int Trampoline(IntPtr L)
		{
			int n;
			try
			{
				n = Get(L).functions[(int)LuaDLL.Api(L).ToInteger(Lua.UpValueIndex(1))](L);
			}
			catch (Exception e)
			{
				n = LuaDLL.toluaL_exception(L, e);
			}
			if (n >= 0)
				return n;
			Lua l = LuaDLL.Api(L);
			l.PushLightUserData(errorMark);
			l.Insert(-2);
			return 2;
		}

		void PushRaw(Lua l, LuaCSFunction f)
		{
			functions.Add(f);
			l.PushInteger(functions.Count - 1);
			l.PushCClosure(trampoline, 1);
		}

		// Pushes f as a Lua function that raises a Lua error for a C# exception or toluaL_exception.
		internal void PushFunction(Lua l, LuaCSFunction f)
		{
			PushTool(l, "wrap");
			PushRaw(l, f);
			l.Call(1, 1);
		}

		internal void PushTool(Lua l, string name)
		{
			l.RawGetInteger(LuaRegistry.Index, toolsRef);
			l.GetField(-1, name);
			l.Remove(-2);
		}

		// Calls the function below nargs arguments on l's stack (above top) and returns its results
		// (null when none, or the first nresults), leaving the stack at top.
		internal object[] Invoke(Lua l, int top, int nargs, int nresults = -1)
		{
			CheckOpen();
			while (deadRefs.TryDequeue(out int r))
				l.Unref(LuaRegistry.Index, r);
			if (l.PCall(nargs, nresults, 0) != LuaStatus.OK)
			{
				string msg = l.ToString(-1, false) ?? "(error object is a " + l.TypeName(l.Type(-1)) + " value)";
				l.SetTop(top);
				throw new LuaException(msg);
			}
			if (nresults > 0)
				return null;
			int n = l.GetTop() - top;
			object[] results = n > 0 ? new object[n] : null;
			for (int i = 0; i < n; i++)
				results[i] = ToLua.ToAny(l, top + 1 + i);
			l.SetTop(top);
			return results;
		}

		internal void CheckOpen()
		{
			if (main == null)
				throw new LuaException("the LuaState has been disposed");
		}

		static int Log(IntPtr L)
		{
			Debug.Log(LuaDLL.Api(L).ToString(1, false));
			return 0;
		}

		static int Read(IntPtr L)
		{
			Lua l = LuaDLL.Api(L);
			byte[] code = LuaFileUtils.Instance.ReadFile(l.ToString(1, false));
			if (code == null)
				l.PushNil();
			else
				l.PushBuffer(code);
			return 1;
		}

		static int ObjectEquals(IntPtr L)
		{
			object a = ToLua.ToObject(L, 1);
			LuaDLL.Api(L).PushBoolean(a != null && a.Equals(ToLua.ToObject(L, 2)));
			return 1;
		}

		// __gc of an object's userdata: frees its slot, and its id unless it was pushed again since.
		static int Collect(IntPtr L)
		{
			LuaState s = Get(L);
			int id = Marshal.ReadInt32(LuaDLL.Api(L).ToUserData(1));
			object o = s.objects[id];
			if (o != null)
			{
				s.objects[id] = null;
				s.freeIds.Push(id);
				if (s.ids.TryGetValue(o, out int current) && current == id)
					s.ids.Remove(o);
			}
			return 0;
		}

		internal void PushObject(Lua l, object o)
		{
			PushTool(l, "ud");
			if (ids.TryGetValue(o, out int id))
			{
				if (l.RawGetInteger(-1, id) == LuaType.UserData)
				{
					l.Remove(-2);
					return;
				}
				l.Pop(1);
			}
			id = freeIds.Count > 0 ? freeIds.Pop() : objects.Count;
			if (id == objects.Count)
				objects.Add(o);
			else
				objects[id] = o;
			ids[o] = id;
			Marshal.WriteInt32(l.NewUserData(4), id);
			Type t = o.GetType();
			while (t != null && !classRefs.ContainsKey(t))
				t = t.BaseType;
			if (t == null)
				PushTool(l, "obj");
			else
				l.RawGetInteger(LuaRegistry.Index, classRefs[t]);
			l.SetMetaTable(-2);
			l.PushCopy(-1);
			l.RawSetInteger(-3, id);
			l.Remove(-2);
		}

		// The C# object of a userdata made by PushObject, or null for any other value.
		internal object ToUserObject(Lua l, int index)
		{
			if (l.Type(index) != LuaType.UserData || !l.GetMetaTable(index))
				return null;
			l.PushString("__cs");
			bool ours = l.RawGet(-2) == LuaType.Boolean;
			l.Pop(2);
			return ours ? objects[Marshal.ReadInt32(l.ToUserData(index))] : null;
		}

		public void OpenLibs(LuaCSFunction open)
		{
			open(main.Handle);
		}

		public void LuaGetField(int index, string key) => main.GetField(index, key);
		public void LuaSetField(int index, string key) => main.SetField(index, key);
		public void LuaSetTop(int top) => main.SetTop(top);
		public int LuaGC(LuaGCOptions what, int data) => main.GarbageCollector((LuaGC)what, data);
		public void AddSearchPath(string fullPath) => LuaFileUtils.Instance.AddSearchPath(fullPath);

		/// <summary>
		/// Start does nothing in this stub, because the constructor has already run the start
		/// chunk. In ToLua, Start is what opens the state's base Lua libraries.
		/// </summary>
		public void Start()
		{
		}

		public object[] DoString(string chunk, string chunkName = "LuaState.cs")
		{
			return Run(Encoding.UTF8.GetBytes(chunk), chunkName);
		}

		public object[] DoFile(string fileName)
		{
			byte[] code = LuaFileUtils.Instance.ReadFile(fileName) ?? throw new LuaException("cannot open " + fileName);
			return Run(code, "@" + fileName);
		}

		object[] Run(byte[] code, string chunkName)
		{
			CheckOpen();
			int top = main.GetTop();
			int skip = code.Length >= 3 && code[0] == 0xEF && code[1] == 0xBB && code[2] == 0xBF ? 3 : 0;
			if (main.LoadBuffer(code.AsSpan(skip).ToArray(), chunkName) != LuaStatus.OK)
			{
				string msg = main.ToString(-1, false);
				main.SetTop(top);
				throw new LuaException(msg);
			}
			return Invoke(main, top, 0);
		}

		public LuaFunction GetFunction(string name, bool beLogMiss)
		{
			object[] r = CallTool("get", name);
			if (r?[0] is LuaFunction f)
				return f;
			if (beLogMiss)
				Debug.LogWarning("Lua function " + name + " does not exist");
			return null;
		}

		/// <summary>
		/// This stub gives the indexer only a setter, unlike ToLua, whose indexer also reads a
		/// value at a dotted path. Here a function can be read back through GetFunction.
		/// </summary>
		public object this[string fullPath]
		{
			set { CallTool("set", fullPath, value); }
		}

		object[] CallTool(string name, params object[] args)
		{
			CheckOpen();
			int top = main.GetTop();
			PushTool(main, name);
			foreach (object a in args)
				ToLua.PushAny(main, a);
			return Invoke(main, top, args.Length);
		}

		/// <summary>
		/// BeginModule and EndModule do nothing in this stub, while ToLua pushes and pops module
		/// tables in them. Here the nested tables come from each class's dotted name when
		/// BeginClass registers it.
		/// </summary>
		public void BeginModule(string name)
		{
		}

		public void EndModule()
		{
		}

		// The class table stays on the stack until EndClass; it is also the metatable of the
		// class's objects, reachable from Lua at the type's full name (Pathfinding.RecastGraph),
		// where it gives the static members, and typeof(table) gives the type.
		public void BeginClass(Type t, Type baseType)
		{
			CheckOpen();
			PushTool(main, "class");
			main.PushString(ClassName(t));
			if (baseType == null)
				main.PushNil();
			else
				main.PushString(ClassName(baseType));
			PushObject(main, t);
			main.Call(3, 1);
			currentClass = t;
		}

		// A generic type's table is named after its arguments, as System.Collections.Generic.List_UnityEngine_Vector3.
		static string ClassName(Type t)
		{
			if (!t.IsGenericType)
				return t.FullName.Replace('+', '.');
			string name = t.GetGenericTypeDefinition().FullName.Replace('+', '.');
			return name.Substring(0, name.IndexOf('`')) + string.Concat(t.GetGenericArguments().Select(a => "_" + ClassName(a).Replace('.', '_')));
		}

		public void RegFunction(string name, LuaCSFunction func)
		{
			main.PushString(name);
			PushFunction(main, func);
			main.RawSet(-3);
		}

		public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
		{
			foreach (var (table, f) in new[] { (".get", get), (".set", set) })
			{
				if (f == null)
					continue;
				main.GetField(-1, table);
				PushFunction(main, f);
				main.SetField(-2, name);
				main.Pop(1);
			}
		}

		public void RegConstant(string name, double d)
		{
			main.PushString(name);
			main.PushNumber(d);
			main.RawSet(-3);
		}

		public void EndClass()
		{
			classRefs[currentClass] = main.Ref(LuaRegistry.Index);
		}

		public void Dispose()
		{
			if (main == null)
				return;
			IntPtr handle = main.Handle;
			main.Dispose();
			main = null;
			states.TryRemove(handle, out _);
			objects.Clear();
			ids.Clear();
			functions.Clear();
		}
	}
}
