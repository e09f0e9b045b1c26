/*
 * Exposes Pathfinding.RecastGraph to Lua scripts through ToLua. Register binds Lua names to static
 * callbacks; each callback reads its arguments from the Lua stack, calls the matching graph
 * member, pushes the results back and returns how many values it pushed. Each callback catches C#
 * exceptions and turns them into Lua errors, so they do not cross into the native Lua frames.
 * Overloaded graph methods are chosen by argument count plus a type check of every slot, and out
 * parameters become extra Lua return values. Fields become Lua properties through get_/set_ pairs
 * that share one nil-receiver error pattern, and Register must run on a state before scripts use
 * the class.
 */
using System;
using LuaInterface;

public class Pathfinding_RecastGraphWrap
{
	/// <summary>
	/// Builds the Lua-side class in one pass. BeginClass opens it, each RegFunction, RegConstant
	/// and RegVar adds one entry, and EndClass closes it, so every registration must stay between
	/// those two calls. Lua names match the C# member names, so a script writes
	/// graph:GetNearest(pos) much as C# code would.
	/// </summary>
	public static void Register(LuaState L)
	{
		// Naming NavGraph as the base type links this Lua class to the class registered for
		// NavGraph, rather than declaring RecastGraph as a standalone type.
		L.BeginClass(typeof(Pathfinding.RecastGraph), typeof(Pathfinding.NavGraph));
		// Each method entry pairs the Lua-visible name with the static callback of the same name
		// further down; the callbacks receive the raw Lua state pointer.
		L.RegFunction("GetVertex", new LuaCSFunction(GetVertex));
		L.RegFunction("GetTileIndex", new LuaCSFunction(GetTileIndex));
		L.RegFunction("GetVertexArrayIndex", new LuaCSFunction(GetVertexArrayIndex));
		L.RegFunction("GetTileCoordinates", new LuaCSFunction(GetTileCoordinates));
		L.RegFunction("GetTiles", new LuaCSFunction(GetTiles));
		L.RegFunction("GetTileBounds", new LuaCSFunction(GetTileBounds));
		L.RegFunction("OnDestroy", new LuaCSFunction(OnDestroy));
		L.RegFunction("RelocateNodes", new LuaCSFunction(RelocateNodes));
		L.RegFunction("GetNodes", new LuaCSFunction(GetNodes));
		L.RegFunction("ClosestPointOnNode", new LuaCSFunction(ClosestPointOnNode));
		L.RegFunction("ContainsPoint", new LuaCSFunction(ContainsPoint));
		L.RegFunction("SnapForceBoundsToScene", new LuaCSFunction(SnapForceBoundsToScene));
		L.RegFunction("GetRecastMeshObjs", new LuaCSFunction(GetRecastMeshObjs));
		L.RegFunction("GetTouchingTiles", new LuaCSFunction(GetTouchingTiles));
		L.RegFunction("GetTouchingTilesRound", new LuaCSFunction(GetTouchingTilesRound));
		L.RegFunction("CanUpdateAsync", new LuaCSFunction(CanUpdateAsync));
		L.RegFunction("UpdateAreaInit", new LuaCSFunction(UpdateAreaInit));
		L.RegFunction("UpdateArea", new LuaCSFunction(UpdateArea));
		L.RegFunction("ConnectTileWithNeighbours", new LuaCSFunction(ConnectTileWithNeighbours));
		L.RegFunction("RemoveConnectionsFromTile", new LuaCSFunction(RemoveConnectionsFromTile));
		L.RegFunction("RemoveConnectionsFromTo", new LuaCSFunction(RemoveConnectionsFromTo));
		L.RegFunction("GetNearest", new LuaCSFunction(GetNearest));
		L.RegFunction("GetNearestForce", new LuaCSFunction(GetNearestForce));
		L.RegFunction("PointOnNavmesh", new LuaCSFunction(PointOnNavmesh));
		L.RegFunction("BuildFunnelCorridor", new LuaCSFunction(BuildFunnelCorridor));
		L.RegFunction("AddPortal", new LuaCSFunction(AddPortal));
		L.RegFunction("ScanInternal", new LuaCSFunction(ScanInternal));
		L.RegFunction("StartBatchTileUpdate", new LuaCSFunction(StartBatchTileUpdate));
		L.RegFunction("EndBatchTileUpdate", new LuaCSFunction(EndBatchTileUpdate));
		L.RegFunction("ReplaceTile", new LuaCSFunction(ReplaceTile));
		L.RegFunction("Linecast", new LuaCSFunction(Linecast));
		L.RegFunction("OnDrawGizmos", new LuaCSFunction(OnDrawGizmos));
		L.RegFunction("SerializeSettings", new LuaCSFunction(SerializeSettings));
		L.RegFunction("DeserializeSettings", new LuaCSFunction(DeserializeSettings));
		L.RegFunction("SerializeExtraInfo", new LuaCSFunction(SerializeExtraInfo));
		L.RegFunction("DeserializeExtraInfo", new LuaCSFunction(DeserializeExtraInfo));
		// Scripts construct a graph with RecastGraph.New(), which is routed to the parameterless
		// constructor wrapper. __tostring uses ToLua's shared helper, so tostring(graph) gives the
		// C# object's text.
		L.RegFunction("New", new LuaCSFunction(_CreatePathfinding_RecastGraph));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// The masks and offsets are exposed as plain Lua numbers. 1048575 is 2^20 − 1, which
		// covers bits 0–19 and lines up with the offset of 20. 2047 is 2^11 − 1. The offset 31
		// places the one-bit border mask at the top bit of a 32-bit int. For example, for 3145733,
		// shifting right by 20 and masking with 2047 gives 3, and masking with 1048575 gives 5.
		L.RegConstant("VertexIndexMask", 1048575.0);
		L.RegConstant("TileIndexMask", 2047.0);
		L.RegConstant("TileIndexOffset", 20.0);
		L.RegConstant("BorderVertexMask", 1.0);
		L.RegConstant("BorderVertexOffset", 31.0);
		// Each RegVar turns a field into a Lua property: reading graph.cellSize calls the get_
		// callback, and assigning to it calls the set_ callback.
		L.RegVar("dynamic", new LuaCSFunction(get_dynamic), new LuaCSFunction(set_dynamic));
		L.RegVar("characterRadius", new LuaCSFunction(get_characterRadius), new LuaCSFunction(set_characterRadius));
		L.RegVar("contourMaxError", new LuaCSFunction(get_contourMaxError), new LuaCSFunction(set_contourMaxError));
		L.RegVar("cellSize", new LuaCSFunction(get_cellSize), new LuaCSFunction(set_cellSize));
		L.RegVar("cellHeight", new LuaCSFunction(get_cellHeight), new LuaCSFunction(set_cellHeight));
		L.RegVar("walkableHeight", new LuaCSFunction(get_walkableHeight), new LuaCSFunction(set_walkableHeight));
		L.RegVar("walkableClimb", new LuaCSFunction(get_walkableClimb), new LuaCSFunction(set_walkableClimb));
		L.RegVar("maxSlope", new LuaCSFunction(get_maxSlope), new LuaCSFunction(set_maxSlope));
		L.RegVar("maxEdgeLength", new LuaCSFunction(get_maxEdgeLength), new LuaCSFunction(set_maxEdgeLength));
		L.RegVar("minRegionSize", new LuaCSFunction(get_minRegionSize), new LuaCSFunction(set_minRegionSize));
		L.RegVar("editorTileSize", new LuaCSFunction(get_editorTileSize), new LuaCSFunction(set_editorTileSize));
		L.RegVar("tileSizeX", new LuaCSFunction(get_tileSizeX), new LuaCSFunction(set_tileSizeX));
		L.RegVar("tileSizeZ", new LuaCSFunction(get_tileSizeZ), new LuaCSFunction(set_tileSizeZ));
		L.RegVar("nearestSearchOnlyXZ", new LuaCSFunction(get_nearestSearchOnlyXZ), new LuaCSFunction(set_nearestSearchOnlyXZ));
		L.RegVar("useTiles", new LuaCSFunction(get_useTiles), new LuaCSFunction(set_useTiles));
		L.RegVar("scanEmptyGraph", new LuaCSFunction(get_scanEmptyGraph), new LuaCSFunction(set_scanEmptyGraph));
		L.RegVar("relevantGraphSurfaceMode", new LuaCSFunction(get_relevantGraphSurfaceMode), new LuaCSFunction(set_relevantGraphSurfaceMode));
		L.RegVar("rasterizeColliders", new LuaCSFunction(get_rasterizeColliders), new LuaCSFunction(set_rasterizeColliders));
		L.RegVar("rasterizeMeshes", new LuaCSFunction(get_rasterizeMeshes), new LuaCSFunction(set_rasterizeMeshes));
		L.RegVar("rasterizeTerrain", new LuaCSFunction(get_rasterizeTerrain), new LuaCSFunction(set_rasterizeTerrain));
		L.RegVar("rasterizeTrees", new LuaCSFunction(get_rasterizeTrees), new LuaCSFunction(set_rasterizeTrees));
		L.RegVar("colliderRasterizeDetail", new LuaCSFunction(get_colliderRasterizeDetail), new LuaCSFunction(set_colliderRasterizeDetail));
		L.RegVar("forcedBoundsCenter", new LuaCSFunction(get_forcedBoundsCenter), new LuaCSFunction(set_forcedBoundsCenter));
		L.RegVar("forcedBoundsSize", new LuaCSFunction(get_forcedBoundsSize), new LuaCSFunction(set_forcedBoundsSize));
		L.RegVar("mask", new LuaCSFunction(get_mask), new LuaCSFunction(set_mask));
		L.RegVar("tagMask", new LuaCSFunction(get_tagMask), new LuaCSFunction(set_tagMask));
		L.RegVar("showMeshOutline", new LuaCSFunction(get_showMeshOutline), new LuaCSFunction(set_showMeshOutline));
		L.RegVar("showNodeConnections", new LuaCSFunction(get_showNodeConnections), new LuaCSFunction(set_showNodeConnections));
		L.RegVar("terrainSampleSize", new LuaCSFunction(get_terrainSampleSize), new LuaCSFunction(set_terrainSampleSize));
		L.RegVar("tileXCount", new LuaCSFunction(get_tileXCount), new LuaCSFunction(set_tileXCount));
		L.RegVar("tileZCount", new LuaCSFunction(get_tileZCount), new LuaCSFunction(set_tileZCount));
		// Passing null as the setter makes forcedBounds readable but not assignable from Lua.
		L.RegVar("forcedBounds", new LuaCSFunction(get_forcedBounds), null);
		L.EndClass();
	}

	/// <summary>
	/// MonoPInvokeCallback marks a static method for ahead-of-time compiled builds, so native Lua
	/// can call it through a function pointer; every callback below carries it. The constructor
	/// accepts only an empty argument list: New() builds a graph and pushes it as a Lua object, and
	/// any argument leads to a Lua error naming the method.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreatePathfinding_RecastGraph(System.IntPtr L)
	{
		try
		{
			// lua_gettop returns the number of values the script passed. That count is the only
			// thing checked before constructing.
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				Pathfinding.RecastGraph obj = new Pathfinding.RecastGraph();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				// Any argument counts toward lua_gettop, including an explicit nil, so New(nil)
				// also ends here.
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Pathfinding.RecastGraph.New");
			}
		}
		catch (System.Exception e)
		{
			// toluaL_exception converts the C# exception into a Lua error, and its result is
			// returned as the callback's own result.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Expects exactly the graph and one number. CheckObject rejects a first argument that is not a
	/// RecastGraph. The cast to int truncates toward zero, so 12.9 reaches GetVertex as 12. The
	/// Int3 result is pushed as a value, giving one return.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetVertex(System.IntPtr L)
	{
		try
		{
			// CheckArgsCount demands exactly two stack values, the graph supplied by the colon
			// call plus the index. Both graph:GetVertex() and a call with an extra argument fail
			// here.
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			Pathfinding.Int3 o = obj.GetVertex(arg0);
			ToLua.PushValue(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Same shape as GetVertex, but the result is a C# int pushed with lua_pushinteger, so the
	/// script gets a whole number.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetTileIndex(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			int o = obj.GetTileIndex(arg0);
			LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The argument is truncated to int exactly as in GetTileIndex, and the integer result comes
	/// back as one Lua value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetVertexArrayIndex(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			int o = obj.GetVertexArrayIndex(arg0);
			LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Two overloads are chosen by argument count and by checking every slot's type. A Vector3
	/// yields one Int2 value; an integer plus two out placeholders yields two integers.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetTileCoordinates(System.IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// CheckTypes has already confirmed that slot 1 is a RecastGraph and slot 2 a Vector3,
			// which is why the reads below use the unchecked ToObject and ToVector3.
			if (count == 2 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(UnityEngine.Vector3)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				Pathfinding.Int2 o = obj.GetTileCoordinates(arg0);
				ToLua.PushValue(L, o);
				return 1;
			}
			else if (count == 4 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(int), typeof(LuaOut<int>), typeof(LuaOut<int>)))
			{
				// Slots 3 and 4 only have to pass the LuaOut<int> type check and are never read.
				// The two out values are pushed in parameter order, so the Lua call returns the
				// first out value and then the second.
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				int arg0 = (int)LuaDLL.lua_tonumber(L, 2);
				int arg1;
				int arg2;
				obj.GetTileCoordinates(arg0, out arg1, out arg2);
				LuaDLL.lua_pushinteger(L, arg1);
				LuaDLL.lua_pushinteger(L, arg2);
				return 2;
			}
			else
			{
				// Any other count or type mix lands here. For example, three arguments match
				// neither branch and raise a Lua error naming the method.
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Pathfinding.RecastGraph.GetTileCoordinates");
			}
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Exactly one argument, the graph, is accepted. The whole NavmeshTile array is pushed as a
	/// single Lua value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetTiles(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.RecastGraph.NavmeshTile[] o = obj.GetTiles();
			ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Overloads take either one IntRect or four integers; both paths push a single Bounds.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetTileBounds(System.IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 2 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(Pathfinding.IntRect)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				// The IntRect is read with ToObject and a cast only after CheckTypes has accepted
				// slot 2 as that type.
				Pathfinding.IntRect arg0 = (Pathfinding.IntRect)ToLua.ToObject(L, 2);
				UnityEngine.Bounds o = obj.GetTileBounds(arg0);
				ToLua.Push(L, o);
				return 1;
			}
			else if (count == 5 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(int), typeof(int), typeof(int), typeof(int)))
			{
				// Slots 2 to 5 map in order to the four int parameters, and each number is
				// truncated toward zero, so 1.5 becomes 1.
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				int arg0 = (int)LuaDLL.lua_tonumber(L, 2);
				int arg1 = (int)LuaDLL.lua_tonumber(L, 3);
				int arg2 = (int)LuaDLL.lua_tonumber(L, 4);
				int arg3 = (int)LuaDLL.lua_tonumber(L, 5);
				UnityEngine.Bounds o = obj.GetTileBounds(arg0, arg1, arg2, arg3);
				ToLua.Push(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Pathfinding.RecastGraph.GetTileBounds");
			}
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Forwards to the graph's OnDestroy and pushes nothing, so the Lua call returns no values.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnDestroy(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			obj.OnDestroy();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Both matrices are type-checked as Matrix4x4 at slots 2 and 3 and passed in that order.
	/// Swapping them in Lua swaps them in C#.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RelocateNodes(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			UnityEngine.Matrix4x4 arg0 = (UnityEngine.Matrix4x4)ToLua.CheckObject(L, 2, typeof(UnityEngine.Matrix4x4));
			UnityEngine.Matrix4x4 arg1 = (UnityEngine.Matrix4x4)ToLua.CheckObject(L, 3, typeof(UnityEngine.Matrix4x4));
			obj.RelocateNodes(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The callback can be given in two forms: a Lua function, which DelegateFactory wraps into a
	/// GraphNodeDelegateCancelable, or an object that already is such a delegate. lua_type on slot
	/// 2 picks the path.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetNodes(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.GraphNodeDelegateCancelable arg0 = null;
			LuaTypes funcType2 = LuaDLL.lua_type(L, 2);

			// A value that is not a function must pass CheckObject as the delegate type itself.
			if (funcType2 != LuaTypes.LUA_TFUNCTION)
			{
				arg0 = (Pathfinding.GraphNodeDelegateCancelable)ToLua.CheckObject(L, 2, typeof(Pathfinding.GraphNodeDelegateCancelable));
			}
			else
			{
				// The Lua function is captured as a LuaFunction and wrapped, so C# code can invoke
				// it like any delegate.
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				arg0 = DelegateFactory.CreateDelegate(typeof(Pathfinding.GraphNodeDelegateCancelable), func) as Pathfinding.GraphNodeDelegateCancelable;
			}

			// Nothing is pushed back, so the Lua call returns no values.
			obj.GetNodes(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes a TriangleMeshNode and a position. The node slot is type-checked, while the position
	/// is read with ToVector3 without a separate check. One Vector3 is pushed back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClosestPointOnNode(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.TriangleMeshNode arg0 = (Pathfinding.TriangleMeshNode)ToLua.CheckObject(L, 2, typeof(Pathfinding.TriangleMeshNode));
			UnityEngine.Vector3 arg1 = ToLua.ToVector3(L, 3);
			UnityEngine.Vector3 o = obj.ClosestPointOnNode(arg0, arg1);
			ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Reads the same inputs as ClosestPointOnNode and returns the boolean answer as a Lua boolean.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ContainsPoint(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.TriangleMeshNode arg0 = (Pathfinding.TriangleMeshNode)ToLua.CheckObject(L, 2, typeof(Pathfinding.TriangleMeshNode));
			UnityEngine.Vector3 arg1 = ToLua.ToVector3(L, 3);
			bool o = obj.ContainsPoint(arg0, arg1);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Only the graph instance is required, and nothing is pushed back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SnapForceBoundsToScene(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			obj.SnapForceBoundsToScene();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The Bounds comes from slot 2 through ToBounds. Slot 3 must already be a
	/// List&lt;ExtraMesh&gt; object, because CheckObject is applied with that exact generic type.
	/// The call pushes nothing.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetRecastMeshObjs(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			UnityEngine.Bounds arg0 = ToLua.ToBounds(L, 2);
			System.Collections.Generic.List<Pathfinding.Voxels.ExtraMesh> arg1 = (System.Collections.Generic.List<Pathfinding.Voxels.ExtraMesh>)ToLua.CheckObject(L, 3, typeof(System.Collections.Generic.List<Pathfinding.Voxels.ExtraMesh>));
			obj.GetRecastMeshObjs(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Returns the IntRect that the graph computes for the bounds, pushed as a value.
	/// GetTouchingTilesRound below differs only in which graph method it calls.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetTouchingTiles(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			UnityEngine.Bounds arg0 = ToLua.ToBounds(L, 2);
			Pathfinding.IntRect o = obj.GetTouchingTiles(arg0);
			ToLua.PushValue(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Same argument handling as GetTouchingTiles: exactly the graph and a Bounds, with one IntRect
	/// returned.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetTouchingTilesRound(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			UnityEngine.Bounds arg0 = ToLua.ToBounds(L, 2);
			Pathfinding.IntRect o = obj.GetTouchingTilesRound(arg0);
			ToLua.PushValue(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The GraphUpdateThreading result is pushed through ToLua's generic Push, giving one return
	/// value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CanUpdateAsync(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.GraphUpdateObject arg0 = (Pathfinding.GraphUpdateObject)ToLua.CheckObject(L, 2, typeof(Pathfinding.GraphUpdateObject));
			GraphUpdateThreading o = obj.CanUpdateAsync(arg0);
			ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Shares its argument checks with UpdateArea below: the graph and a GraphUpdateObject. The two
	/// are separate Lua entry points, and this wrapper imposes no order between them.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UpdateAreaInit(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.GraphUpdateObject arg0 = (Pathfinding.GraphUpdateObject)ToLua.CheckObject(L, 2, typeof(Pathfinding.GraphUpdateObject));
			obj.UpdateAreaInit(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes the same GraphUpdateObject check as UpdateAreaInit and returns no values.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UpdateArea(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.GraphUpdateObject arg0 = (Pathfinding.GraphUpdateObject)ToLua.CheckObject(L, 2, typeof(Pathfinding.GraphUpdateObject));
			obj.UpdateArea(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The tile must be a NavmeshTile object, such as an element of the array GetTiles pushes.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ConnectTileWithNeighbours(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.RecastGraph.NavmeshTile arg0 = (Pathfinding.RecastGraph.NavmeshTile)ToLua.CheckObject(L, 2, typeof(Pathfinding.RecastGraph.NavmeshTile));
			obj.ConnectTileWithNeighbours(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Same single-tile check as ConnectTileWithNeighbours; no values are returned.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RemoveConnectionsFromTile(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.RecastGraph.NavmeshTile arg0 = (Pathfinding.RecastGraph.NavmeshTile)ToLua.CheckObject(L, 2, typeof(Pathfinding.RecastGraph.NavmeshTile));
			obj.RemoveConnectionsFromTile(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The two tiles reach the graph in slot order, slot 2 first and slot 3 second. Reversing them
	/// in the script reverses them in the C# call.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RemoveConnectionsFromTo(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.RecastGraph.NavmeshTile arg0 = (Pathfinding.RecastGraph.NavmeshTile)ToLua.CheckObject(L, 2, typeof(Pathfinding.RecastGraph.NavmeshTile));
			Pathfinding.RecastGraph.NavmeshTile arg1 = (Pathfinding.RecastGraph.NavmeshTile)ToLua.CheckObject(L, 3, typeof(Pathfinding.RecastGraph.NavmeshTile));
			obj.RemoveConnectionsFromTo(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Three overloads are picked by count: 2, 3 or 4. Because the counts differ, at most one
	/// branch can match. The NNConstraint and GraphNode slots are read with ToObject only after
	/// CheckTypes has accepted them.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetNearest(System.IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 2 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(UnityEngine.Vector3)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				Pathfinding.NNInfo o = obj.GetNearest(arg0);
				// NNInfo is pushed as a value; every branch returns exactly one result.
				ToLua.PushValue(L, o);
				return 1;
			}
			else if (count == 3 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(UnityEngine.Vector3), typeof(Pathfinding.NNConstraint)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				Pathfinding.NNConstraint arg1 = (Pathfinding.NNConstraint)ToLua.ToObject(L, 3);
				Pathfinding.NNInfo o = obj.GetNearest(arg0, arg1);
				ToLua.PushValue(L, o);
				return 1;
			}
			else if (count == 4 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(UnityEngine.Vector3), typeof(Pathfinding.NNConstraint), typeof(Pathfinding.GraphNode)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				Pathfinding.NNConstraint arg1 = (Pathfinding.NNConstraint)ToLua.ToObject(L, 3);
				Pathfinding.GraphNode arg2 = (Pathfinding.GraphNode)ToLua.ToObject(L, 4);
				Pathfinding.NNInfo o = obj.GetNearest(arg0, arg1, arg2);
				ToLua.PushValue(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Pathfinding.RecastGraph.GetNearest");
			}
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Unlike GetNearest, this requires the constraint: exactly three arguments, with slot 3
	/// checked as an NNConstraint.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetNearestForce(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
			Pathfinding.NNConstraint arg1 = (Pathfinding.NNConstraint)ToLua.CheckObject(L, 3, typeof(Pathfinding.NNConstraint));
			Pathfinding.NNInfo o = obj.GetNearestForce(arg0, arg1);
			ToLua.PushValue(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Exactly three arguments, as in GetNearestForce. The resulting GraphNode is pushed with
	/// PushObject, the same call used to hand out the graph itself, so the script receives the node
	/// object.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PointOnNavmesh(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
			Pathfinding.NNConstraint arg1 = (Pathfinding.NNConstraint)ToLua.CheckObject(L, 3, typeof(Pathfinding.NNConstraint));
			Pathfinding.GraphNode o = obj.PointOnNavmesh(arg0, arg1);
			ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Needs exactly six arguments: the graph, a List&lt;GraphNode&gt;, two numbers truncated to
	/// int, and two List&lt;Vector3&gt; objects. Nothing is pushed, so any output has to be read
	/// from the list objects the caller passed in.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int BuildFunnelCorridor(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 6);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			System.Collections.Generic.List<Pathfinding.GraphNode> arg0 = (System.Collections.Generic.List<Pathfinding.GraphNode>)ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<Pathfinding.GraphNode>));
			int arg1 = (int)LuaDLL.luaL_checknumber(L, 3);
			int arg2 = (int)LuaDLL.luaL_checknumber(L, 4);
			System.Collections.Generic.List<UnityEngine.Vector3> arg3 = (System.Collections.Generic.List<UnityEngine.Vector3>)ToLua.CheckObject(L, 5, typeof(System.Collections.Generic.List<UnityEngine.Vector3>));
			System.Collections.Generic.List<UnityEngine.Vector3> arg4 = (System.Collections.Generic.List<UnityEngine.Vector3>)ToLua.CheckObject(L, 6, typeof(System.Collections.Generic.List<UnityEngine.Vector3>));
			obj.BuildFunnelCorridor(arg0, arg1, arg2, arg3, arg4);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Needs exactly five arguments: two GraphNode objects in slots 2 and 3 and two
	/// List&lt;Vector3&gt; objects in slots 4 and 5. The call returns no values.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddPortal(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 5);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.GraphNode arg0 = (Pathfinding.GraphNode)ToLua.CheckObject(L, 2, typeof(Pathfinding.GraphNode));
			Pathfinding.GraphNode arg1 = (Pathfinding.GraphNode)ToLua.CheckObject(L, 3, typeof(Pathfinding.GraphNode));
			System.Collections.Generic.List<UnityEngine.Vector3> arg2 = (System.Collections.Generic.List<UnityEngine.Vector3>)ToLua.CheckObject(L, 4, typeof(System.Collections.Generic.List<UnityEngine.Vector3>));
			System.Collections.Generic.List<UnityEngine.Vector3> arg3 = (System.Collections.Generic.List<UnityEngine.Vector3>)ToLua.CheckObject(L, 5, typeof(System.Collections.Generic.List<UnityEngine.Vector3>));
			obj.AddPortal(arg0, arg1, arg2, arg3);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Two overloads: one with no extra argument, and one with an OnScanStatus callback given
	/// either as a Lua function or as an existing delegate.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ScanInternal(System.IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 1 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				obj.ScanInternal();
				return 0;
			}
			else if (count == 2 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(OnScanStatus)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				OnScanStatus arg0 = null;
				LuaTypes funcType2 = LuaDLL.lua_type(L, 2);

				if (funcType2 != LuaTypes.LUA_TFUNCTION)
				{
					// ToObject is used instead of CheckObject because CheckTypes already accepted
					// slot 2 as an OnScanStatus.
					arg0 = (OnScanStatus)ToLua.ToObject(L, 2);
				}
				else
				{
					LuaFunction func = ToLua.ToLuaFunction(L, 2);
					// DelegateFactory wraps the Lua function in the OnScanStatus delegate type
					// that the graph method expects.
					arg0 = DelegateFactory.CreateDelegate(typeof(OnScanStatus), func) as OnScanStatus;
				}

				obj.ScanInternal(arg0);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Pathfinding.RecastGraph.ScanInternal");
			}
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// StartBatchTileUpdate and EndBatchTileUpdate are exposed as two independent calls. The
	/// wrapper keeps no state between them, so pairing them is left to the script.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StartBatchTileUpdate(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			obj.StartBatchTileUpdate();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes only the graph, like its start counterpart, and pushes nothing.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EndBatchTileUpdate(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			obj.EndBatchTileUpdate();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Two overloads, with 6 or 8 arguments. CheckObjectArray converts the slot holding Int3 values
	/// into a C# array, CheckNumberArray does the same for the integer array, and the last slot is
	/// read as a boolean.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReplaceTile(System.IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 6 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(int), typeof(int), typeof(Pathfinding.Int3[]), typeof(int[]), typeof(bool)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				int arg0 = (int)LuaDLL.lua_tonumber(L, 2);
				int arg1 = (int)LuaDLL.lua_tonumber(L, 3);
				Pathfinding.Int3[] arg2 = ToLua.CheckObjectArray<Pathfinding.Int3>(L, 4);
				int[] arg3 = ToLua.CheckNumberArray<int>(L, 5);
				// lua_toboolean follows Lua truthiness, but CheckTypes has already required a
				// boolean in slot 6.
				bool arg4 = LuaDLL.lua_toboolean(L, 6);
				obj.ReplaceTile(arg0, arg1, arg2, arg3, arg4);
				return 0;
			}
			else if (count == 8 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(int), typeof(int), typeof(int), typeof(int), typeof(Pathfinding.Int3[]), typeof(int[]), typeof(bool)))
			{
				// The 8-argument form adds two more integers in slots 4 and 5. This moves the
				// arrays to slots 6 and 7 and the flag to slot 8.
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				int arg0 = (int)LuaDLL.lua_tonumber(L, 2);
				int arg1 = (int)LuaDLL.lua_tonumber(L, 3);
				int arg2 = (int)LuaDLL.lua_tonumber(L, 4);
				int arg3 = (int)LuaDLL.lua_tonumber(L, 5);
				Pathfinding.Int3[] arg4 = ToLua.CheckObjectArray<Pathfinding.Int3>(L, 6);
				int[] arg5 = ToLua.CheckNumberArray<int>(L, 7);
				bool arg6 = LuaDLL.lua_toboolean(L, 8);
				obj.ReplaceTile(arg0, arg1, arg2, arg3, arg4, arg5, arg6);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Pathfinding.RecastGraph.ReplaceTile");
			}
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Four overloads, for counts 3 to 6. Counts 5 and 6 include an out GraphHitInfo. Slot 5 is
	/// only a placeholder for the LuaOut check and is never read, and the hit info is pushed after
	/// the boolean, so Lua receives two values.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Linecast(System.IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 3 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(UnityEngine.Vector3), typeof(UnityEngine.Vector3)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				UnityEngine.Vector3 arg1 = ToLua.ToVector3(L, 3);
				bool o = obj.Linecast(arg0, arg1);
				LuaDLL.lua_pushboolean(L, o);
				return 1;
			}
			else if (count == 4 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(UnityEngine.Vector3), typeof(UnityEngine.Vector3), typeof(Pathfinding.GraphNode)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				UnityEngine.Vector3 arg1 = ToLua.ToVector3(L, 3);
				Pathfinding.GraphNode arg2 = (Pathfinding.GraphNode)ToLua.ToObject(L, 4);
				bool o = obj.Linecast(arg0, arg1, arg2);
				LuaDLL.lua_pushboolean(L, o);
				return 1;
			}
			else if (count == 5 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(UnityEngine.Vector3), typeof(UnityEngine.Vector3), typeof(Pathfinding.GraphNode), typeof(LuaOut<Pathfinding.GraphHitInfo>)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				UnityEngine.Vector3 arg1 = ToLua.ToVector3(L, 3);
				Pathfinding.GraphNode arg2 = (Pathfinding.GraphNode)ToLua.ToObject(L, 4);
				Pathfinding.GraphHitInfo arg3;
				bool o = obj.Linecast(arg0, arg1, arg2, out arg3);
				LuaDLL.lua_pushboolean(L, o);
				ToLua.PushValue(L, arg3);
				return 2;
			}
			else if (count == 6 && TypeChecker.CheckTypes(L, 1, typeof(Pathfinding.RecastGraph), typeof(UnityEngine.Vector3), typeof(UnityEngine.Vector3), typeof(Pathfinding.GraphNode), typeof(LuaOut<Pathfinding.GraphHitInfo>), typeof(System.Collections.Generic.List<Pathfinding.GraphNode>)))
			{
				Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.ToObject(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				UnityEngine.Vector3 arg1 = ToLua.ToVector3(L, 3);
				Pathfinding.GraphNode arg2 = (Pathfinding.GraphNode)ToLua.ToObject(L, 4);
				Pathfinding.GraphHitInfo arg3;
				// Slot 6 carries the GraphNode list. Slot 5 is skipped because it stands for the
				// out parameter.
				System.Collections.Generic.List<Pathfinding.GraphNode> arg5 = (System.Collections.Generic.List<Pathfinding.GraphNode>)ToLua.ToObject(L, 6);
				bool o = obj.Linecast(arg0, arg1, arg2, out arg3, arg5);
				LuaDLL.lua_pushboolean(L, o);
				ToLua.PushValue(L, arg3);
				return 2;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Pathfinding.RecastGraph.Linecast");
			}
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// luaL_checkboolean requires an actual boolean in slot 2, so passing nil or a number raises an
	/// error before the graph is called.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnDrawGizmos(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.OnDrawGizmos(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The four serialization callbacks share one shape: the graph plus a GraphSerializationContext
	/// object, with no return values.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SerializeSettings(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.Serialization.GraphSerializationContext arg0 = (Pathfinding.Serialization.GraphSerializationContext)ToLua.CheckObject(L, 2, typeof(Pathfinding.Serialization.GraphSerializationContext));
			obj.SerializeSettings(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The context is type-checked exactly as in SerializeSettings before it is handed to the
	/// graph.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DeserializeSettings(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.Serialization.GraphSerializationContext arg0 = (Pathfinding.Serialization.GraphSerializationContext)ToLua.CheckObject(L, 2, typeof(Pathfinding.Serialization.GraphSerializationContext));
			obj.DeserializeSettings(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Same argument rules as the settings pair: two arguments, with the second checked as a
	/// GraphSerializationContext.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SerializeExtraInfo(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.Serialization.GraphSerializationContext arg0 = (Pathfinding.Serialization.GraphSerializationContext)ToLua.CheckObject(L, 2, typeof(Pathfinding.Serialization.GraphSerializationContext));
			obj.SerializeExtraInfo(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Mirrors SerializeExtraInfo with the same two-argument check; nothing is pushed.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DeserializeExtraInfo(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)ToLua.CheckObject(L, 1, typeof(Pathfinding.RecastGraph));
			Pathfinding.Serialization.GraphSerializationContext arg0 = (Pathfinding.Serialization.GraphSerializationContext)ToLua.CheckObject(L, 2, typeof(Pathfinding.Serialization.GraphSerializationContext));
			obj.DeserializeExtraInfo(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Getters keep o outside the try, so the catch can tell a nil receiver from other faults. If
	/// slot 1 is nil, o stays null, the cast of null succeeds, reading obj.dynamic throws
	/// NullReferenceException, and the catch reports "attempt to index dynamic on a nil value". A
	/// receiver of another type fails the cast instead, and that exception's message is passed on.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_dynamic(System.IntPtr L)
	{
		object o = null;

		try
		{
			// ToObject performs no type check, so the cast on the next line is what rejects a
			// wrong receiver.
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.dynamic;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index dynamic on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Float fields are widened to double by lua_pushnumber. For example, 0.5f reads back in Lua as
	/// exactly 0.5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_characterRadius(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.characterRadius;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index characterRadius on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Same nil-receiver handling as get_dynamic; the float is pushed as a Lua number.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_contourMaxError(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.contourMaxError;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index contourMaxError on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Returns the float field as one Lua number. A nil receiver yields the indexing message naming
	/// cellSize.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_cellSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.cellSize;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index cellSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The float field is widened to double and pushed, with the same error split as the other
	/// getters.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_cellHeight(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.cellHeight;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index cellHeight on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// One Lua number is pushed. The catch names walkableHeight when the receiver was nil.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_walkableHeight(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.walkableHeight;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index walkableHeight on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Pushes the float field as a number, with the same nil-receiver check as the other getters.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_walkableClimb(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.walkableClimb;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index walkableClimb on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Returns the float field as a Lua number; any other failure forwards the exception's own
	/// message.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_maxSlope(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.maxSlope;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index maxSlope on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The float field is pushed widened to double, giving one return value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_maxEdgeLength(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.maxEdgeLength;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index maxEdgeLength on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The float value is pushed as one Lua number, with the shared nil-receiver message pattern.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_minRegionSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.minRegionSize;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index minRegionSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Integer fields use lua_pushinteger, so the script sees a whole number rather than a float.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_editorTileSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int ret = obj.editorTileSize;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index editorTileSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Pushes the int field with lua_pushinteger, with the same catch behaviour as
	/// get_editorTileSize.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_tileSizeX(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int ret = obj.tileSizeX;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tileSizeX on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The int field is pushed as a Lua integer, giving one return value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_tileSizeZ(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int ret = obj.tileSizeZ;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tileSizeZ on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Boolean fields use lua_pushboolean, so Lua receives true or false rather than a number.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_nearestSearchOnlyXZ(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.nearestSearchOnlyXZ;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index nearestSearchOnlyXZ on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Pushes the bool field as a Lua boolean, with the same nil-receiver handling.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_useTiles(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.useTiles;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index useTiles on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Returns the bool field as one Lua boolean.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_scanEmptyGraph(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.scanEmptyGraph;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index scanEmptyGraph on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The RelevantGraphSurfaceMode enum value is pushed through ToLua's generic Push for that
	/// type.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_relevantGraphSurfaceMode(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			Pathfinding.RecastGraph.RelevantGraphSurfaceMode ret = obj.relevantGraphSurfaceMode;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index relevantGraphSurfaceMode on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Pushes the bool field as a Lua boolean; a nil receiver is reported by field name.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_rasterizeColliders(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.rasterizeColliders;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index rasterizeColliders on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The bool field is pushed as a Lua boolean, giving one return value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_rasterizeMeshes(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.rasterizeMeshes;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index rasterizeMeshes on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Returns the bool field as a Lua boolean, with the shared catch pattern.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_rasterizeTerrain(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.rasterizeTerrain;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index rasterizeTerrain on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Pushes the bool field as a Lua boolean, with the same error split as the other getters.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_rasterizeTrees(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.rasterizeTrees;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index rasterizeTrees on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The float field is widened to double and pushed as one number.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_colliderRasterizeDetail(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float ret = obj.colliderRasterizeDetail;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index colliderRasterizeDetail on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The Vector3 field is pushed with ToLua.Push, giving a single Lua value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_forcedBoundsCenter(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			UnityEngine.Vector3 ret = obj.forcedBoundsCenter;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index forcedBoundsCenter on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Pushes the Vector3 field through ToLua.Push, the same conversion get_forcedBoundsCenter
	/// uses.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_forcedBoundsSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			UnityEngine.Vector3 ret = obj.forcedBoundsSize;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index forcedBoundsSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// LayerMask has its own push helper, PushLayerMask, which set_mask below pairs with
	/// ToLayerMask.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mask(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			UnityEngine.LayerMask ret = obj.mask;
			ToLua.PushLayerMask(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index mask on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The List&lt;string&gt; is pushed with PushObject, the same call the constructor uses for the
	/// graph.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_tagMask(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			System.Collections.Generic.List<string> ret = obj.tagMask;
			ToLua.PushObject(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tagMask on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Pushes the bool field as a Lua boolean.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_showMeshOutline(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.showMeshOutline;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index showMeshOutline on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Returns the bool field as one Lua boolean, with the shared nil-receiver message.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_showNodeConnections(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool ret = obj.showNodeConnections;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index showNodeConnections on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The int field is pushed with lua_pushinteger.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_terrainSampleSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int ret = obj.terrainSampleSize;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index terrainSampleSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Pushes the int field as a Lua integer.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_tileXCount(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int ret = obj.tileXCount;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tileXCount on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Returns the int field as a Lua integer, with the same catch behaviour as get_tileXCount.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_tileZCount(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int ret = obj.tileZCount;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tileZCount on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// This is the only getter without a setter partner; the Bounds value is pushed with
	/// ToLua.Push.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_forcedBounds(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			UnityEngine.Bounds ret = obj.forcedBounds;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index forcedBounds on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Setters mirror the getters' nil handling. The new value is read with a checking call, so a
	/// wrong type raises an error before the field changes. With a nil receiver, that check on slot
	/// 2 runs first, and if it passes, the assignment throws and the catch reports the nil message.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_dynamic(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.dynamic = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index dynamic on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The double from Lua is narrowed to float. For example, 0.1 becomes the nearest float, about
	/// 0.100000001, so reading it back does not give exactly 0.1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_characterRadius(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.characterRadius = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index characterRadius on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// luaL_checknumber rejects a value that is not a number before the float field is written.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_contourMaxError(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.contourMaxError = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index contourMaxError on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The value is narrowed to float before it is stored, as in set_characterRadius.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_cellSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.cellSize = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index cellSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Checks slot 2 as a number, narrows it to float and stores it; no values are returned.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_cellHeight(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.cellHeight = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index cellHeight on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The number is converted to float before assignment, so any double precision beyond float is
	/// lost.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_walkableHeight(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.walkableHeight = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index walkableHeight on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Uses the same number check and float narrowing as the other float setters.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_walkableClimb(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.walkableClimb = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index walkableClimb on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Slot 2 must be a number; the value is narrowed to float before the field is written.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_maxSlope(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.maxSlope = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index maxSlope on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Applies the number check and float narrowing shared by the float setters.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_maxEdgeLength(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.maxEdgeLength = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index maxEdgeLength on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The float narrowing applies here too, so a value like 0.1 is stored as the nearest float.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_minRegionSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.minRegionSize = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index minRegionSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The cast to int truncates toward zero: 32.7 stores 32 and -1.5 stores -1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_editorTileSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.editorTileSize = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index editorTileSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Truncates the checked number to int before storing it, as set_editorTileSize does.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_tileSizeX(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.tileSizeX = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tileSizeX on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The number in slot 2 is checked and then cut to an int toward zero.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_tileSizeZ(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.tileSizeZ = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tileSizeZ on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// luaL_checkboolean requires an actual boolean, so assigning nil or 0 raises an error instead
	/// of storing false.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_nearestSearchOnlyXZ(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.nearestSearchOnlyXZ = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index nearestSearchOnlyXZ on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Takes only a boolean, as in set_nearestSearchOnlyXZ, and pushes nothing.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_useTiles(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.useTiles = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index useTiles on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Slot 2 must hold a boolean before the field is written.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_scanEmptyGraph(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.scanEmptyGraph = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index scanEmptyGraph on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The enum value is taken from slot 2 through CheckObject with the RelevantGraphSurfaceMode
	/// type, so a value of another type is rejected.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_relevantGraphSurfaceMode(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			Pathfinding.RecastGraph.RelevantGraphSurfaceMode arg0 = (Pathfinding.RecastGraph.RelevantGraphSurfaceMode)ToLua.CheckObject(L, 2, typeof(Pathfinding.RecastGraph.RelevantGraphSurfaceMode));
			obj.relevantGraphSurfaceMode = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index relevantGraphSurfaceMode on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Requires a boolean in slot 2 before the field is written.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_rasterizeColliders(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.rasterizeColliders = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index rasterizeColliders on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Uses the same strict boolean check as the other bool setters.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_rasterizeMeshes(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.rasterizeMeshes = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index rasterizeMeshes on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Slot 2 must be an actual boolean, or the assignment is rejected with an error.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_rasterizeTerrain(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.rasterizeTerrain = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index rasterizeTerrain on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// A boolean is required in slot 2 before the field changes.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_rasterizeTrees(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.rasterizeTrees = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index rasterizeTrees on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The number is checked and narrowed to float before assignment.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_colliderRasterizeDetail(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.colliderRasterizeDetail = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index colliderRasterizeDetail on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The position is read with ToVector3, with no separate type check on slot 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_forcedBoundsCenter(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
			obj.forcedBoundsCenter = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index forcedBoundsCenter on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Reads slot 2 with ToVector3, as set_forcedBoundsCenter does, and stores it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_forcedBoundsSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
			obj.forcedBoundsSize = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index forcedBoundsSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// ToLayerMask converts slot 2 to a LayerMask, matching the PushLayerMask used by get_mask.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mask(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			UnityEngine.LayerMask arg0 = ToLua.ToLayerMask(L, 2);
			obj.mask = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index mask on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Slot 2 must be a List&lt;string&gt; object. Because List is a reference type, the field then
	/// refers to the same list object the script passed.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_tagMask(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			System.Collections.Generic.List<string> arg0 = (System.Collections.Generic.List<string>)ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<string>));
			obj.tagMask = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tagMask on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Requires an actual boolean in slot 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_showMeshOutline(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.showMeshOutline = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index showMeshOutline on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// A boolean is required in slot 2 before the field is written.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_showNodeConnections(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.showNodeConnections = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index showNodeConnections on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// The checked number is truncated toward zero before it is stored in the int field.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_terrainSampleSize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.terrainSampleSize = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index terrainSampleSize on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Converts the checked number to int by truncation before assignment.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_tileXCount(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.tileXCount = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tileXCount on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Same integer conversion as set_tileXCount: 7.9 stores 7.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_tileZCount(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pathfinding.RecastGraph obj = (Pathfinding.RecastGraph)o;
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.tileZCount = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tileZCount on a nil value" : e.Message);
		}
	}
}
