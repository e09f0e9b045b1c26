/*
 * Exercises the media runtime inside the engine host: music, sound and voice channels, object
 * pools and asset caches, particle effects, occlusion culling, render-texture camera slots, scene
 * lighting helpers and a demo placer. Tests that need assets call Install first. Install serves
 * and writes matching bundle lists, registers the given objects in one bundle and waits for
 * CGResource to finish initializing. Loads are then counted through the shared log with Count.
 * Most tests pump frames through EngineHost or RunUntil and check object names, component state
 * and load counts; names such as Music_Audio_00017 follow from the numeric ids passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class MediaTests : EngineTest
{
	/// <summary>An installed game (version 7, lists as on the server) whose bundle "media" holds the
	/// given engine objects under their names, so CGResource.Load finds them.</summary>
	void Install(params UnityEngine.Object[] assets)
	{
		// The remote resource path list names the current bundle version with data version 7,
		// matching the resources container version and the 7 in the served list paths below.
		Serve("ArtifactTW/ResourcePath_ANDROID.txt", "[{\"ExeVer\":\"" + ProjectSetting.BundleVersion + "\",\"DataVer\":\"7\"}]");
		// packages holds only a placeholder base bundle; resources carries the single media
		// bundle, whose asset list names every given object as Assets/<name>.asset.
		BundleContainer packages = new BundleContainer(), resources = new BundleContainer { version = "7" };
		packages.AddAssetsInfo("base", new BundleInfo("base", "base", 1, 0, false, null, null));
		resources.AddAssetsInfo("media", new BundleInfo("media", "media", 1, 0, false, new List<string>(Array.ConvertAll(assets, a => "Assets/" + a.name + ".asset")), null));
		// Each object is registered with the host under its own name, so a load from the media
		// bundle returns that very instance and tests can compare with Assert.Same.
		foreach (UnityEngine.Object asset in assets) EngineHost.PlaceInBundle("media", asset.name, asset);
		// A local media.unity3d file must exist in the persistent folder; its contents are only a
		// marker string.
		File.WriteAllText(Path.Combine(persistent, "media.unity3d"), "media");
		// Each list is written locally and served remotely with identical JSON, so the local and
		// server copies agree.
		foreach (KeyValuePair<string, BundleContainer> list in new Dictionary<string, BundleContainer> { { "BasePackage/BasePackageList.txt", packages }, { "Resources/ResourceList.txt", resources } })
		{
			File.WriteAllText(Path.Combine(persistent, Path.GetFileName(list.Key)), JsonConvert.SerializeObject(list.Value));
			Serve("ArtifactTW/7/Android/" + list.Key, JsonConvert.SerializeObject(list.Value));
		}
		// Initialization completes over later frames; RunUntil pumps frames until the initialized
		// flag is set, so no test loads before the lists are read.
		CGResource.Initialize();
		RunUntil(() => CGResource.initialized);
	}

	/// <summary>
	/// Holds the log lock while filtering; tests pass "LoadAsset &lt;name&gt;" to prove how many
	/// times an asset was loaded.
	/// </summary>
	int Count(string text) { lock (log) return log.FindAll(l => l.Contains(text)).Count; }

	static T[] All<T>(string name) where T : Component
	{
		// Destroyed objects drop out of this search, which is how tests detect that fades and
		// stops have ended.
		return Array.FindAll(UnityEngine.Object.FindObjectsOfType<T>(), c => c.name == name);
	}

	static AudioClip Clip(string name, float seconds)
	{
		// The clip is mono at CGAudio.RecordFrequency with seconds × frequency samples, truncated;
		// 0.5 seconds gives half the frequency. The 0.5 amplitude sine keeps many samples above
		// the 0.1 threshold checked after a voice round trip.
		AudioClip clip = AudioClip.Create(name, (int)(seconds * CGAudio.RecordFrequency), 1, CGAudio.RecordFrequency, false);
		float[] data = new float[clip.samples];
		for (int i = 0; i < data.Length; i++) data[i] = 0.5f * Mathf.Sin(i * 0.2f);
		clip.SetData(data, 0);
		return clip;
	}

	[Fact]
	public void AudioPlaysFadesSwitchesAndRoundTripsVoice()
	{
		// Ids map to five-digit asset names, so 17, 18 and 19 load Audio_00017, Audio_00018 and
		// Audio_00019; the last is short, so its sound object ends within the test.
		Install(Clip("Audio_00017", 2f), Clip("Audio_00018", 2f), Clip("Audio_00019", 0.5f));
		CGAudio.PlayMusic(17);
		RunUntil(() => All<CGAudio>("Music_Audio_00017").Length == 1);
		CGAudio first = All<CGAudio>("Music_Audio_00017")[0];
		Assert.True(first.audioSource.isPlaying && first.audioSource.loop);
		// Music starts near silent and fades up: under 0.1 at first, and at least 0.8 after 30
		// frames.
		Assert.True(first.audioSource.volume < 0.1f);
		EngineHost.RunFrames(30);
		Assert.True(first.audioSource.volume >= 0.8f);
		// Asking for the music that is already playing must not create a second object.
		CGAudio.PlayMusic(17);
		EngineHost.RunFrames(2);
		Assert.Single(All<CGAudio>("Music_Audio_00017"));

		CGAudio.PlayMusic(18);
		RunUntil(() => All<CGAudio>("Music_Audio_00018").Length == 1);
		CGAudio second = All<CGAudio>("Music_Audio_00018")[0];
		EngineHost.RunFrames(5);
		// Five frames into the switch both tracks overlap: the old one is fading down while the
		// new one has risen above zero. The old object is destroyed once its fade ends.
		Assert.True(first.audioSource.volume < 0.8f && second.audioSource.volume > 0f);
		RunUntil(() => first == null);
		CGAudio.PlayMusic(17);
		EngineHost.RunFrames(2);
		Assert.Single(All<CGAudio>("Music_Audio_00017"));
		// Playing 17 again after its object was destroyed still logs only one load, so the clip
		// stays cached after the object is gone.
		Assert.Equal(1, Count("LoadAsset Audio_00017"));

		// With music off, the existing music source is muted while a new sound plays unmuted, so
		// each channel is switched separately.
		CGAudio.SwitchMusic(false);
		CGAudio.PlaySound(19);
		RunUntil(() => All<CGAudio>("Sound_Audio_00019").Length == 1);
		CGAudio sound = All<CGAudio>("Sound_Audio_00019")[0];
		Assert.True(All<CGAudio>("Music_Audio_00017")[0].audioSource.mute);
		Assert.True(sound.audioSource.isPlaying && !sound.audioSource.mute);

		AudioClip said = Clip("said", 0.2f);
		int encoded;
		byte[] voice = CGAudio.Compress(said, out encoded);
		// Compress reports a positive encoded length and returns fewer bytes than two per sample,
		// which is smaller than 16-bit PCM.
		Assert.True(encoded > 0 && voice.Length < said.samples * 2);
		// PlayClip decodes at once; no frames run before the played object is looked up.
		CGAudio.PlayClip(voice, encoded);
		CGAudio played = All<CGAudio>("Sound_Audio_65535")[0];
		// The decoded clip keeps the original sample count and is not silent; values are only
		// checked against 0.1, not for an exact match.
		Assert.Equal(said.samples, played.audioSource.clip.samples);
		float[] back = new float[said.samples];
		played.audioSource.clip.GetData(back, 0);
		Assert.Contains(back, s => Mathf.Abs(s) > 0.1f);

		// Sound and voice switches are independent: muting sound leaves the voice clip audible
		// until SwitchVoice(false).
		CGAudio.SwitchSound(false);
		Assert.True(sound.audioSource.mute);
		Assert.False(played.audioSource.mute);
		CGAudio.SwitchVoice(false);
		Assert.True(played.audioSource.mute);
		CGAudio.SwitchMusic(true);
		CGAudio.SwitchSound(true);
		CGAudio.SwitchVoice(true);
		// Turning every channel back on does not revive the 0.5 s sound; after 16 more frames its
		// object has been destroyed.
		EngineHost.RunFrames(16);
		Assert.True(sound == null);
	}

	[Fact]
	public void PoolClonesAndReusesAndCacheLoadsOnceUntilCleared()
	{
		GameObject monster = new GameObject("Monster");
		TextAsset table = new TextAsset("items") { name = "Items" };
		Install(monster, table);
		using (LuaState L = new LuaState())
		{
			// In the Lua helpers, got appends each delivered object to gos and keeps its extra
			// arguments in last. cached counts deliveries in assets and keeps the latest asset in
			// asset_.
			L.DoString("gos = {} function got(go, arg) gos[#gos + 1] = go last = arg end function cached(asset) assets = (assets or 0) + 1 asset_ = asset end");
			CGPool pool = CGPool.Create("Monster");
			// The first Get must load the prefab, so the callback arrives on a later frame; the
			// extra argument comes back packed in an array, as asserted below.
			pool.Get(L.GetFunction("got", false), "a");
			RunUntil(() => L.DoString("return #gos")[0] is double n && n == 1);
			GameObject one = (GameObject)L.DoString("return gos[1]")[0];
			Assert.Equal(new object[] { "a" }, (object[])L.DoString("return last")[0]);
			Assert.NotSame(monster, one);
			// The delivered object is a clone, renamed with a trailing underscore and parented
			// under the pool.
			Assert.Equal("Monster_", one.name);
			Assert.Equal(pool.transform, one.transform.parent);

			// Recover deactivates the object and makes it available again. The next Get hands back
			// that same instance, and the one after clones a new one. Both happen without another
			// load and without running frames.
			pool.Recover(one);
			Assert.False(one.activeSelf);
			pool.Get(L.GetFunction("got", false));
			pool.Get(L.GetFunction("got", false));
			Assert.Equal(3.0, L.DoString("return #gos")[0]);
			Assert.Same(one, L.DoString("return gos[2]")[0]);
			Assert.NotSame(one, L.DoString("return gos[3]")[0]);
			Assert.Equal(1, Count("LoadAsset Monster"));

			CGCache cache = CGCache.Create("Tables");
			cache.Get("Items", L.GetFunction("cached", false));
			RunUntil(() => L.DoString("return assets")[0] != null);
			// A second Get for a loaded key is answered at once: the counter reaches 2 with no
			// frame run, the same TextAsset instance is passed and only one load is logged.
			cache.Get("Items", L.GetFunction("cached", false));
			Assert.Equal(2.0, L.DoString("return assets")[0]);
			Assert.Same(table, L.DoString("return asset_")[0]);
			Assert.Equal(1, Count("LoadAsset Items"));
			EngineHost.RunFrames(2);
			// One AssetBundle stays loaded while the cache holds the asset; Clear unloads it, and
			// the next Get loads Items a second time.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<AssetBundle>());

			cache.Clear();
			EngineHost.RunFrames(2);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<AssetBundle>());
			cache.Get("Items", L.GetFunction("cached", false));
			RunUntil(() => Count("LoadAsset Items") == 2 && L.DoString("return assets")[0] is double n && n == 3);
		}
	}

	static GameObject Effect(string name, params float[] delayAndDuration)
	{
		// One ParticleSystem child is built per (delay, duration) pair, named by the pair's start
		// index (Part0, Part2, …); with no pairs the root has no systems.
		GameObject effect = new GameObject(name);
		for (int i = 0; i < delayAndDuration.Length; i += 2)
		{
			GameObject part = new GameObject("Part" + i);
			part.transform.SetParent(effect.transform);
			ParticleSystem system = part.AddComponent<ParticleSystem>();
			system.startDelay = delayAndDuration[i];
			system.duration = delayAndDuration[i + 1];
		}
		return effect;
	}

	static GameObject[] Playing(string name) { return Array.ConvertAll(All<CGParticle>(name), p => p.gameObject); }

	[Fact]
	public void ParticlesPlayWithTheLayerRuleLiveTheirDurationAndStop()
	{
		// Particle_00012 has parts (0.5 s delay, 2 s) and (0 s, 1.5 s), so it should live the
		// longer of 0.5 + 2 = 2.5 s and 1.5 s. Particle_00013 is used as the loop.
		Install(Effect("Particle_00012", 0.5f, 2f, 0f, 1.5f), Effect("Particle_00013", 0f, 1f));
		GameObject parent = new GameObject("Parent") { layer = 3 }, other = new GameObject("Other");
		CGParticle.Play(12, parent.transform, new Vector3(1, 2, 3));
		RunUntil(() => Playing("Particle_00012").Length == 1);
		GameObject first = Playing("Particle_00012")[0];
		float started = Time.time;
		Assert.Equal(parent.transform, first.transform.parent);
		Assert.Equal(new Vector3(1, 2, 3), first.transform.localPosition);
		// Under a parent, the effect and its children take the parent's layer, here 3.
		Assert.True(first.layer == 3 && first.transform.GetChild(1).gameObject.layer == 3);
		// Two more plays of 12 follow. With no parent, the effect goes under particleRoot with the
		// given rotation. An explicit layer number overrides the parent's layer, so the one under
		// other gets 7.
		CGParticle.Play(12, new Vector3(4, 0, 0), Quaternion.Euler(0, 90, 0));
		CGParticle.Play(12, other.transform, 7);
		CGParticle.PlayLoop(13, parent.transform, 5);
		RunUntil(() => Playing("Particle_00013").Length == 1);
		GameObject[] plays = Playing("Particle_00012");
		Assert.Equal(3, plays.Length);
		GameObject rooted = Array.Find(plays, g => g.transform.parent == CGParticle.particleRoot.transform);
		// The effect without a parent is on layer 11, as asserted.
		Assert.True(rooted.layer == 11 && rooted.transform.localRotation == Quaternion.Euler(0, 90, 0));
		Assert.Equal(7, Array.Find(plays, g => g.transform.parent == other.transform).layer);
		// Three plays of 12 log a single load, so the prefab is cached.
		Assert.Equal(1, Count("LoadAsset Particle_00012"));
		RunUntil(() => first == null);
		// The first instance is destroyed about 2.5 s after it appeared, matching the longest
		// delay plus duration.
		Assert.InRange(Time.time - started, 2.45f, 2.55f);
		EngineHost.RunFrames(60);
		// The loop of 13, whose single part lasts 1 s, is still alive 60 frames later.
		Assert.Single(Playing("Particle_00013"));

		// PlayTween moves the effect through the given local points in order; after 37 and after
		// 74 frames it is within 0.2 of each point.
		CGParticle.PlayTween(12, parent.transform, Vector3.zero, new[] { new Vector3(0, 0, 5), new Vector3(5, 0, 5) });
		GameObject moving = Array.Find(Playing("Particle_00012"), g => g.transform.parent == parent.transform);
		EngineHost.RunFrames(37);
		Assert.True(Vector3.Distance(new Vector3(0, 0, 5), moving.transform.localPosition) < 0.2f);
		EngineHost.RunFrames(37);
		Assert.True(Vector3.Distance(new Vector3(5, 0, 5), moving.transform.localPosition) < 0.2f);

		CGParticle.Play(12, parent.transform);
		CGParticle.Play(12, other.transform);
		// Stop with a parent removes only the instances under that parent; Stop(id) then removes
		// the rest of that id but leaves the loop of 13.
		CGParticle.Stop(12, parent.transform);
		EngineHost.Frame();
		Assert.Equal(other.transform, Assert.Single(Playing("Particle_00012")).transform.parent);
		CGParticle.Stop(12);
		EngineHost.Frame();
		Assert.Empty(Playing("Particle_00012"));
		Assert.Single(Playing("Particle_00013"));

		// Switching particles off removes the running loop, and of the two plays that follow only
		// one instance appears.
		CGParticle.SwitchParticle(false);
		EngineHost.Frame();
		Assert.Empty(Playing("Particle_00013"));
		CGParticle.Play(12, parent.transform);
		CGParticle.Play(12, parent.transform, true);
		EngineHost.Frame();
		Assert.Single(Playing("Particle_00012"));
		CGParticle.SwitchParticle(true);
		// Stop with no arguments clears every CGParticle.
		CGParticle.Stop();
		EngineHost.Frame();
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<CGParticle>());
	}

	[Fact]
	public void ParticleCacheReleasesOldPrefabsOnceItHoldsOverAHundred()
	{
		GameObject[] effects = new GameObject[101];
		// This builds 101 effects with ids 100 to 200, named as five-digit ids such as
		// Particle_00100; none has particle parts.
		for (int i = 0; i < effects.Length; i++) effects[i] = Effect("Particle_" + (100 + i).ToString("00000"));
		Install(effects);
		// Playing all of them as loops loads each prefab once, so the cache holds 101 prefabs, one
		// over a hundred.
		for (int i = 0; i < effects.Length; i++) CGParticle.PlayLoop((ushort)(100 + i));
		RunUntil(() => UnityEngine.Object.FindObjectsOfType<CGParticle>().Length == effects.Length);
		// More than a second of real time passes before the frame that follows.
		System.Threading.Thread.Sleep(1100);
		EngineHost.Frame();
		// Afterwards 200, the last one loaded, is still cached and shows one load, while 150 is
		// loaded a second time, so older prefabs were released.
		CGParticle.Play(200);
		CGParticle.Play(150);
		CGParticle.Play(200);
		RunUntil(() => Count("LoadAsset Particle_00150") == 2);
		Assert.Equal(1, Count("LoadAsset Particle_00200"));
	}

	static GameObject Occludee(string name, Vector3 position, float radius, IOCcomp[] made, int index)
	{
		// The renderer sits on the object at position, with its sphere collider on a child; the
		// IOCcomp is stored in made[index] so the caller keeps every component.
		GameObject g = new GameObject(name);
		g.transform.position = position;
		g.AddComponent<MeshRenderer>();
		GameObject collider = new GameObject(name + "Collider");
		collider.transform.SetParent(g.transform, false);
		collider.AddComponent<SphereCollider>().radius = radius;
		made[index] = g.AddComponent<IOCcomp>();
		return g;
	}

	[Fact]
	public void OcclusionShowsWhatRaysHitAndHidesItAfterTheDelay()
	{
		IOC ioc = new GameObject("IOC").AddComponent<IOC>();
		// Settings are a hide delay of 3, a 1 degree ray spread, and mask 1, which is layer 0,
		// where new test objects sit by default.
		ioc.hideDelay = 3;
		ioc.raysFov = 1f;
		ioc.layerMask = 1;
		IOC.ClearBoundingSphere();
		Camera camera = new GameObject("Main").AddComponent<Camera>();
		// AddCamera sets the camera's far plane to 100 and gives it a trigger sphere collider.
		IOC.AddCamera(camera);
		Assert.Equal(100f, camera.farClipPlane);
		Assert.True(camera.GetComponent<SphereCollider>().isTrigger);
		IOCcomp[] comps = new IOCcomp[3];
		Renderer ahead = Occludee("Ahead", new Vector3(0, 0, 20), 1f, comps, 0).GetComponent<Renderer>();
		Renderer aside = Occludee("Aside", new Vector3(6, 0, 10), 2f, comps, 1).GetComponent<Renderer>();
		Renderer far = Occludee("Far", new Vector3(-30, 0, 100), 2f, comps, 2).GetComponent<Renderer>();

		// The viewport rays (1 degree wide) reach only what is straight ahead.
		EngineHost.RunFrames(3);
		Assert.True(ahead.enabled);
		Assert.False(aside.enabled || far.enabled);

		// A bounding sphere inside the view draws rays to it; one beyond the view distance does not.
		IOC.AddBoundingSphere(new BoundingSphere(new Vector3(6, 0, 10), 1f));
		// This sphere lies √(30² + 100²) ≈ 104.4 units from the camera, past the 100 unit far
		// plane set by AddCamera.
		IOC.AddBoundingSphere(new BoundingSphere(new Vector3(-30, 0, 100), 1f));
		EngineHost.Frame();
		Assert.True(aside.enabled);
		Assert.False(far.enabled);
		IOC.ClearBoundingSphere();
		// After the spheres are cleared, aside stays shown for the three frames of hideDelay and
		// is hidden on the fourth.
		EngineHost.RunFrames(3);
		Assert.True(aside.enabled);
		EngineHost.Frame();
		Assert.False(aside.enabled);
	}

	[Fact]
	public void RenderTexturesDrawIntoCameraSlots()
	{
		GameObject stage = new GameObject("Stage"), host = new GameObject("RenderTextures");
		Camera template = new GameObject("Template").AddComponent<Camera>();
		template.transform.SetParent(stage.transform);
		// The host is inactive while the component is added, so templateCamera is set before
		// activation. On activation the template is renamed RenderTextureCamera (1), deactivated
		// and given a 512 wide target.
		host.SetActive(false);
		CGRenderTexture textures = host.AddComponent<CGRenderTexture>();
		textures.templateCamera = template;
		host.SetActive(true);
		Assert.Equal("RenderTextureCamera (1)", template.name);
		Assert.False(template.gameObject.activeSelf);
		Assert.Equal(512, template.targetTexture.width);

		GameObject hero = new GameObject("Hero"), other = new GameObject("Other");
		// Slot 2 gets a camera named RenderTextureCamera (3), one past the slot index, 20 units
		// along x under the template's parent. The drawn object is parented to it at height 1.5
		// and 5 units ahead, on layer 9.
		RenderTexture texture = CGRenderTexture.Draw(2, hero, 1.5f);
		Camera slot2 = hero.transform.parent.GetComponent<Camera>();
		Assert.Equal("RenderTextureCamera (3)", slot2.name);
		Assert.Same(slot2.targetTexture, texture);
		Assert.Equal(new Vector3(20, 0, 0), slot2.transform.localPosition);
		Assert.Equal(stage.transform, slot2.transform.parent);
		Assert.Equal(new Vector3(0, 1.5f, 5), hero.transform.localPosition);
		Assert.Equal(9, hero.layer);
		Assert.True(slot2.gameObject.activeSelf);
		Assert.Equal(3, stage.transform.childCount);

		// Drawing into the same slot returns the same texture and destroys the previous object one
		// frame later.
		Assert.Same(texture, CGRenderTexture.Draw(2, other));
		EngineHost.Frame();
		Assert.True(hero == null);
		Assert.Equal(slot2.transform, other.transform.parent);
		GameObject line = new GameObject("Line");
		// The minimap line has its own camera at x −10, apart from the numbered slots.
		RenderTexture lineTexture = CGRenderTexture.DrawMiniMapLine(line);
		Camera lineCamera = line.transform.parent.GetComponent<Camera>();
		Assert.Equal("RenderTextureMiniMapLineCamera", lineCamera.name);
		Assert.Same(lineCamera.targetTexture, lineTexture);
		Assert.Equal(new Vector3(-10, 0, 0), lineCamera.transform.localPosition);
		Assert.True(lineCamera.gameObject.activeSelf && line.layer == 9);

		// Stopping slot 5 is harmless; stopping slot 2 deactivates its camera and destroys what it
		// showed.
		CGRenderTexture.Stop(5);
		CGRenderTexture.Stop(2);
		EngineHost.Frame();
		Assert.False(slot2.gameObject.activeSelf);
		Assert.True(other == null);
		CGRenderTexture.Draw(1, new GameObject("Pet"));
		// After StopAll no camera named RenderTextureCamera is left, the template included.
		CGRenderTexture.StopAll();
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Camera>(), c => c.name.StartsWith("RenderTextureCamera"));

		// The scene loaded again makes its own template camera slot 0.
		UnityEngine.Object.Destroy(stage);
		UnityEngine.Object.Destroy(host);
		EngineHost.Frame();
		host = new GameObject("RenderTextures");
		host.SetActive(false);
		template = host.AddComponent<CGRenderTexture>().templateCamera = new GameObject("Template").AddComponent<Camera>();
		host.SetActive(true);
		Assert.Equal("RenderTextureCamera (1)", template.name);
		Assert.Same(template.targetTexture, CGRenderTexture.Draw(0, null));
	}

	[Fact]
	public void SceneHelpersStoreAndRestoreLightingAndCloudsFollowTheAnchor()
	{
		Texture2D kept = new Texture2D(4, 4) { name = "kept" }, near = new Texture2D(4, 4) { name = "near" }, added = new Texture2D(4, 4) { name = "added" };
		Material sky = new Material(Shader.Find("Skybox")) { name = "sky" }, clouds = new Material(Shader.Find("Cloud")) { name = "clouds" };
		RenderSettings.fogColor = new Color(1, 0, 0);
		RenderSettings.fogStartDistance = 10;
		RenderSettings.fogEndDistance = 90;
		RenderSettings.skybox = sky;
		LightmapSettings.lightmaps = new[] { new LightmapData { lightmapFar = kept, lightmapNear = near } };
		GameObject lit = new GameObject("Lit");
		MeshRenderer litRenderer = lit.AddComponent<MeshRenderer>();
		litRenderer.lightmapIndex = 3;
		litRenderer.lightmapScaleOffset = new Vector4(0.5f, 0.5f, 0.25f, 0);
		SceneInfoHelper stored;
		LightmapInfoHelper litInfo;
		// With isPlaying false the helpers record the current settings instead of applying them;
		// the finally block restores play mode even if a step throws.
		Application.isPlaying = false;
		try
		{
			stored = new GameObject("Scene").AddComponent<SceneInfoHelper>();
			litInfo = lit.AddComponent<LightmapInfoHelper>();
			EngineHost.Frame();
		}
		finally { Application.isPlaying = true; }
		Assert.Equal(new object[] { new Color(1, 0, 0), 10f, 90f, sky }, new object[] { stored.fogColor, stored.fogStartDistance, stored.fogEndDistance, stored.skybox });
		// Only the far lightmap textures are stored.
		Assert.Equal(new[] { kept }, stored.lightmaps);
		Assert.Equal(3, litInfo.lightmapIndex);
		Assert.Equal(new Vector4(0.5f, 0.5f, 0.25f, 0), litInfo.lightmapScaleOffset);

		// A cloud follows the anchor; with scrollSpeed 0.5 its material's texture offset x becomes
		// Time.time × 0.5.
		SceneCloud.anchor = new GameObject("Anchor").transform;
		SceneCloud.anchor.position = new Vector3(5, 3, 7);
		GameObject cloudA = new GameObject("CloudA"), cloudB = new GameObject("CloudB");
		cloudA.AddComponent<MeshRenderer>().sharedMaterial = clouds;
		cloudB.AddComponent<MeshRenderer>().sharedMaterial = clouds;
		cloudA.AddComponent<SceneCloud>();
		cloudB.AddComponent<SceneCloud>().scrollSpeed = 0.5f;
		RenderSettings.fogColor = new Color(0, 0, 1);
		RenderSettings.skybox = null;
		GameObject sceneObject = new GameObject("Scene2");
		sceneObject.AddComponent<Light>();
		// This helper is added in play mode, so on the next frame it applies its values to
		// RenderSettings, lightmaps and the Light. terrainInfo pushes its index and scale offset
		// to its Terrain, and litInfo, with setValue set, pushes to its renderer.
		SceneInfoHelper restore = sceneObject.AddComponent<SceneInfoHelper>();
		restore.fogColor = new Color(0, 1, 0);
		restore.skybox = sky;
		restore.cloudMaterial = clouds;
		restore.lightmaps = new[] { kept, added };
		LightmapInfoHelper terrainInfo = new GameObject("Ground").AddComponent<LightmapInfoHelper>();
		Terrain terrain = terrainInfo.gameObject.AddComponent<Terrain>();
		terrainInfo.lightmapIndex = 1;
		terrainInfo.lightmapScaleOffset = new Vector4(2, 2, 0, 0);
		litInfo.lightmapIndex = 0;
		litInfo.setValue = true;
		EngineHost.Frame();

		Assert.Equal(new Color(0, 1, 0), RenderSettings.fogColor);
		Assert.Same(sky, RenderSettings.skybox);
		Assert.Equal(new[] { kept, added }, Array.ConvertAll(LightmapSettings.lightmaps, l => l.lightmapFar));
		// Rebuilt lightmaps carry far textures only; an error naming the dropped near texture is
		// logged, and none names kept.
		Assert.Null(LightmapSettings.lightmaps[0].lightmapNear);
		Assert.True(Logged("Error: near (UnityEngine.Texture2D)"));
		Assert.False(Logged("kept (UnityEngine.Texture2D)"));
		Assert.Equal(LightShadows.None, sceneObject.GetComponent<Light>().shadows);
		Assert.Equal(1, terrain.lightmapIndex);
		Assert.Equal(new Vector4(2, 2, 0, 0), terrain.lightmapScaleOffset);
		Assert.Equal(0, litRenderer.lightmapIndex);
		EngineHost.Frame();
		Assert.Same(clouds, cloudB.GetComponent<Renderer>().material);
		// cloudA takes the anchor's x and z (5, 7), with y at −10.
		Assert.Equal(new Vector3(5, -10, 7), cloudA.transform.position);
		Assert.Equal(Time.time * 0.5f, clouds.mainTextureOffset.x);

		// An empty list clears every lightmap.
		restore.lightmaps = null;
		// setValue makes the helper apply again on the next frame.
		restore.setValue = true;
		EngineHost.Frame();
		Assert.Empty(LightmapSettings.lightmaps);
		Assert.True(Logged("Error: added (UnityEngine.Texture2D)"));
	}

	[Fact]
	public void DemoPlacesPrefabsAndSequencerLogsFocus()
	{
		GameObject tree = new GameObject("Tree"), rock = new GameObject("Rock"), level = new GameObject("Level");
		// The level is inactive while the demo is configured; activating it places 20 clones of
		// the prefabs at y 2, with x and z from 70 to 930.
		level.SetActive(false);
		InitDemo_1 demo = level.AddComponent<InitDemo_1>();
		demo.Prefabs = new[] { tree, rock };
		demo.PrefabNum = 20;
		demo.PosY = 2;
		level.SetActive(true);
		List<Transform> placed = new List<Transform>(Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.EndsWith("(Clone)")));
		Assert.Equal(20, placed.Count);
		Assert.All(placed, t => Assert.True(t.position.y == 2 && t.position.x >= 70 && t.position.x <= 930 && t.position.z >= 70 && t.position.z <= 930));

		GameObject sequencer = new GameObject("Sequencer", typeof(SquencerMgrObject));
		// Losing focus logs nothing containing Focus; regaining focus does.
		sequencer.SendMessage("OnApplicationFocus", false);
		Assert.False(Logged("Focus"));
		sequencer.SendMessage("OnApplicationFocus", true);
		Assert.True(Logged("Focus"));
	}
}
