/*
 * Drives the Lua bindings through scripts run on a LuaState that the constructor binds with
 * LuaBinder and installs as Lua.luaState, with Lua.initialized set, so the components and helpers
 * reached from Lua use that same state. Each test runs a chunk of Lua, several of them after the
 * shared Graph script, and hands C# objects in through the state's indexer. It steps the engine
 * with EngineHost frames where behaviour messages, paths or tweens need time. It then checks both
 * the Lua asserts inside the chunk, which fail the DoString call, and the values the chunk
 * returns. Dispose shuts the engine down through the base class before it clears the Lua flags and
 * disposes the state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LuaInterface;
using Newtonsoft.Json;
using Pathfinding;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using WellFired;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The Lua bindings through scripts run by the real LuaState: the RecastGraph wrap that LuaBinder
/// registers, LuaBehaviour and LuaEventListener, and LuaHelper.
/// </summary>
public class LuaBindingTests : EngineTest
{
	/// <summary>
	/// xUnit builds a new instance of the test class for each test, so each test gets its own state
	/// and no Lua globals carry over between tests.
	/// </summary>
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
		// Tiles are 40 cells of 0.25, so 10 units wide. Tile 1 spans x 10 to 20, so its bounds
		// centre on (15, 1, 5) with size (10, 2, 10), and the point at x 15 falls in tile (1, 0).
		// A box from x 7 to 11 touches tiles 0 and 1, which gives the IntRect (0, 0, 1, 0) checked
		// below.
		object[] r = lua.DoString(Graph + @"
			assert(g.cellSize == 0.25 and g.useTiles == true and g.editorTileSize == 40)
			assert(near(g.forcedBoundsCenter, 10, 1, 5) and near(g.forcedBounds.size, 20, 2, 10))
			assert(Pathfinding.RecastGraph.VertexIndexMask == 1048575 and g.TileIndexMask == 2047)
			local ref = (1 << g.TileIndexOffset) | 2
			assert(g:GetTileIndex(ref) == 1 and g:GetVertexArrayIndex(ref) == 2)
			local x, z = g:GetTileCoordinates(1, nil, nil)
			assert(x == 1 and z == 0)
			local b = g:GetTileBounds(1, 0, 1, 1)
			assert(near(b.center, 15, 1, 5) and near(b.size, 10, 2, 10))
			return g:GetVertex(ref), g:GetTileCoordinates({ x = 15, y = 0, z = 3 }), g:GetTouchingTiles({ center = { x = 9, y = 0, z = 5 }, size = { x = 4, y = 1, z = 1 } }), lastProgress");

		// Int3 keeps coordinates multiplied by 1000, so this vertex is the far corner (20, 0, 10)
		// of the floor.
		Int3 vertex = (Int3)r[0];
		Assert.Equal((20000, 0, 10000), (vertex.x, vertex.y, vertex.z));
		Assert.Equal((1, 0), (((Int2)r[1]).x, ((Int2)r[1]).y));
		Assert.Equal((0, 0, 1, 0), (((IntRect)r[2]).xmin, ((IntRect)r[2]).ymin, ((IntRect)r[2]).xmax, ((IntRect)r[2]).ymax));
		// The progress callback ran twice during the scan, and the last value it got reports the
		// scan as complete.
		Assert.Equal(1f, ((Progress)r[3]).progress);
	}

	[Fact]
	public void RecastGraphQueriesWithVectorsConstraintsAndDelegates()
	{
		// A default NNConstraint accepts the floor's nodes; one with walkable false rejects them,
		// so GetNearestForce with it is expected to find no node.
		lua["walkable"] = new NNConstraint();
		lua["blocked"] = new NNConstraint { walkable = false };
		// Lua holds this same list object, so the nodes that Linecast adds from the script are
		// counted here.
		var trace = new List<GraphNode>();
		lua["trace"] = trace;
		// GetNodes stops as soon as the callback returns false, so the second walk sees three
		// nodes: its third call returns false. A point at x 25 lies outside the 20-wide floor, so
		// the nearest position is clamped to the edge at (20, 0, 5), and the line from x 5 to x 30
		// reports its hit at that same point.
		object[] r = lua.DoString(Graph + @"
			local nodes, seen = {}, 0
			g:GetNodes(function(n) nodes[#nodes + 1] = n return true end)
			g:GetNodes(function(n) seen = seen + 1 return seen < 3 end)
			assert(#nodes == 4 and seen == 3)
			assert(g:ContainsPoint(nodes[1], { x = 8, y = 0, z = 2 }))
			assert(near(g:ClosestPointOnNode(nodes[1], { x = 2, y = 5, z = 8 }), 5, 0, 5))
			assert(g:PointOnNavmesh({ x = 2, y = 0, z = 8 }, walkable) == nodes[2])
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
		// The line along z 1 from x 1 to x 19 crosses three nodes and ends in the one the script
		// returned as nodes[3].
		Assert.Equal(3, trace.Count);
		Assert.Equal(r[4], trace[2]);
	}

	[Fact]
	public void RecastGraphWrongArgumentsRaiseLuaErrors()
	{
		// Each err call runs a bad call under pcall and returns its message. The bad calls are a
		// constructor given an argument, a string assigned to a number field, a string passed
		// where a constraint goes, a method called without its index, and a Lua error raised
		// inside the GetNodes callback, which reaches the caller with its text.
		object[] r = lua.DoString(Graph + @"
			local function err(f, ...) local ok, e = pcall(f, ...) assert(not ok) return e end
			return err(Pathfinding.RecastGraph.New, 1), err(function() g.cellSize = 'big' end), err(g.GetNearest, g, { x = 0, y = 0, z = 0 }, 'x'),
				err(g.GetTileIndex, g), err(g.GetNodes, g, function() error('stop at the first node') end), g.cellSize");

		Assert.Contains("invalid arguments to ctor method: Pathfinding.RecastGraph.New", (string)r[0]);
		Assert.Contains("number expected", (string)r[1]);
		Assert.Contains("invalid arguments to method: Pathfinding.RecastGraph.GetNearest", (string)r[2]);
		Assert.Contains("no overload for method takes '1' arguments", (string)r[3]);
		Assert.Contains("stop at the first node", (string)r[4]);
		// The rejected assignment leaves cellSize at 0.25; Lua numbers come back to C# as double.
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
		// The first LuaBehaviour is created and destroyed while Lua.initialized is false, and the
		// expected call list holds no Awake for it, only the clone's.
		Lua.initialized = false;
		Object.DestroyImmediate(new GameObject("UI_Shop").AddComponent<LuaBehaviour>().gameObject);
		Lua.initialized = true;
		// The clone's name still leads to the UIShop table: the expected calls show the underscore
		// and the (Clone) suffix left out of the table's name.
		GameObject clone = new GameObject("UI_Shop(Clone)");
		clone.AddComponent<LuaBehaviour>();
		EngineHost.Frame();
		// OnClick sent without an argument reaches Lua with nil, and OnClickEvent reaches
		// UIShop.OnClick with the GameObject it was sent.
		clone.SendMessage("OnClick");
		clone.SendMessage("OnClickEvent", new GameObject("Buy"));

		// UIShop.transform and UIShop.gameObject are expected to point to the clone's transform
		// and GameObject.
		object[] r = lua.DoString("return table.concat(UIShop.calls, ', '), UIShop.transform, UIShop.gameObject");
		Assert.Equal("Awake UI_Shop(Clone) (UnityEngine.GameObject), Start, OnClick nil, OnClick Buy (UnityEngine.GameObject)", r[0]);
		Assert.Same(clone.transform, r[1]);
		Assert.Same(clone, r[2]);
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
		// Buy is added twice, and only the second function, 'Buy again', is expected to run. The
		// expected list has no OnEnable before Start, because the component was enabled before any
		// listener was added.
		string[] keys = { "Start", "OnEnable", "OnDisable", "OnDestroy", "TriggerEnter", "TriggerExit", "Buy", "Buy" };
		for (int i = 0; i < keys.Length; i++) listener.AddListener(keys[i], (LuaFunction)r[i + 1]);
		Collider wall = new GameObject("Wall").AddComponent<Collider>();
		EngineHost.Frame();
		npc.SetActive(false);
		npc.SetActive(true);
		npc.SendMessage("OnTriggerEnter", wall);
		npc.SendMessage("OnTriggerExit", wall);
		// Sell has no listener, so it adds nothing to events.
		listener.OnEvent("Buy");
		listener.OnEvent("Sell");
		// Destroying the active object is expected to give OnDisable and then OnDestroy once the
		// next frame has run.
		Object.Destroy(npc);
		EngineHost.Frame();

		r = lua.DoString("return table.concat(events, ', '), args.TriggerEnter");
		Assert.Equal("Start npc, OnDisable npc, OnEnable npc, TriggerEnter npc, TriggerExit npc, Buy again npc, OnDisable npc, OnDestroy npc", r[0]);
		// The trigger handlers pass the collider on to Lua as the argument.
		Assert.Same(wall, r[1]);
	}

	[Fact]
	public void LuaHelperDefinesStringsAndValues()
	{
		lua["date"] = new DateTime(2018, 8, 2);
		lua["curve"] = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(2.5f, 1f));
		// GetLayerDistances takes layer and distance pairs: layer 8 gets 50 and layer 9 gets 120,
		// while the trailing 10 has no distance and stays 0 in the array of 32 layers.
		// GetUnicodeString is expected to read the bytes h, 0, i, 0 as 'hi', and é encodes to the
		// two UTF-8 bytes C3 A9.
		object[] r = lua.DoString(@"
			local H = LuaHelper
			assert(H.CheckDefine('TW') and not H.CheckDefine('CN'))
			H.AddDefine('CN') assert(H.CheckDefine('CN'))
			H.RemoveDefine('CN') assert(not H.CheckDefine('CN'))
			assert(H.CheckApkMethodVer(20180802) and not H.CheckApkMethodVer(20180801))
			assert(H.CheckApkMethodVerNew(20180802) and not H.CheckApkMethodVerNew(20180803))
			assert(H.StringTrim(' \tgold \n') == 'gold' and H.StringReplace('a-b-c', '-', '+') == 'a+b+c')
			assert(H.GetMoneyString(1234567) == '1,234,567' and H.GetMoneyString(0) == '0')
			assert(H.GetUnicodeString('h\0i\0') == 'hi' and H.ToUTF8Bytes('\u{E9}') == '\xC3\xA9')
			assert(H.MD5('abc') == '900150983CD24FB0D6963F7D28E17F72')
			assert(H.EscapeURL('a b&c') == 'a%20b%26c')
			assert(H.GetBuildVer() == 192 and H.DayOfWeek(date) == 4 and H.GetAnimationCurveLastTime(curve) == 2.5)
			return H.GetType('LuaHelper'), H.GetLayerDistances(8, 50, 9, 120, 10), H.ToArray({ x = 1, y = 2, z = 3 }, { x = 4, y = 5, z = 6 })");

		Assert.Equal(typeof(LuaHelper), r[0]);
		float[] distances = (float[])r[1];
		Assert.Equal((32, 50f, 120f, 0f), (distances.Length, distances[8], distances[9], distances[10]));
		Assert.Equal(new[] { new Vector3(1f, 2f, 3f), new Vector3(4f, 5f, 6f) }, (Vector3[])r[2]);
	}

	[Fact]
	public void LuaHelperWorksOnObjectsComponentsAndUi()
	{
		GameObject root = new GameObject("Root"), leaf = new GameObject("Leaf");
		GameObject branch = new GameObject("Branch");
		branch.transform.SetParent(root.transform);
		leaf.transform.SetParent(branch.transform);
		// The leaf is inactive, and SetLayerRecursively is still expected to reach it.
		leaf.SetActive(false);
		MeshRenderer renderer = leaf.AddComponent<MeshRenderer>();
		// The material starts with FOG and RIM; switching GLOW on and FOG off is expected to leave
		// RIM followed by GLOW.
		renderer.sharedMaterial = new Material(Shader.Find("Lit")) { shaderKeywords = new[] { "FOG", "RIM" } };
		LuaEventListener from = root.AddComponent<LuaEventListener>(), to = leaf.AddComponent<LuaEventListener>();
		from.self = "hero";
		Text text = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
		text.text = "Gold";
		Animator animator = root.AddComponent<Animator>();
		var controller = new RuntimeAnimatorController();
		Toggle toggle = new GameObject("Toggle").AddComponent<Toggle>();
		InputField input = new GameObject("Input").AddComponent<InputField>();
		Dropdown dropdown = new GameObject("Dropdown").AddComponent<Dropdown>();
		foreach (var (k, v) in new (string, object)[] { ("root", root.transform), ("rootGo", root), ("leaf", leaf.transform), ("from", from), ("to", leaf), ("text", text), ("textRect", text.GetComponent<RectTransform>()), ("animator", animator), ("controller", controller), ("toggle", toggle), ("input", input), ("dropdown", dropdown) })
			lua[k] = v;
		// Handheld keeps its calls in a static list, so it is cleared here to keep calls from
		// earlier tests out of the check below.
		Handheld.calls.Clear();

		object[] r = lua.DoString(@"
			local H = LuaHelper
			H.SetLayerRecursively(root, 5)
			assert(H.FindChildRecursively(root, 'Leaf') == leaf and H.FindChildRecursively(root, 'None') == nil)
			H.CopyComponent(from, to)
			H.SetAnimator(animator, controller)
			H.ShaderKeywordSwitch(rootGo, 'GLOW', true)
			H.ShaderKeywordSwitch(rootGo, 'FOG', false)
			H.SetColor(text, H.GetColor(255, 0, 51, 255))
			H.AddDropDownOption(dropdown, 'Gold')
			H.AddToggleOnValueChangeEvent(toggle, function(on) toggled = on end)
			H.AddInputFieldValueChangeEvent(input, function(s) typed = s end)
			H.PlayMovie('intro.mp4')
			H.Vibrate()
			return H.GetChildRecursively(root), H.GetPreferredWidth(textRect)");
		// These values are set after the script has run, so the listeners added from Lua fire and
		// store toggled and typed.
		toggle.isOn = true;
		input.text = "hi";

		Assert.Equal(new[] { "Root", "Branch", "Leaf" }, Array.ConvertAll((Transform[])r[0], t => t.name));
		// The Text stub lays 'Gold' out as four characters, each fontSize 14 / 2 = 7 wide: 4 × 7 =
		// 28.
		Assert.Equal(28.0, r[1]);
		Assert.True(leaf.layer == 5 && root.layer == 5);
		Assert.Equal("hero", to.self);
		Assert.Same(controller, animator.runtimeAnimatorController);
		Assert.Equal(new[] { "RIM", "GLOW" }, renderer.sharedMaterial.shaderKeywords);
		// GetColor takes channels from 0 to 255, as Color32 does.
		Assert.Equal((Color)new Color32(255, 0, 51, 255), text.color);
		Assert.Equal("Gold", dropdown.options[0].text);
		Assert.Equal(new object[] { true, "hi" }, lua.DoString("return toggled, typed"));
		Assert.Equal(new[] { "PlayFullScreenMovie intro.mp4", "Vibrate" }, Handheld.calls);
	}

	[Fact]
	public void LuaHelperTweensReachTheirEndValuesThenCallBack()
	{
		// TweenKill with nil is expected to stop none of the four tweens; each still runs or calls
		// back later.
		lua.DoString(@"
			local H = LuaHelper
			done, colors, points = {}, {}, {}
			local function finished(...) table.insert(done, table.concat({ ... }, ' ')) end
			color = H.TweenColor(function(c) colors[#colors + 1] = c end, H.GetColor(0, 0, 0, 255), H.GetColor(255, 255, 255, 255), 1.5, 1, finished, 'color', 'A')
			move = H.TweenVector3(function(v) last = v end, { x = 0, y = 0, z = 0 }, { x = 3, y = 0, z = 6 }, 0.5, 1, finished, 'move', 'B')
			path = H.TweenVector3s(function(v) points[#points + 1] = v end, { x = 0, y = 0, z = 0 }, H.ToArray({ x = 1, y = 0, z = 0 }, { x = 1, y = 0, z = 1 }), 2, 1, finished, 'path')
			killed = H.TweenVector3(function(v) end, { x = 0, y = 0, z = 0 }, { x = 1, y = 1, z = 1 }, 5, 1, finished, 'killed')
			H.TweenKill(nil, true)");
		// After 30 frames only the 0.5-second move has called back, and it ended on (3, 0, 6); the
		// 1.5-second color and the 2-second path are still playing.
		EngineHost.RunFrames(30);
		Assert.Equal(new object[] { "move B" }, lua.DoString("return table.unpack(done)"));
		Assert.Equal(new object[] { true, true, 3.0, 6.0 }, lua.DoString("return LuaHelper.TweenIsPlaying(color), LuaHelper.TweenIsPlaying(path), last.x, last.z"));
		// Killing with true calls the finished callback at once, so 'killed' comes before the
		// longer tweens in done.
		lua.DoString("LuaHelper.TweenKill(killed, true)");
		EngineHost.RunFrames(31);

		object[] r = lua.DoString("return table.concat(done, ', '), LuaHelper.TweenIsPlaying(color), colors[#colors].r + colors[#colors].g + colors[#colors].b + colors[#colors].a, points[30].x, points[30].z, points[#points].x, points[#points].z");
		Assert.Equal("move B, killed, color A, path", r[0]);
		Assert.Equal(false, r[1]);
		// The color ends on white, so r + g + b + a is 4.
		Assert.Equal(4.0, r[2]);
		// The 30th point sits on the first waypoint (1, 0, 0), and the last point on the end (1,
		// 0, 1).
		Assert.Equal((1.0, 0.0, 1.0, 1.0), (Math.Round((double)r[3], 4), Math.Round((double)r[4], 4), (double)r[5], (double)r[6]));
	}

	[Fact]
	public void LuaHelperPathsSequencesAndNotifications()
	{
		Seeker seeker = new GameObject("Walker").AddComponent<Seeker>();
		USSequencer sequencer = new GameObject("Cutscene").AddComponent<USSequencer>();
		lua["seeker"] = seeker;
		lua["sequencer"] = sequencer;
		EtceteraAndroid.scheduled.Clear();
		// SaveNotifications is expected to write the scheduled notification ids to
		// notifications.json under the persistent folder, and ClearAllNotifications to cancel
		// every id listed there.
		lua.DoString(@"
			local H = LuaHelper
			H.StartPath(seeker, { x = 1, y = 0, z = 2 }, { x = 5, y = 0, z = 2 }, function(p, args) walked, walkArgs = p, args end, 'run', 3)
			H.AddPlaybackFinishedDelegate(sequencer, function(s) finished = s end)
			H.InvokePlaybackFinishedDelegate(sequencer)
			H.ClearAllNotifications('notifications.json')
			H.AddNotifications(60, 'Energy', 'Full', 'Come back')
			H.SaveNotifications('notifications.json')
			emptyPath = H.GetEmptyPath()");
		EngineHost.Frame();
		Assert.Single(EtceteraAndroid.scheduled);
		Assert.Equal(EtceteraAndroid.scheduled.Keys, JsonConvert.DeserializeObject<List<int>>(File.ReadAllText(System.IO.Path.Combine(persistent, "notifications.json"))));
		lua.DoString("LuaHelper.ClearAllNotifications('notifications.json')");

		object[] r = lua.DoString("return walked, walkArgs, finished, emptyPath");
		Assert.Equal(new[] { new Vector3(1f, 0f, 2f), new Vector3(5f, 0f, 2f) }, ((Pathfinding.Path)r[0]).vectorPath);
		// The extra StartPath arguments arrive as one array, and the Lua number 3 comes back as a
		// double.
		Assert.Equal(new object[] { "run", 3.0 }, (object[])r[1]);
		Assert.Same(sequencer, r[2]);
		Assert.Empty((List<Vector3>)r[3]);
		Assert.Empty(EtceteraAndroid.scheduled);
	}
}
