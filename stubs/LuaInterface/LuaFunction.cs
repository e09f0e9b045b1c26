// Stand-in for ToLua's LuaFunction and LuaTable: references to a Lua value held in the registry.
// Two references to the same Lua value are equal. A reference dropped without Dispose is released
// on the Lua thread at the state's next call.
using System;
using KeraLua;

namespace LuaInterface
{
	public abstract class LuaBaseRef : IDisposable
	{
		internal LuaState state;
		readonly int reference;
		readonly IntPtr pointer;

		internal LuaBaseRef(LuaState state, int reference, IntPtr pointer)
		{
			this.state = state;
			this.reference = reference;
			this.pointer = pointer;
		}

		~LuaBaseRef()
		{
			state?.deadRefs.Enqueue(reference);
		}

		public void Dispose()
		{
			if (state?.main != null)
				state.main.Unref(LuaRegistry.Index, reference);
			state = null;
			GC.SuppressFinalize(this);
		}

		internal void Push(Lua l)
		{
			if (state != null && state == LuaState.Get(l.Handle))
				l.RawGetInteger(LuaRegistry.Index, reference);
			else
				l.PushNil();
		}

		public override bool Equals(object obj) => obj is LuaBaseRef r && r.state == state && r.pointer == pointer;
		public override int GetHashCode() => pointer.GetHashCode();
	}

	public class LuaFunction : LuaBaseRef
	{
		internal LuaFunction(LuaState state, int reference, IntPtr pointer) : base(state, reference, pointer)
		{
		}

		public object[] Call(params object[] args)
		{
			LuaState s = state ?? throw new LuaException("the LuaFunction has been disposed");
			s.CheckOpen();
			Lua l = s.main;
			int top = l.GetTop();
			args = args ?? new object[0];
			l.CheckStack(args.Length + 1);
			Push(l);
			foreach (object a in args)
				ToLua.PushAny(l, a);
			return s.Invoke(l, top, args.Length);
		}
	}

	public class LuaTable : LuaBaseRef
	{
		internal LuaTable(LuaState state, int reference, IntPtr pointer) : base(state, reference, pointer)
		{
		}
	}
}
