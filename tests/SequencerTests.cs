/*
 * Drives the sequencer test scene built by SeqTestScene. StartScene serves a one-script game whose
 * Lua main defines the stub tables that SeqTestSceneMain, SeqModelSetter and SkeletonEvent call
 * into, along with a recorder that turns each Lua event call into a text line. The tests run paced
 * frames until a condition holds, then compare the recorded calls, the Lua counters and the
 * scene's objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using WellFired;
using Xunit;
using Object = UnityEngine.Object;

public class SequencerTests : EngineTest
{
	// The scene's main script, and event scripts that record each call with its arguments
	// (ProcessEvent's running time left out, consecutive repeats kept once).
	const string Main = @"
SeqTestLua = { inits = 0, updates = 0 }
function SeqTestLua.Initialize() SeqTestLua.inits = SeqTestLua.inits + 1 end
function SeqTestLua.Update() SeqTestLua.updates = SeqTestLua.updates + 1 end
function SeqTestLua.GetState() return SeqTestLua.updates >= 3 end
SeqModelSetterLua = { asked = 0, models = {} }
function SeqModelSetterLua.NPCIDNew(go, id) SeqModelSetterLua.models[id] = go return 'npc' .. id end
function SeqModelSetterLua.IsLoadCompleteS() SeqModelSetterLua.asked = SeqModelSetterLua.asked + 1 return SeqModelSetterLua.asked >= 3 end
SquencerMgr = {}
function SquencerMgr.Play(no) played = no end
calls = {}
local function fmt(v)
	if type(v) == 'table' then return fmt(v.x) .. ',' .. fmt(v.y) .. ',' .. fmt(v.z) end
	if math.type(v) == 'float' then return string.format('%.2f', v) end
	return tostring(v)
end
function rec(name, ...)
	local t = { name }
	for i = 1, select('#', ...) do t[#t + 1] = fmt((select(i, ...))) end
	local s = table.concat(t, ' ')
	if calls[#calls] ~= s then calls[#calls + 1] = s end
end
local function recorder(t, names)
	for name in names:gmatch('%a+') do t[name] = function(...) rec(name, ...) end end
	return t
end
SeqSkeleton = recorder({}, 'PauseEvent ResumeEvent StopEvent EndEvent UndoEvent ManuallySetTime')
function SeqSkeleton.FireEvent(...) rec('FireEvent', ...) return true, 'tok' end
function SeqSkeleton.ProcessEvent(t, ...) rec('ProcessEvent', ...) end
Bare = recorder({}, 'FireEvent ResumeEvent StopEvent EndEvent UndoEvent ManuallySetTime')
";

	/// <summary>
	/// Arguments expected in each recorded SkeletonEvent call: an integer, a float shown with two
	/// decimals, a string, a bool and a vector as x,y,z.
	/// </summary>
	const string Params = "7 1.50 walk true 1.00,2.00,3.00";

	SeqTestSceneMain StartScene(string main = Main)
	{
		Serve("ArtifactTW/ResourcePath_ANDROID.txt", "[{\"ExeVer\":\"" + ProjectSetting.BundleVersion + "\",\"DataVer\":\"7\"}]");
		// An empty sub area table.
		Serve("ArtifactTW/ResourcePath_Sub_ANDROID.txt", "[]");
		// The script list names one file, served with the given main text.
		Serve("ArtifactTW/7/LuaScripts/LuaScriptPathList.txt", "Logic/SeqTestLua.lua\n");
		ServeLua("ArtifactTW/7/LuaScripts/Logic/SeqTestLua.lua", main);
		return SeqTestScene.Build();
	}

	/// <summary>Runs frames at the player's pace (SeqTestSceneMain starts a new version check every
	/// frame until one has finished, so racing frames flood the server) for at most a minute.</summary>
	static void RunPaced(Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition() && watch.Elapsed.TotalSeconds < 60)
		{
			EngineHost.Frame();
			// Sleeps one frame's time so frames pass at real pace.
			Thread.Sleep((int)(EngineHost.frameTime * 1000));
		}
		// Fails the test when the minute ran out first.
		Assert.True(condition(), "timed out");
	}

	static object Eval(string expression) { return Lua.DoString("return " + expression)[0]; }

	/// <summary>
	/// Recorded calls in the order they were made.
	/// </summary>
	static string[] Calls() { return ((string)Eval("table.concat(calls, '|')")).Split('|'); }

	[Fact]
	public void SceneRunsTheScriptLoadsTheModelsAndPlaysTheSequenceOnce()
	{
		SeqTestSceneMain main = StartScene();
		SeqModelSetter model = Object.FindObjectOfType<SeqModelSetter>();
		int finished = 0;
		main.seq.PlaybackFinished += s => finished++;
		// Starting the sequence needs the model loaded, and IsLoadCompleteS returns true only on
		// its third call.
		RunPaced(() => main.seq.IsPlaying);

		Assert.Equal("SeqTestLua", Lua.luaMainScriptName);
		Assert.Equal("7", CGResource.resourceVersion);
		foreach (Camera camera in new[] { main.Main, main.Sub1, main.Sub2 })
		{
			Assert.Equal(IOC.instance.viewDistance, camera.farClipPlane);
			Assert.NotNull(camera.GetComponent<SphereCollider>());
		}
		Assert.Equal(1.0, Eval("SeqTestLua.inits"));
		Assert.Equal(3.0, Eval("SeqModelSetterLua.asked"));
		// The temporary body is hidden once the model has loaded.
		Assert.False(model.tempBody.activeSelf);
		// m holds what NPCIDNew returned for npcId 1001.
		Assert.Equal("npc1001", model.m);
		Assert.Same(model.gameObject, Eval("SeqModelSetterLua.models[1001]"));
		Assert.Equal(new List<SeqModelSetter> { model }, SeqTestSceneMain.modelList);

		double updates = (double)Eval("SeqTestLua.updates");
		// Ten frames after the end, finished is still 1, so the sequence plays only once, while
		// Update keeps running at least once per frame.
		RunPaced(() => finished == 1);
		EngineHost.RunFrames(10);
		Assert.Equal(1, finished);
		Assert.False(main.seq.IsPlaying);
		Assert.True((double)Eval("SeqTestLua.updates") >= updates + 10);
		string ev = "SkeletonEvent (SkeletonEvent) " + Params;
		// rec keeps consecutive repeats once, so a whole playback leaves three lines.
		Assert.Equal(new[] { "FireEvent " + ev, "ProcessEvent true tok " + ev, "EndEvent true tok " + ev }, Calls());
	}

	[Fact]
	public void SkeletonEventSkipsFunctionsMissingAtStartAndKeepsTwoFireResults()
	{
		// Appends a GetState that always returns false, replacing the one in Main.
		StartScene(Main + "function SeqTestLua.GetState() return false end");
		RunPaced(() => Lua.initialized && Lua.luaState != null);
		USSequencer seq = new GameObject("Sequence2").AddComponent<USSequencer>();
		SkeletonEvent e = new GameObject("Bare").AddComponent<SkeletonEvent>();
		e.transform.SetParent(seq.transform, false);
		e.scriptName = "Bare";
		e.Duration = 1f;
		e.CruveList[1] = new AnimationCurve();
		// Parameter 0 uses curve slot 1; the other four stay unset and record as nil.
		e.SetParamaters(0, SkeletonEvent.ParamaterType.eAnimationCruve, 1);
		EngineHost.Frame();
		// Bare has no ProcessEvent or PauseEvent, and each missing function is logged at start.
		Assert.True(Logged("Lua function Bare.ProcessEvent does not exist"));
		Assert.True(Logged("Lua function Bare.PauseEvent does not exist"));
		// Both are added after start, yet neither shows in the expected calls, so the event keeps
		// what it found at start.
		Lua.DoString("calls = {} Bare.ProcessEvent = Bare.FireEvent Bare.PauseEvent = Bare.FireEvent");

		seq.Play();
		EngineHost.Frame();
		seq.Pause();
		seq.Play();
		seq.RunningTime = 0.5f;
		seq.Stop();

		// Bare.FireEvent returns nothing, so the two fire results passed to later calls are false
		// and nil.
		string ev = "Bare (SkeletonEvent) UnityEngine.AnimationCurve nil nil nil nil";
		Assert.Equal(new[] { "FireEvent " + ev, "ResumeEvent false nil " + ev, "ManuallySetTime 0.50 false nil " + ev,
			"StopEvent false nil " + ev, "UndoEvent false nil " + ev }, Calls());
		Assert.False(seq.IsPlaying);
	}

	[Fact]
	public void ModelSetterLeavesTheListWhenDestroyedAndShowsItsBodyOnQuit()
	{
		StartScene();
		SeqModelSetter model = Object.FindObjectOfType<SeqModelSetter>();
		SeqModelSetter other = new GameObject("Other").AddComponent<SeqModelSetter>();
		other.npcId = 1002;
		// other registers with npcId 1002 once the frames run.
		RunPaced(() => SeqTestSceneMain.modelList.Count == 2);
		Assert.Equal("npc1002", other.m);

		Object.Destroy(other.gameObject);
		EngineHost.Frame();
		Assert.Equal(new List<SeqModelSetter> { model }, SeqTestSceneMain.modelList);
		Assert.False(model.tempBody.activeSelf);
		// Quitting the app shows the body again.
		EngineHost.Shutdown();
		Assert.True(model.tempBody.activeSelf);
	}

	[Fact]
	public void GuiPlayButtonPlaysTheTypedCutscene()
	{
		StartScene();
		SeqGUIPlayer gui = Object.FindObjectOfType<SeqGUIPlayer>();
		// With showGUI off a Play click does nothing.
		gui.showGUI = false;
		RunPaced(() => Lua.initialized && Lua.luaState != null);
		try
		{
			GUI.typedText = "12";
			GUI.clickedButton = "Play";
			EngineHost.Frame();
			Assert.Null(Eval("played"));
			gui.showGUI = true;
			GUI.clickedButton = "Play";
			EngineHost.Frame();
			Assert.Equal(12.0, Eval("played"));
			GUI.typedText = "abc";
			GUI.clickedButton = "Play";
			EngineHost.Frame();
			// Text that is not a number plays number 0.
			Assert.Equal(0.0, Eval("played"));
		}
		finally
		{
			// Cleared so that later tests see no typed text or pending click.
			GUI.typedText = GUI.clickedButton = null;
		}
	}
}
