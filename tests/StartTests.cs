/*
 * Covers game startup from StartScene: the version check, the Lua script download and the run of
 * the main script, plus the error dialogs for an unreachable server, an unknown binary version and
 * a missing script. ServeGame serves version tables in which only this build's entry selects data
 * version 7, then the script path list and each script; StartGame then waits for Artifact to reach
 * Running. Later tests use the running Lua to check modules, bindings and the copy of listed
 * scripts into persistent data.
 */
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class StartTests : EngineTest
{
	/// <summary>
	/// Prints once and counts Update calls, so tests can see the script ran and keeps receiving
	/// frames.
	/// </summary>
	const string Main = "print('main ran') frames = 0 function Update(dt, udt) frames = frames + 1 end";

	/// <summary>Serves the version tables and, under data version 7, the listed Lua scripts.</summary>
	void ServeGame(Dictionary<string, string> scripts, string listed = null)
	{
		// The older entry pointing at data version 3 must be passed over in favour of this build's
		// entry.
		Serve("ArtifactTW/ResourcePath_ANDROID.txt", "[{\"ExeVer\":\"0.9\",\"DataVer\":\"3\"},{\"ExeVer\":\"" + ProjectSetting.BundleVersion + "\",\"DataVer\":\"7\"}]");
		Serve("ArtifactTW/ResourcePath_Sub_ANDROID.txt", "[{\"Area\":\"TW\",\"SubPath\":\"TWSub\"}]");
		// By default every key is listed with CRLF endings; listed replaces the list, so it can
		// name a file that is never served.
		Serve("ArtifactTW/7/LuaScripts/LuaScriptPathList.txt", listed ?? string.Join("\r\n", scripts.Keys) + "\r\n");
		foreach (KeyValuePair<string, string> script in scripts) ServeLua("ArtifactTW/7/LuaScripts/" + script.Key, script.Value);
	}

	void StartGame(Dictionary<string, string> scripts)
	{
		ServeGame(scripts);
		StartScene.Build();
		RunUntil(() => Artifact.state == Artifact.EState.Running);
	}

	[Fact]
	public void StartChecksVersionDownloadsScriptsAndRunsTheMainScript()
	{
		ServeGame(new Dictionary<string, string> { { "Logic/LuaArtifact.lua", Main } });
		StartScene.Build();
		UIWait wait = Object.FindObjectOfType<UIWait>();
		List<Artifact.EState> states = new List<Artifact.EState>();
		RunUntil(() =>
		{
			// Records each state once, on the frame it first appears.
			if (states.Count == 0 || states[states.Count - 1] != Artifact.state) states.Add(Artifact.state);
			return Artifact.state == Artifact.EState.Running;
		});

		Assert.Equal(new[] { Artifact.EState.RMSInitializing, Artifact.EState.LuaInitializing, Artifact.EState.Running }, states);
		Assert.Equal("7", CGResource.resourceVersion);
		Assert.Equal(1f, CGResource.luaProgress);
		// Progress reaches 1 and both the slider and the formatted text show it.
		Assert.Equal(1f, wait.slider_Progress.value);
		Assert.Equal(string.Format(ConstString.Inst.GameLoading, 1f), wait.text_Progress.text);
		// Scripts are downloaded into the persistent Lua folder.
		Assert.True(File.Exists(Path.Combine(persistent, "Lua/Logic/LuaArtifact.lua")));
		Assert.True(Logged("main ran"));
		EngineHost.RunFrames(5);
		Assert.True((double)Lua.DoString("return frames")[0] >= 5);
	}

	[Fact]
	public void UnreachableServerShowsTheDialogWhoseClickQuits()
	{
		// With no server the initialize step fails and the dialog opens.
		StopServer();
		StartScene.Build();
		CGResource resource = Object.FindObjectOfType<CGResource>();
		RunUntil(() => resource.uiCGResource.activeSelf);

		Assert.Equal(ConstString.Inst.ERRORTEXT_TITLE, resource.text_Title.text);
		Assert.Equal(ConstString.Inst.ERRORTEXT_CONTENT_FTP, resource.text_Content.text);
		Assert.Equal(ConstString.Inst.ERRORTEXT_BUTTON, resource.text_Button.text);
		// The click hides the dialog and requests quit, and initialization never completes.
		resource.event_Check.OnPointerClick(new PointerEventData(null));
		Assert.False(resource.uiCGResource.activeSelf);
		Assert.True(EngineHost.quitRequested);
		Assert.False(CGResource.initialized);
	}

	[Fact]
	public void UnknownBinaryVersionOpensTheStoreUrlOfTheArea()
	{
		// The only entry is for an older binary version, so this build finds no data version.
		Serve("ArtifactTW/ResourcePath_ANDROID.txt", "[{\"ExeVer\":\"0.1\",\"DataVer\":\"1\"}]");
		Serve("ArtifactTW/DownloadUrl_ANDROID.txt", "[{\"Version\":\"CN\",\"Url\":\"https://downloads.example/cn\"},{\"Version\":\"TW\",\"Url\":\"https://downloads.example/tw\"}]");
		StartScene.Build();
		CGResource resource = Object.FindObjectOfType<CGResource>();
		RunUntil(() => resource.uiCGResource.activeSelf);

		Assert.Equal(ConstString.Inst.ERRORTEXT_CONTENT_BINARY, resource.text_Content.text);
		resource.event_Check.OnPointerClick(new PointerEventData(null));
		// The click opens only the second entry's URL, chosen by area.
		Assert.Equal(new[] { "https://downloads.example/tw" }, EngineHost.openedURLs);
	}

	[Fact]
	public void CheckVersionCallsBackAndReportsAChangedDataVersion()
	{
		StartScene.Build();
		// Artifact is removed so that CheckVersion can be called directly.
		Object.DestroyImmediate(Object.FindObjectOfType<Artifact>().gameObject);
		using (LuaState L = new LuaState())
		{
			L.DoString("results = {} function cb(ok, login) results[#results + 1] = tostring(ok) .. ':' .. login() end function login() return 'login' end");
			LuaFunction cb = L.GetFunction("cb", false), login = L.GetFunction("login", false);
			int versionErrors = 0;
			CGResource.onResourceVersionError = () => versionErrors++;

			// Before initialization the check reports false.
			CGResource.CheckVersion(cb, login);
			RunUntil(() => (double)L.DoString("return #results")[0] == 1);
			ServeGame(new Dictionary<string, string>());
			CGResource.Initialize();
			RunUntil(() => CGResource.initialized);
			// After initializing with the served tables the check reports true.
			CGResource.CheckVersion(cb, login);
			RunUntil(() => (double)L.DoString("return #results")[0] == 2);
			// Data version 8 now differs from the loaded 7, so the check reports false and
			// onResourceVersionError fires once.
			Serve("ArtifactTW/ResourcePath_ANDROID.txt", "[{\"ExeVer\":\"" + ProjectSetting.BundleVersion + "\",\"DataVer\":\"8\"}]");
			CGResource.CheckVersion(cb, login);
			RunUntil(() => (double)L.DoString("return #results")[0] == 3);

			Assert.Equal("false:login,true:login,false:login", (string)L.DoString("return table.concat(results, ',')")[0]);
			Assert.Equal(1, versionErrors);
			CGResource.onResourceVersionError = null;
		}
	}

	[Fact]
	public void MissingLuaScriptShowsTheDialogAndLuaDoesNotStart()
	{
		// The list also names Missing.lua, which is never served.
		ServeGame(new Dictionary<string, string> { { "Logic/LuaArtifact.lua", Main } }, "Logic/LuaArtifact.lua\nLogic/Missing.lua\n");
		StartScene.Build();
		CGResource resource = Object.FindObjectOfType<CGResource>();
		RunUntil(() => resource.uiCGResource.activeSelf);
		// Extra frames show Lua still does not start.
		EngineHost.RunFrames(3);

		Assert.Equal(ConstString.Inst.ERRORTEXT_CONTENT_LUA, resource.text_Content.text);
		Assert.False(Lua.initialized);
		Assert.Equal(Artifact.EState.LuaInitializing, Artifact.state);
	}

	[Fact]
	public void LuaRuntimeRunsEncryptedScriptsWithModules()
	{
		// Before startup DoFunction returns null.
		Assert.Null(Lua.DoFunction("Logic.Tools", "Sum", 1, 2));
		StartGame(new Dictionary<string, string>
		{
			{ "Logic/LuaArtifact.lua", Main },
			{ "Logic/Tools.lua", "local M = {} function M.Sum(a, b) return a + b, 'sum', a > b end Tools = M return M" },
			{ "Logic/Other.lua", "other = require('Logic.Tools').Sum(40, 2) return other" },
		});

		// DoFile takes a path without extension; Other requires Tools by its dotted module name.
		Assert.Equal(42.0, Lua.DoFile("Logic/Other")[0]);
		// Multiple returns come back as an array, with numbers as doubles.
		Assert.Equal(new object[] { 5.0, "sum", true }, Lua.DoFunction("Tools", "Sum", 3, 2));
		Assert.Null(Lua.DoFunction("Tools", "Missing"));
		// The cjson and bit libraries are available to scripts.
		object[] json = Lua.DoString("local cjson = require('cjson') local t = cjson.decode('{\"a\":[1,2,3],\"b\":\"x\"}') return #t.a, t.b, cjson.decode(cjson.encode({n = 5})).n");
		Assert.Equal(new object[] { 3.0, "x", 5.0 }, json);
		Assert.Equal(new object[] { 6.0, 7.0, 16.0 }, Lua.DoString("return bit.band(7, 14), bit.bor(5, 2), bit.lshift(1, 4)"));
		Lua.DoString("print('hello from lua')");
		Assert.True(Logged("hello from lua"));
		Lua.MemoryCollect();
	}

	[Fact]
	public void MainScriptReachesTheGameClassesThroughLuaBinder()
	{
		MemoryStream items = new MemoryStream();
		new BinaryWriter(items).Write("sword");
		// Placed for both ResourcesLoadData and ResourcesLoad from the script.
		EngineHost.PlaceResource("Data/Items", new TextAsset(items.ToArray()) { name = "Items" });
		StartGame(new Dictionary<string, string> { { "Logic/LuaArtifact.lua", @"
			money = LuaHelper.GetMoneyString(1234567)
			CGNetwork.onCommand = function(main, sub, packet) command = string.format('%d/%d:%d', main, sub, packet:ReadInt32()) end
			CGResource.ResourcesLoadData('Data/Items', function(reader) item = reader:ReadString() end)
			local path = LuaHelper.GetEmptyPath() path:Add({ x = 1, y = 2, z = 3 }) count = path.Count
			asset, day = CGResource.ResourcesLoad('Data/Items').name, LuaHelper.DayOfWeek(System.DateTime.New(2024, 2, 29))
			local listener = UnityEngine.GameObject.New('Npc'):AddComponent(typeof(LuaEventListener))
			listener.self = { id = 'npc' }
			listener:AddListener('Buy', function(self) bought = self.id end)
			listener:OnEvent('Buy')
			local ok, e = pcall(LuaHelper.StringTrim, 5)
			wrong = not ok and e:find('invalid arguments to method: LuaHelper.StringTrim', 1, true) ~= nil" } });
		Packet packet = new Packet();
		// The script's handler reads an Int32, so 300 is written first.
		packet.Write(300);
		CGNetwork.onCommand(1, 2, packet);
		CGNetwork.onCommand = null;

		// wrong is true when a bad argument raises the binder's error message.
		Assert.Equal(new object[] { "1,234,567", "1/2:300", "sword", "npc", true, 1.0, "Items", 4.0 }, Lua.DoString("return money, command, item, bought, wrong, count, asset, day"));
	}

	[Fact]
	public void LuaLocalizerCopiesListedScriptsToPersistentData()
	{
		// The blank line is skipped; listed paths keep their Lua/ prefix and land under the
		// persistent Lua folder.
		File.WriteAllText(Path.Combine(streaming, "LuaScriptPathList.txt"), "Lua/a.lua\r\n\r\nLua/sub/b.lua\r\n");
		Directory.CreateDirectory(Path.Combine(streaming, "Lua/sub"));
		File.WriteAllText(Path.Combine(streaming, "Lua/a.lua"), "a");
		File.WriteAllText(Path.Combine(streaming, "Lua/sub/b.lua"), "b");
		Directory.CreateDirectory(Path.Combine(persistent, "Lua"));
		// old.lua is not listed and must be removed by the copy.
		File.WriteAllText(Path.Combine(persistent, "Lua/old.lua"), "old");
		bool done = false;

		LuaLocalizer.CopyLuaFilesToPersistent(() => done = true);
		RunUntil(() => done);

		Assert.Equal("a", File.ReadAllText(Path.Combine(persistent, "Lua/a.lua")));
		Assert.Equal("b", File.ReadAllText(Path.Combine(persistent, "Lua/sub/b.lua")));
		Assert.False(File.Exists(Path.Combine(persistent, "Lua/old.lua")));

		// Without a list nothing is copied, and the copy still calls back.
		File.Delete(Path.Combine(streaming, "LuaScriptPathList.txt"));
		done = false;
		LuaLocalizer.CopyLuaFilesToPersistent(() => done = true);
		RunUntil(() => done);
		// The earlier copies are gone too, so the folder is cleared even without a list.
		Assert.False(File.Exists(Path.Combine(persistent, "Lua/a.lua")));
	}
}
