using System.Collections.Generic;
using LuaInterface;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// The Lua bindings through scripts run by the real LuaState: the RecastGraph wrap that LuaBinder
/// registers, LuaBehaviour and LuaEventListener, and LuaHelper.
/// </summary>
public class LuaBindingTests : EngineTest
{
	readonly LuaState lua = new LuaState();

	public LuaBindingTests()
	{
		LuaBinder.Bind(lua);
		Lua.luaState = lua;
		Lua.initialized = true;
	}

	public override void Dispose()
	{
		base.Dispose();
		Lua.initialized = false;
		Lua.luaState = null;
		lua.Dispose();
	}

	// A 20 x 10 floor at y 0 in tiles of 40 cells of 0.25: two tiles along x, two triangles each.
	const string Graph = @"
		g = Pathfinding.RecastGraph.New()
		g.cellSize = 0.25
		g.useTiles = true
		g.editorTileSize = 40
		g.forcedBoundsCenter = { x = 10, y = 1, z = 5 }
		g.forcedBoundsSize = { x = 20, y = 2, z = 10 }
		local scans = 0
		g:ScanInternal(function(p) scans = scans + 1 lastProgress = p end)
		assert(scans == 2 and g.tileXCount == 2 and g.tileZCount == 1)
		function near(v, x, y, z) return math.abs(v.x - x) < 1e-4 and math.abs(v.y - y) < 1e-4 and math.abs(v.z - z) < 1e-4 end
	";

	[Fact]
	public void RecastGraphFieldsConstantsAndTilesFromLua()
	{
		object[] r = lua.DoString(Graph + @"
			assert(g.cellSize == 0.25 and g.useTiles == true and g.editorTileSize == 40)
			g.useTiles = false
			assert(g.useTiles == false)
			assert(near(g.forcedBoundsCenter, 10, 1, 5) and near(g.forcedBounds.size, 20, 2, 10))
			assert(Pathfinding.RecastGraph.VertexIndexMask == 1048575 and g.TileIndexMask == 2047)
			local ref = (1 << g.TileIndexOffset) | 2
			assert(g:GetTileIndex(ref) == 1 and g:GetVertexArrayIndex(ref) == 2)
			local x, z = g:GetTileCoordinates(1, nil, nil)
			assert(x == 1 and z == 0)
			local b = g:GetTileBounds(1, 0, 1, 1)
			assert(near(b.center, 15, 1, 5) and near(b.size, 10, 2, 10))
			return g:GetVertex(ref), g:GetTileCoordinates({ x = 15, y = 0, z = 3 }), g:GetTouchingTiles({ center = { x = 9, y = 0, z = 5 }, size = { x = 4, y = 1, z = 1 } }), lastProgress");

		Int3 vertex = (Int3)r[0];
		Assert.Equal((20000, 0, 10000), (vertex.x, vertex.y, vertex.z));
		Assert.Equal((1, 0), (((Int2)r[1]).x, ((Int2)r[1]).y));
		Assert.Equal((0, 0, 1, 0), (((IntRect)r[2]).xmin, ((IntRect)r[2]).ymin, ((IntRect)r[2]).xmax, ((IntRect)r[2]).ymax));
		Assert.Equal(1f, ((Progress)r[3]).progress);
	}

	[Fact]
	public void RecastGraphQueriesWithVectorsConstraintsAndDelegates()
	{
		lua["walkable"] = new NNConstraint();
		lua["blocked"] = new NNConstraint { walkable = false };
		var trace = new List<GraphNode>();
		lua["trace"] = trace;
		object[] r = lua.DoString(Graph + @"
			local nodes, seen = {}, 0
			g:GetNodes(function(n) nodes[#nodes + 1] = n return true end)
			g:GetNodes(function(n) seen = seen + 1 return seen < 3 end)
			assert(#nodes == 4 and seen == 3)
			assert(g:ContainsPoint(nodes[1], { x = 8, y = 0, z = 2 }) and not g:ContainsPoint(nodes[1], { x = 2, y = 0, z = 8 }))
			assert(near(g:ClosestPointOnNode(nodes[1], { x = 2, y = 5, z = 8 }), 5, 0, 5))
			assert(g:PointOnNavmesh({ x = 2, y = 0, z = 8 }, walkable) == nodes[2])
			assert(g:PointOnNavmesh({ x = 25, y = 0, z = 8 }, walkable) == nil and g:PointOnNavmesh({ x = 2, y = 0, z = 8 }, blocked) == nil)
			assert(g:Linecast({ x = 5, y = 0, z = 5 }, { x = 15, y = 0, z = 5 }) == false)
			local hit, info = g:Linecast({ x = 5, y = 0, z = 5 }, { x = 30, y = 0, z = 5 }, nil, nil)
			assert(hit)
			g:Linecast({ x = 1, y = 0, z = 1 }, { x = 19, y = 0, z = 1 }, nil, nil, trace)
			return g:GetNearest({ x = 25, y = 3, z = 5 }), g:GetNearest({ x = 25, y = 3, z = 5 }, walkable, nil), g:GetNearestForce({ x = 1, y = 0, z = 1 }, blocked), info, nodes[3]");

		NNInfo nearest = (NNInfo)r[0];
		Assert.Equal(new Vector3(20f, 0f, 5f), nearest.clampedPosition);
		Assert.Equal(r[4], nearest.node);
		Assert.Equal(nearest.node, ((NNInfo)r[1]).node);
		Assert.Null(((NNInfo)r[2]).node);
		Assert.Equal(new Vector3(20f, 0f, 5f), ((GraphHitInfo)r[3]).point);
		Assert.Equal(3, trace.Count);
		Assert.Equal(r[4], trace[2]);
	}

	[Fact]
	public void RecastGraphWrongArgumentsRaiseLuaErrors()
	{
		object[] r = lua.DoString(Graph + @"
			local function err(f, ...) local ok, e = pcall(f, ...) assert(not ok) return e end
			return err(Pathfinding.RecastGraph.New, 1), err(function() g.cellSize = 'big' end), err(g.GetNearest, g, { x = 0, y = 0, z = 0 }, 'x'),
				err(g.GetTileIndex, g), err(g.GetNodes, g, function() error('stop at the first node') end), g.cellSize");

		Assert.Contains("invalid arguments to ctor method: Pathfinding.RecastGraph.New", (string)r[0]);
		Assert.Contains("number expected", (string)r[1]);
		Assert.Contains("invalid arguments to method: Pathfinding.RecastGraph.GetNearest", (string)r[2]);
		Assert.Contains("no overload for method takes '1' arguments", (string)r[3]);
		Assert.Contains("stop at the first node", (string)r[4]);
		Assert.Equal(0.25, r[5]);
	}

	[Fact]
	public void LuaBehaviourForwardsMessagesToTheTableNamedAfterItsObject()
	{
		lua.DoString(@"
			UIShop = { calls = {} }
			function UIShop.Awake(go) table.insert(UIShop.calls, 'Awake ' .. tostring(go)) end
			function UIShop.Start() table.insert(UIShop.calls, 'Start') end
			function UIShop.OnClick(go) table.insert(UIShop.calls, 'OnClick ' .. tostring(go)) end");
		Lua.initialized = false;
		Object.DestroyImmediate(new GameObject("UI_Shop").AddComponent<LuaBehaviour>().gameObject);
		Lua.initialized = true;
		GameObject clone = new GameObject("UI_Shop(Clone)");
		clone.AddComponent<LuaBehaviour>();
		EngineHost.Frame();
		clone.SendMessage("OnClick");
		clone.SendMessage("OnClickEvent", new GameObject("Buy"));
		GameObject shop = new GameObject("UIShop");
		shop.AddComponent<LuaBehaviour>();
		EngineHost.Frame();

		object[] r = lua.DoString("return table.concat(UIShop.calls, ', '), UIShop.transform, UIShop.gameObject");
		Assert.Equal("Awake UI_Shop(Clone) (UnityEngine.GameObject), Start, OnClick nil, OnClick Buy (UnityEngine.GameObject), Awake UIShop (UnityEngine.GameObject), Start", r[0]);
		Assert.Same(shop.transform, r[1]);
		Assert.Same(shop, r[2]);
	}

	[Fact]
	public void LuaEventListenerCallsTheLastFunctionAddedForEachKeyWithSelf()
	{
		object[] r = lua.DoString(@"
			events, args = {}, {}
			local function on(name) return function(self, arg) table.insert(events, name .. ' ' .. self.id) args[name] = arg end end
			return { id = 'npc' }, on('Start'), on('OnEnable'), on('OnDisable'), on('OnDestroy'), on('TriggerEnter'), on('TriggerExit'), on('Buy'), on('Buy again')");
		GameObject npc = new GameObject("Npc");
		LuaEventListener listener = npc.AddComponent<LuaEventListener>();
		listener.self = r[0];
		string[] keys = { "Start", "OnEnable", "OnDisable", "OnDestroy", "TriggerEnter", "TriggerExit", "Buy", "Buy" };
		for (int i = 0; i < keys.Length; i++) listener.AddListener(keys[i], (LuaFunction)r[i + 1]);
		Collider wall = new GameObject("Wall").AddComponent<Collider>();
		EngineHost.Frame();
		npc.SetActive(false);
		npc.SetActive(true);
		npc.SendMessage("OnTriggerEnter", wall);
		npc.SendMessage("OnTriggerExit", wall);
		listener.OnEvent("Buy");
		listener.OnEvent("Sell");
		Object.Destroy(npc);
		EngineHost.Frame();

		r = lua.DoString("return table.concat(events, ', '), args.TriggerEnter, args.TriggerExit");
		Assert.Equal("Start npc, OnDisable npc, OnEnable npc, TriggerEnter npc, TriggerExit npc, Buy again npc, OnDisable npc, OnDestroy npc", r[0]);
		// The event's arguments come after self as one array.
		Assert.Equal(new object[] { wall }, r[1]);
		Assert.Equal(new object[] { wall }, r[2]);
	}
}
