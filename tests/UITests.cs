/*
 * Tests the UI layer of a game whose logic runs in Lua: panel controllers, event relays,
 * dropdowns, tagged rich text with link boxes and animated images, a recycling paged scroll list,
 * text-fitted backgrounds, the drag threshold, the loading screen and sprite atlases. Tests that
 * need Lua call StartGame, which serves a version manifest, a script list and the Main script,
 * then runs the start scene until the game is running; the Lua functions and tables in Main are
 * what the C# side calls back into and what the assertions read through Lua.DoString. Assets come
 * from ServeAssets, which places them in a bundle ui and serves the same bundle list remotely and
 * locally. EngineHost.Frame, RunFrames and RunUntil advance the engine, so most effects are
 * checked only after frames have run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class UITests : EngineTest
{
	/// <summary>
	/// Lua fixture: Text.Get returns seven for id 7, nil for id 9 and text plus the id otherwise;
	/// the other globals record url clicks and their positions, the panel passed to
	/// UIShop.Initialize, dropdown callbacks, the Allow flag and an event count for the assertions
	/// to read back.
	/// </summary>
	const string Main = @"
Text = {} function Text.Get(id) if id == 7 then return 'seven' end if id == 9 then return nil end return 'text' .. id end
urls = {} function Text.OnClickUrl(id, pos) urls[#urls + 1] = id clickedAt = pos end
UIShop = {} function UIShop.Initialize(go) UIShop.go = go end
seen = {} function OnA(v) seen[#seen + 1] = 'a' .. v end function OnB(v) seen[#seen + 1] = 'b' .. v end
allow = false function Allow() return allow end
events = 0 function OnEvent(e) events = events + 1 end";

	/// <summary>
	/// One shared pointer event for handlers that ignore its contents; tests that need a position
	/// create their own.
	/// </summary>
	static readonly PointerEventData Pointer = new PointerEventData(null);

	/// <summary>Runs the start scene with the test's main script until the game runs.</summary>
	void StartGame()
	{
		// The manifest's executable version matches the build and its data version is 7, which is
		// why every later served path sits under ArtifactTW/7.
		Serve("ArtifactTW/ResourcePath_ANDROID.txt", "[{\"ExeVer\":\"" + ProjectSetting.BundleVersion + "\",\"DataVer\":\"7\"}]");
		Serve("ArtifactTW/7/LuaScripts/LuaScriptPathList.txt", "Logic/LuaArtifact.lua\r\n");
		ServeLua("ArtifactTW/7/LuaScripts/Logic/LuaArtifact.lua", Main);
		StartScene.Build();
		EngineHost.Frame();
		RunUntil(() => Artifact.state == Artifact.EState.Running);
	}

	/// <summary>Places the assets in bundle "ui" and lists it, locally and on the server, as already downloaded.</summary>
	void ServeAssets(params (string name, Object asset)[] assets)
	{
		// Each asset is listed as Assets/UI/name.asset in bundle ui with crc 1.
		string list = "{\"bundles\":{\"ui\":{\"name\":\"ui\",\"path\":\"ui\",\"crc\":1,\"assets\":[" + string.Join(",", assets.Select(a => "\"Assets/UI/" + a.name + ".asset\"")) + "]}}}";
		foreach ((string name, Object asset) in assets) EngineHost.PlaceInBundle("ui", name, asset);
		foreach (string file in new[] { "BasePackage/BasePackageList.txt", "Resources/ResourceList.txt" })
		{
			Serve("ArtifactTW/7/Android/" + file, list);
			// The same list is also written into the persistent folder under its bare file name,
			// so the local and served lists match.
			File.WriteAllText(Path.Combine(persistent, Path.GetFileName(file)), list);
		}
		// A one-byte placeholder for the bundle file in the persistent folder; the real assets
		// come from EngineHost.PlaceInBundle.
		File.WriteAllBytes(Path.Combine(persistent, "ui.unity3d"), new byte[1]);
	}

	static Sprite NewSprite(string name)
	{
		Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
		s.name = name;
		return s;
	}

	CGAtlas LoadAtlas()
	{
		CGAtlas atlas = ScriptableObject.CreateInstance<CGAtlas>();
		// fire is added twice; the atlas and the animated images below find frames fire, fire1 and
		// fire2, and Get returns the first sprite added under fire.
		foreach (string name in new[] { "fire", "fire1", "fire2", "fire" }) atlas.Add("Emoji", NewSprite(name));
		atlas.Add("Icons", NewSprite("coin"));
		ServeAssets(("Atlas", atlas));
		CGAtlas.Initialize();
		RunUntil(() => CGAtlas.initialized);
		return atlas;
	}

	static T AddChild<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name, typeof(RectTransform));
		if (parent != null) child.transform.SetParent(parent.transform, false);
		// Objects created with a RectTransform already carry one, so asking for RectTransform
		// returns it instead of adding a second.
		return child.GetComponent<T>() ?? child.AddComponent<T>();
	}

	static void CheckFind<T>(Func<T[], string, T> find) where T : Component
	{
		T gone = AddChild<T>(null, "x"), first = AddChild<T>(null, "x"), second = AddChild<T>(null, "x"), other = AddChild<T>(null, "y");
		Object.DestroyImmediate(gone.gameObject);
		// The destroyed object comes first and the wrong name second, so a lookup returning first
		// proves that destroyed entries are skipped and the earliest live match wins over the
		// later second.
		T[] all = { gone, other, first, second };
		Assert.Same(first, find(all, "x"));
		Assert.Null(find(all, "z"));
		Assert.Null(find(null, "x"));
	}

	[Fact]
	public void ControllerFindsTranslatesOpensClosesAndHides()
	{
		StartGame();
		GameObject panel = new GameObject("UI_Shop", typeof(RectTransform));
		// none is a UIText, whose empty result for a nil translation differs from the plain Text
		// children.
		Text title = AddChild<Text>(panel, "title"), hidden = AddChild<Text>(panel, "hidden"), odd = AddChild<Text>(panel, "odd"), none = AddChild<UIText>(panel, "none");
		title.text = "@7@";
		hidden.text = "@12@";
		hidden.gameObject.SetActive(false);
		odd.text = "@x@";
		none.text = "@9@";
		UIController ui = panel.AddComponent<UIController>();
		ui.Initialize("UIShop");

		// Ids between @ signs are translated through Lua's Text.Get, inactive children included;
		// @x@ is not a number and stays unchanged, and id 9, for which Text.Get returns nil,
		// becomes an empty string.
		Assert.Equal(new[] { "seven", "text12", "@x@", "" }, new[] { title.text, hidden.text, odd.text, none.text });
		Assert.Same(panel, Lua.DoString("return UIShop.go")[0]);
		// Initialize hands the panel to the Lua table named by its argument and then leaves the
		// panel inactive.
		Assert.False(panel.activeSelf);

		GameObject a = new GameObject("a"), b = new GameObject("b"), b2 = new GameObject("b");
		ui.gameObjects = new[] { a, b, b2 };
		Assert.Same(b, ui.FindGameObject("b"));
		Object.DestroyImmediate(b);
		// Once the first b is destroyed the lookup moves on to the next live object with that
		// name.
		Assert.Same(b2, ui.FindGameObject("b"));
		CheckFind<Canvas>((x, n) => { ui.canvases = x; return ui.FindCanvase(n); });
		CheckFind<Image>((x, n) => { ui.images = x; return ui.FindImage(n); });
		CheckFind<Text>((x, n) => { ui.texts = x; return ui.FindText(n); });
		CheckFind<RawImage>((x, n) => { ui.rowImages = x; return ui.FindRawImage(n); });
		CheckFind<InputField>((x, n) => { ui.inputFields = x; return ui.FindInputField(n); });
		CheckFind<UIDropdown>((x, n) => { ui.dropdowns = x; return ui.FindDropdown(n); });
		CheckFind<Slider>((x, n) => { ui.sliders = x; return ui.FindSlider(n); });
		CheckFind<UIEvent>((x, n) => { ui.events = x; return ui.FindEvent(n); });
		CheckFind<Toggle>((x, n) => { ui.toggles = x; return ui.FindToggle(n); });
	}

	[Fact]
	public void OpenCloseAndHideFollowTheCallbacksAndTheAnimator()
	{
		GameObject panel = new GameObject("UI_Bag", typeof(RectTransform));
		UIController ui = panel.AddComponent<UIController>();
		List<string> calls = new List<string>();
		bool openResult = true, closeResult = false;
		// The callbacks record their calls in order; onClose records visible as it is while
		// onClose runs, which reads False in the trace below.
		ui.onOpen = args => { calls.Add("open" + args.Length); return openResult; };
		ui.onClose = args => { calls.Add("close" + ui.visible); return closeResult; };
		ui.onHide = v => calls.Add("hide" + v);
		ui.onVisible = v => calls.Add("visible" + v);

		Assert.True(ui.Open(1, 2));
		Assert.True(ui.Open());
		ui.Close();
		Assert.True(panel.activeSelf && ui.visible);
		closeResult = true;
		ui.Close();
		Assert.False(panel.activeSelf);
		ui.Close();
		ui.Hide(false);
		Assert.True(panel.activeSelf);
		ui.Hide(true);
		Assert.False(panel.activeSelf);
		// Trace: the first Open calls onOpen with two arguments and shows the panel; the second
		// Open of a shown panel calls nothing and still returns true; a refused close keeps the
		// panel shown; closing an already closed panel calls nothing; Hide(false) records hideTrue
		// then visibleTrue and Hide(true) hideFalse then visibleFalse.
		Assert.Equal("open2 visibleTrue closeFalse closeFalse visibleFalse hideTrue visibleTrue hideFalse visibleFalse", string.Join(" ", calls));

		// With an animator the Show bool follows, and only a state exit deactivates.
		Animator animator = panel.AddComponent<Animator>();
		ui.openAnimator = animator;
		openResult = false;
		// With an animator a refused open returns false but the panel object stays active, with
		// the Show bool left false.
		Assert.False(ui.Open());
		Assert.True(panel.activeSelf);
		Assert.False(animator.GetBool(UIController.AnimatorNameHash_Show));
		ui.Hide(true);
		ui.onOpen = args => throw new InvalidOperationException("open failed");
		// An onOpen that throws is logged and the open still goes ahead, returning true and
		// setting Show.
		Assert.True(ui.Open());
		Assert.True(Logged("open failed"));
		Assert.True(animator.GetBool(UIController.AnimatorNameHash_Show));
		ui.Close();
		Assert.False(animator.GetBool(UIController.AnimatorNameHash_Show));
		Assert.True(panel.activeSelf);
		// The animator state exit is what deactivates the panel after a close; before it the panel
		// was still active.
		ScriptableObject.CreateInstance<UIAnimatorEvent>().OnStateExit(animator, new AnimatorStateInfo(), 0);
		Assert.False(panel.activeSelf);
		ui.Hide(false);
		Assert.True(panel.activeSelf && animator.GetBool(UIController.AnimatorNameHash_Show));

		Animator logo = new GameObject("Logo").AddComponent<Animator>();
		ScriptableObject.CreateInstance<UILogoAnimatorEvent>().OnStateExit(logo, new AnimatorStateInfo(), 0);
		Assert.False(logo.gameObject.activeSelf);
		Object.DestroyImmediate(panel);
		// Opening a destroyed panel returns true rather than throwing.
		Assert.True(ui.Open());
	}

	[Fact]
	public void EventCallsListenersPerTriggerPlaysTheClickSoundAndScales()
	{
		StartGame();
		AudioClip clip = AudioClip.Create("click", 8000, 1, 8000, false);
		ServeAssets(("Audio_00007", clip));
		UIEvent ev = new GameObject("Button").AddComponent<UIEvent>();
		LuaFunction onEvent = Lua.luaState.GetFunction("OnEvent", false);
		List<string> order = new List<string>();
		Action<UIEvent> first = e => order.Add("cs" + Lua.DoString("return events")[0]);
		ev.SetListener(EventTriggerType.PointerClick, first);
		ev.SetListener(EventTriggerType.PointerClick, first);
		ev.SetListener(EventTriggerType.PointerClick, e => throw new InvalidOperationException("listener failed"));
		ev.SetListener(EventTriggerType.PointerClick, onEvent);
		ev.SetListener(EventTriggerType.PointerClick, onEvent);
		ev.SetListener(EventTriggerType.PointerClick, e => order.Add("last"));
		ev.OnPointerClick(Pointer);
		// The repeated C# listener and the repeated Lua function each run once; cs0 shows the C#
		// listener ran before the Lua one had counted, the throwing listener is logged without
		// stopping the rest, and last runs at the end.
		Assert.Equal(new[] { "cs0", "last" }, order);
		Assert.Equal(1.0, Lua.DoString("return events")[0]);
		Assert.True(Logged("listener failed"));

		// Clearing drops every listener, so the next click adds nothing to order.
		ev.ClearListener();
		ev.OnPointerClick(Pointer);
		Assert.Equal(2, order.Count);

		BaseEventData data = new BaseEventData(null);
		AxisEventData axis = new AxisEventData(null);
		Dictionary<EventTriggerType, Action> handlers = new Dictionary<EventTriggerType, Action>
		{
			{ EventTriggerType.BeginDrag, () => ev.OnBeginDrag(Pointer) }, { EventTriggerType.Cancel, () => ev.OnCancel(data) },
			{ EventTriggerType.Deselect, () => ev.OnDeselect(data) }, { EventTriggerType.Drag, () => ev.GetComponent<IDragHandler>().OnDrag(Pointer) },
			{ EventTriggerType.Drop, () => ev.OnDrop(Pointer) }, { EventTriggerType.EndDrag, () => ev.OnEndDrag(Pointer) },
			{ EventTriggerType.InitializePotentialDrag, () => ev.OnInitializePotentialDrag(Pointer) }, { EventTriggerType.Move, () => ev.OnMove(axis) },
			{ EventTriggerType.PointerClick, () => ev.OnPointerClick(Pointer) }, { EventTriggerType.PointerDown, () => ev.OnPointerDown(Pointer) },
			{ EventTriggerType.PointerEnter, () => ev.OnPointerEnter(Pointer) }, { EventTriggerType.PointerExit, () => ev.OnPointerExit(Pointer) },
			{ EventTriggerType.PointerUp, () => ev.OnPointerUp(Pointer) }, { EventTriggerType.Scroll, () => ev.OnScroll(Pointer) },
			{ EventTriggerType.Select, () => ev.OnSelect(data) }, { EventTriggerType.UpdateSelected, () => ev.OnUpdateSelected(data) },
			{ EventTriggerType.Submit, () => ev.OnSubmit(data) },
		};
		List<EventTriggerType> reached = new List<EventTriggerType>();
		// One listener per trigger type records which trigger fired, so each handler call below
		// must reach exactly the listeners of its own type.
		foreach (EventTriggerType type in handlers.Keys) ev.SetListener(type, e => reached.Add(type));
		foreach (Action handler in handlers.Values) handler();
		ev.OnEndEdit();
		// Every handler reaches its own type once, and OnEndEdit additionally fires the Submit
		// listeners, hence the extra Submit at the end.
		Assert.Equal(handlers.Keys.Append(EventTriggerType.Submit), reached);

		// Id 7 is padded to the asset name Audio_00007 served above; the click spawns an object
		// named after the sound that plays that clip.
		ev.clickAudioId = 7;
		ev.OnPointerClick(Pointer);
		RunUntil(() => GameObject.Find("Sound_Audio_00007") != null);
		AudioSource source = GameObject.Find("Sound_Audio_00007").GetComponent<AudioSource>();
		Assert.Same(clip, source.clip);
		Assert.True(source.isPlaying);

		UIEvent scaled = new GameObject("Scaled").AddComponent<UIEvent>();
		scaled.transform.localScale = new Vector3(2f, 2f, 2f);
		scaled.clickScale = true;
		// A frame runs before the press so the component has started before the press arrives.
		EngineHost.Frame();
		scaled.OnPointerDown(Pointer);
		EngineHost.RunFrames(6);
		// Pressing grows the scale by a tenth, 2 to 2.2, over the next frames, and releasing
		// returns it to the starting 2.
		Assert.Equal(new Vector3(2.2f, 2.2f, 2.2f), scaled.transform.localScale);
		scaled.OnPointerUp(Pointer);
		EngineHost.RunFrames(6);
		Assert.Equal(new Vector3(2f, 2f, 2f), scaled.transform.localScale);
	}

	[Fact]
	public void DropdownNotifiesLuaOnValueAndCloseAndLetsTheHookVetoOpening()
	{
		StartGame();
		GameObject root = new GameObject("Root", typeof(RectTransform), typeof(Canvas));
		UIDropdown dropdown = AddChild<UIDropdown>(root, "Dropdown");
		GameObject template = AddChild<RectTransform>(dropdown.gameObject, "Template").gameObject;
		AddChild<Text>(AddChild<Toggle>(template, "Item").gameObject, "Label");
		template.SetActive(false);
		dropdown.template = template.GetComponent<RectTransform>();
		foreach (string option in new[] { "red", "green", "blue" }) dropdown.AddOption(option);
		dropdown.AddListener(Lua.luaState.GetFunction("OnA", false));
		dropdown.AddListener(Lua.luaState.GetFunction("OnA", false));
		dropdown.AddListener(Lua.luaState.GetFunction("OnB", false));
		// Reads the Lua calls sorted, because the order in which listeners run is not fixed; the
		// sort still shows how many times each ran.
		Func<string> seen = () => string.Join(",", ((string)Lua.DoString("return table.concat(seen, ',')")[0]).Split(',').OrderBy(s => s));

		dropdown.value = 1;
		// Setting value 1 calls OnA once despite its two registrations, and OnB once.
		Assert.Equal("a1,b1", seen());
		Assert.Equal(new[] { "red", "green", "blue" }, dropdown.options.Select(o => o.text));

		dropdown.SetPointerClickListener(Lua.luaState.GetFunction("Allow", false));
		dropdown.OnPointerClick(Pointer);
		// While the Lua hook returns false the click opens no list.
		Assert.Null(dropdown.transform.Find("Dropdown List"));
		Lua.DoString("allow = true");
		dropdown.OnPointerClick(Pointer);
		Transform list = dropdown.transform.Find("Dropdown List");
		Toggle[] items = list.GetComponentsInChildren<Toggle>();

		// Picking an item sets the value through the base class: the listeners hear of it when the list closes.
		items[2].OnPointerClick(Pointer);
		EngineHost.Frame();
		Assert.Null(dropdown.transform.Find("Dropdown List"));
		// Item 2 only changed the value through the base class; the a2 and b2 calls arrive after
		// the list is closed and a frame has run.
		Assert.Equal("a1,a2,b1,b2", seen());

		// Removing the hook lets a click open the list unconditionally.
		dropdown.SetPointerClickListener(null);
		dropdown.OnPointerClick(Pointer);
		Assert.NotNull(dropdown.transform.Find("Dropdown List"));
	}

	[Fact]
	public void TextTurnsUrlAndQuadTagsIntoClickableBoxesAndImages()
	{
		StartGame();
		LoadAtlas();
		Camera camera = new GameObject("UICamera").AddComponent<Camera>();
		camera.tag = "UICamera";
		camera.orthographic = true;
		// An orthographic size of half the screen height keeps screen pixels and UI units at the
		// same scale, so the click offsets below match the layout coordinates.
		camera.orthographicSize = Screen.height / 2f;
		UIText text = AddChild<UIText>(null, "Label");
		text.rectTransform.sizeDelta = new Vector2(400f, 100f);
		text.fontSize = 20;
		text.text = "Go <url=shop>here</url> <quad a=Emoji s=fire w=30 h=30 c=3 o=2 size=24 />!";
		EngineHost.RunFrames(2);

		// The url tags are stripped from the shown text while the quad tag stays, its glyph slot
		// giving the icon its place.
		Assert.Equal("Go here <quad a=Emoji s=fire w=30 h=30 c=3 o=2 size=24 />!", text.text);
		UIGifImage[] images = text.GetComponentsInChildren<UIGifImage>();
		Assert.Equal(2, images.Length);
		// Characters are 10 wide and 20 high from the top-left corner (-200, 50): "here" spans x -170 to -130.
		RectTransform underline = images[0].image.rectTransform;
		Assert.Null(images[0].image.sprite);
		// The link box is the text run plus one unit, 40 + 1 = 41 wide and 2.1 high, with its
		// centre half a unit right of the run's centre -150.
		Assert.Equal(new Vector2(41f, 2.1f), underline.sizeDelta);
		Assert.Equal(new Vector2(-149.5f, 30f), underline.anchoredPosition);
		// The quad (24 wide) starts at x -120 and ends at y 26; the image is centred on it, raised by h/2 - o.
		RectTransform icon = images[1].image.rectTransform;
		Assert.Equal("fire", images[1].image.sprite.name);
		Assert.Equal(new Vector2(30f, 30f), icon.sizeDelta);
		Assert.Equal(new Vector2(-108f, 39f), icon.anchoredPosition);

		Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
		// With the camera centred, screen centre plus (-100, 40) maps to local (-100, 40), right
		// of the link's span, so no url is reported.
		text.OnPointerClick(new PointerEventData(null) { position = center + new Vector2(-100f, 40f) });
		Assert.Equal(0.0, Lua.DoString("return #urls")[0]);
		text.OnPointerClick(new PointerEventData(null) { position = center + new Vector2(-150f, 40f) });
		// At x -150 the click lands on here and Lua receives the link id shop and the raw screen
		// position of the click.
		Assert.Equal("shop", Lua.DoString("return urls[1]")[0]);
		Assert.Equal(new object[] { center.x - 150.0, center.y + 40.0 }, Lua.DoString("return clickedAt.x, clickedAt.y"));

		// The second line is past the rect's height: the link and the quad on it get no vertices.
		UIText cut = AddChild<UIText>(null, "Cut");
		cut.rectTransform.sizeDelta = new Vector2(400f, 30f);
		cut.fontSize = 20;
		cut.text = "abcdefghi\n<url=x>jk</url> <quad a=Emoji s=fire w=30 h=30 c=3 o=2 size=24 />";
		EngineHost.RunFrames(2);
		// The two child images are still created for the cut line.
		Assert.Equal(2, cut.GetComponentsInChildren<UIGifImage>().Length);

		// The quad's three frames step every 0.3 s, then the round pauses for max(updateInterval, roundInterval).
		images[1].roundInterval = 1f;
		List<(float, string)> shown = new List<(float, string)>();
		float start = Time.time;
		RunUntil(() =>
		{
			string name = images[1].image.sprite.name;
			if (shown.Count == 0 || shown[shown.Count - 1].Item2 != name) shown.Add((Time.time - start, name));
			return Time.time - start > 2.2f;
		});
		Assert.Equal(new[] { "fire", "fire1", "fire2", "fire", "fire1" }, shown.Select(s => s.Item2).Take(5));
		// Times are sampled once per frame, so the pauses read a little above 1 s and 0.3 s, hence
		// the small upper margins.
		Assert.InRange(shown[3].Item1 - shown[2].Item1, 0.99f, 1.04f);
		Assert.InRange(shown[4].Item1 - shown[3].Item1, 0.29f, 0.34f);

		UIGifImage single = new GameObject("Single").AddComponent<UIGifImage>();
		single.SetSprite("Icons", "coin", 1);
		Assert.Equal("coin", single.image.sprite.name);
		single.SetSprite("Emoji", "fire", 5);
		// Asking for 5 frames yields 3, since the atlas holds only fire, fire1 and fire2.
		Assert.Equal(3, single.sprites.Count);

		UITextGif gif = new GameObject("Dots").AddComponent<UITextGif>();
		gif.texts = new[] { ".", "..", "..." };
		gif.interval = 0.5f;
		List<string> texts = new List<string>();
		start = Time.time;
		RunUntil(() =>
		{
			if (texts.Count == 0 || texts[texts.Count - 1] != gif.text.text) texts.Add(gif.text.text);
			return Time.time - start > 1.9f;
		});
		// The text starts empty, then shows one step every 0.5 s and wraps back to the first after
		// the third.
		Assert.Equal(new[] { "", ".", "..", "...", "." }, texts);
	}

	[Fact]
	public void ScrollContentRecyclesItemsAndSnapsToPages()
	{
		RectTransform panel = AddChild<RectTransform>(null, "Panel"), view = AddChild<RectTransform>(panel.gameObject, "Scroll");
		panel.sizeDelta = new Vector2(500f, 200f);
		view.anchorMin = view.sizeDelta = Vector2.zero;
		view.anchorMax = Vector2.one;
		ScrollRect scroll = view.gameObject.AddComponent<ScrollRect>();
		scroll.vertical = false;
		UIScrollOnCenter center = view.gameObject.AddComponent<UIScrollOnCenter>();
		center.pagePoint = AddChild<RectTransform>(view.gameObject, "Points");
		AddChild<Image>(center.pagePoint.gameObject, "Point");
		center.pageSwitch = AddChild<RectTransform>(view.gameObject, "Switch");
		GameObject prev = AddChild<Image>(center.pageSwitch.gameObject, "Image_Prev").gameObject, next = AddChild<Image>(center.pageSwitch.gameObject, "Image_Next").gameObject;
		RectTransform content = AddChild<RectTransform>(view.gameObject, "Content");
		content.anchorMin = content.anchorMax = content.pivot = new Vector2(0f, 1f);
		AddChild<UIEvent>(content.gameObject, "Item");
		UIScrollContent list = content.gameObject.AddComponent<UIScrollContent>();
		list.spacing = new Vector2(100f, 100f);
		RectTransform[] items = null;
		List<(int, int)> changes = new List<(int, int)>();
		List<int> roots = new List<int>();
		List<RectTransform> clicked = new List<RectTransform>();
		list.onInitialize = all => { items = all; foreach (RectTransform item in all) item.GetComponent<UIEvent>().SetListener(EventTriggerType.PointerClick, e => clicked.Add(item)); };
		list.onItemChange = (data, item) => { changes.Add((data, item)); return true; };
		list.onRootChange = roots.Add;

		// 500 wide: 5 columns plus 2 spare, 2 rows; 25 entries make 13 columns.
		list.Initialize(25);
		// Items are laid column by column, item i at column i / 2 and row i % 2; 7 columns of 2
		// rows give 14 items, and Initialize does not call onItemChange.
		Assert.Equal(14, items.Length);
		Assert.Empty(changes);
		items[3].GetComponent<UIEvent>().OnPointerClick(Pointer);
		Assert.Equal(new[] { items[3] }, clicked);
		list.Reset(25);
		// Reset fills every item with the entry of the same index, 0 to 13.
		Assert.Equal(Enumerable.Range(0, 14).Select(i => (i, i)), changes);
		// 25 entries over 2 rows need 13 columns of 100, giving content 1300 wide.
		Assert.Equal(new Vector2(1300f, 200f), content.rect.size);
		// Item 7 is column 3, row 1; cell centres sit at half the spacing, so x = 3 * 100 + 50 =
		// 350 and y = -(100 + 50) = -150.
		Assert.Equal(new Vector2(350f, -150f), items[7].anchoredPosition);
		Assert.True(items.All(i => i.gameObject.activeSelf));
		// One page per column start with 5 columns visible: 13 - 5 + 1 = 9 dots, and at page 0 the
		// previous arrow is hidden.
		Assert.Equal(9, center.pagePoint.GetComponentsInChildren<Image>().Length);
		Assert.False(prev.activeSelf);

		// A drag of 250 to the left ends past the nudge, on page 3, and recycles items 0-3 for entries 14-17.
		changes.Clear();
		foreach (IBeginDragHandler h in view.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(new PointerEventData(null) { position = new Vector2(400f, 0f) });
		scroll.OnDrag(new PointerEventData(null) { position = new Vector2(150f, 0f) });
		foreach (IEndDragHandler h in view.GetComponents<IEndDragHandler>()) h.OnEndDrag(Pointer);
		// Each page shifts the content by one column of 100, so page 3 rests at -300.
		RunUntil(() => content.anchoredPosition == new Vector2(-300f, 0f));
		Assert.Equal(3, center.currentPage);
		Assert.Equal(new[] { (14, 0), (15, 1), (16, 2), (17, 3) }, changes);
		// The root reported for page 3 is its first entry: 3 columns of 2 rows = 6.
		Assert.Equal(6, roots[roots.Count - 1]);
		// Item 1 now shows entry 15, column 7 row 1, so it moves to x = 7 * 100 + 50 = 750.
		Assert.Equal(new Vector2(750f, -150f), items[1].anchoredPosition);
		Image[] points = center.pagePoint.GetComponentsInChildren<Image>();
		// The current page's dot takes one colour and every other dot the second.
		Assert.Equal(new Color(124 / 255f, 110 / 255f, 129 / 255f, 1f), points[3].color);
		Assert.Equal(new Color(74 / 255f, 67 / 255f, 79 / 255f, 1f), points[0].color);
		Assert.True(prev.activeSelf && next.activeSelf);

		// Nine steps from page 3 stop at the last page, 8, where the next arrow hides.
		for (int i = 0; i < 9; i++) center.MoveToNext();
		Assert.Equal(8, center.currentPage);
		Assert.False(next.activeSelf);
		center.MoveToPrev();
		RunUntil(() => content.anchoredPosition == new Vector2(-700f, 0f));

		// At page 7 entries 12 to 25 are laid out: those past the data hide, and so does everything after a refusal.
		changes.Clear();
		list.Refresh(15);
		// With 15 entries only 12, 13 and 14 exist among those laid out; entry 14 goes to recycled
		// item 0, and items holding entries past 14 are hidden.
		Assert.Equal(new[] { (12, 12), (13, 13), (14, 0) }, changes);
		Assert.True(items[0].gameObject.activeSelf);
		Assert.False(items[1].gameObject.activeSelf);
		changes.Clear();
		// Refusing entry 13 hides its item and every item after it, so item 0 with entry 14 is not
		// even asked; Refresh without a count keeps 15.
		list.onItemChange = (data, item) => { changes.Add((data, item)); return data != 13; };
		list.Refresh();
		Assert.Equal(new[] { (12, 12), (13, 13) }, changes);
		Assert.True(items[12].gameObject.activeSelf);
		Assert.False(items[13].gameObject.activeSelf || items[0].gameObject.activeSelf);

		// A view lower than a row holds one row; 3 entries then fit, and the page stays 0.
		panel.sizeDelta = new Vector2(500f, 50f);
		// 50 high is less than one 100 row, so a single row of 5 columns holds all 3 entries and
		// no page move is needed.
		list.Reset(3);
		Assert.Equal(0, center.currentPage);
	}

	[Fact]
	public void AnchorWaitDragThresholdAndAtlas()
	{
		RectTransform parent = AddChild<RectTransform>(null, "Panel");
		parent.sizeDelta = new Vector2(400f, 300f);
		Text label = AddChild<Text>(parent.gameObject, "Label");
		label.fontSize = 20;
		label.text = "<color=#ffcc00>abcd</color>";
		label.rectTransform.anchoredPosition = new Vector2(10f, 20f);
		UITextAnchor anchor = AddChild<UITextAnchor>(parent.gameObject, "Back");
		anchor.target = label;
		anchor.leftOffset = anchor.rightOffset = anchor.buttomOffset = anchor.topOffset = 5f;
		EngineHost.Frame();
		// Color tags add no width: four 10-wide characters make 40, plus 5 on each side gives 50,
		// and the 20-high line plus 10 gives 30.
		Assert.Equal(new Vector2(50f, 30f), anchor.rectTransform.rect.size);
		Assert.Equal(new Vector2(10f, 20f), anchor.rectTransform.anchoredPosition);
		label.text = "abcdefgh";
		EngineHost.Frame();
		// Eight characters make 80 + 10 = 90 wide after the next frame.
		Assert.Equal(new Vector2(90f, 30f), anchor.rectTransform.rect.size);
		label.rectTransform.anchorMin = label.rectTransform.anchorMax = Vector2.zero;
		label.rectTransform.anchoredPosition = new Vector2(30f, 40f);
		EngineHost.Frame();
		Assert.Equal(Vector2.zero, anchor.rectTransform.anchorMax);
		// The background follows the label's anchors; its edges lie 5 outside the label's text
		// box: (30 - 5, 40 - 5) and (30 + 80 + 5, 40 + 20 + 5).
		Assert.Equal(new Vector2(25f, 35f), anchor.rectTransform.offsetMin);
		Assert.Equal(new Vector2(115f, 65f), anchor.rectTransform.offsetMax);

		int width = Screen.width;
		// The screen width is changed only for the one frame in which the component starts, and
		// restored before anything else reads it.
		Screen.width = 1920;
		GameObject system = new GameObject("EventSystem", typeof(EventSystem), typeof(AutoDragThreshold));
		EngineHost.Frame();
		Screen.width = width;
		// At 1920 wide the threshold comes out as 19 pixels.
		Assert.Equal(19, system.GetComponent<EventSystem>().pixelDragThreshold);

		Serve("ArtifactTW/ResourcePath_ANDROID.txt", "[{\"ExeVer\":\"" + ProjectSetting.BundleVersion + "\",\"DataVer\":\"7\"}]");
		Serve("ArtifactTW/7/LuaScripts/LuaScriptPathList.txt", "Logic/LuaArtifact.lua\r\n");
		ServeLua("ArtifactTW/7/LuaScripts/Logic/LuaArtifact.lua", Main);
		StartScene.Build();
		// The scene is started here by hand rather than through StartGame, so the loading screen
		// can be sampled from its first progress text.
		UIWait wait = Object.FindObjectOfType<UIWait>();
		List<string> texts = new List<string>();
		RunUntil(() =>
		{
			if (texts.Count == 0 || texts[texts.Count - 1] != wait.text_Progress.text) texts.Add(wait.text_Progress.text);
			// While the version check text shows, the progress slider stays hidden.
			if (texts.Count == 2) Assert.False(wait.slider_Progress.gameObject.activeSelf);
			return texts.Count > 1 && Artifact.state == Artifact.EState.Running;
		});
		Assert.Equal(ConstString.Inst.CheckingVersion, texts[1]);
		Assert.Equal(string.Format(ConstString.Inst.GameLoading, 1f), texts[texts.Count - 1]);
		Assert.True(wait.slider_Progress.gameObject.activeSelf);
		Assert.Equal(1f, wait.slider_Progress.value);

		CGAtlas atlas = LoadAtlas();
		// Lookups are per atlas name: the same sprite name in another atlas, or an atlas that was
		// never loaded, gives null.
		Assert.Same(atlas.sprites[0], CGAtlas.Get("Emoji", "fire"));
		Assert.Null(CGAtlas.Get("Icons", "fire"));
		Assert.Null(CGAtlas.Get("Nothing", "coin"));
	}
}
