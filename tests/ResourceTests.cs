/*
 * Exercises CGResource's download, unpack and load pipeline against a local test server and the
 * temporary folders supplied by EngineTest. Helpers build the version tables, bundle lists
 * serialized as BundleContainer JSON, .zfp packs and LZ4-compressed bundles, and Serve them under
 * the data-version-7 Android folder. Initialize must run after the tables are served, because
 * CGResource.Initialize reads them and the tests wait on CGResource.initialized. Each test then
 * drives frames with RunUntil and checks results in persistent data, the written lists and the
 * shared log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LuaInterface;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class ResourceTests : EngineTest
{
	/// <summary>
	/// Server folder for data version 7 on Android; resource lists, base packages and sub area
	/// files are all served below it, matching the DataVer served in Initialize.
	/// </summary>
	const string Server = "ArtifactTW/7/Android/";

	/// <summary>Serves the version tables (data version 7, sub area TWSub) and runs CGResource.Initialize.</summary>
	void Initialize()
	{
		// The ExeVer of the single entry equals this build's BundleVersion, so this entry is the
		// one that selects data version 7.
		Serve("ArtifactTW/ResourcePath_ANDROID.txt", "[{\"ExeVer\":\"" + ProjectSetting.BundleVersion + "\",\"DataVer\":\"7\"}]");
		Serve("ArtifactTW/ResourcePath_Sub_ANDROID.txt", "[{\"Area\":\"TW\",\"SubPath\":\"TWSub\"}]");
		CGResource.Initialize();
		// Initialize finishes over several frames, so the flag is polled rather than checked once.
		RunUntil(() => CGResource.initialized);
	}

	static BundleInfo Bundle(string name, long crc, long size = 0, string asset = null)
	{
		// Only a non-null asset gives the bundle an asset list; size defaults to 0, and callers
		// pass the served byte length for bundles that must be downloaded.
		return new BundleInfo(name, "Bundles/" + name, crc, size, false, asset == null ? null : new List<string> { asset }, null);
	}

	static string List(string version, params BundleInfo[] bundles)
	{
		// The same JSON shape is written to disk and served, so the loader reads local and server
		// lists alike; the base package lists use an empty version.
		BundleContainer list = new BundleContainer { version = version };
		foreach (BundleInfo b in bundles) list.AddAssetsInfo(b.name, b);
		return JsonConvert.SerializeObject(list);
	}

	/// <summary>
	/// Reads back a list the loader wrote, to check what it recorded after a run.
	/// </summary>
	static BundleContainer ReadList(string path) { return JsonConvert.DeserializeObject<BundleContainer>(File.ReadAllText(path)); }

	/// <summary>A .zfp pack of (name, content) pairs.</summary>
	byte[] Pack(params string[] files)
	{
		// Arguments alternate name and content, so the count is halved: four strings give two
		// sources, and an odd trailing name is dropped by the integer division.
		ZSourceData[] sources = new ZSourceData[files.Length / 2];
		for (int i = 0; i < sources.Length; i++) sources[i] = new ZSourceData { name = files[2 * i], data = Encoding.UTF8.GetBytes(files[2 * i + 1]) };
		// Every call overwrites the same file, so its bytes are read out before the next pack is
		// built.
		string path = Path.Combine(root, "made.zfp");
		ZlibFilesPack.GeneratePack(path, sources);
		return File.ReadAllBytes(path);
	}

	/// <summary>An LZ4-compressed .unity3d bundle as the server holds it.</summary>
	byte[] Compressed(string content)
	{
		string path = Path.Combine(root, "made.unity3d");
		// Compress reports success as a bool; asserting it keeps a test from serving a file that
		// was never written.
		Assert.True(CompressManager.Compress(Encoding.UTF8.GetBytes(content), path));
		return File.ReadAllBytes(path);
	}

	/// <summary>
	/// Reads a file the loader placed in persistent data, such as an unpacked or downloaded bundle.
	/// </summary>
	string Local(string name) { return File.ReadAllText(Path.Combine(persistent, name)); }

	/// <summary>An installed game: local package and resource lists equal to the server's, bundles in place.</summary>
	void Install(params BundleInfo[] bundles)
	{
		// The local package and resource lists are the very strings the server returns, so the
		// loader finds nothing to unpack or download.
		string packages = List("", Bundle("base1", 1)), resources = List("7", bundles);
		File.WriteAllText(Path.Combine(persistent, "BasePackageList.txt"), packages);
		File.WriteAllText(Path.Combine(persistent, "ResourceList.txt"), resources);
		Serve(Server + "BasePackage/BasePackageList.txt", packages);
		Serve(Server + "Resources/ResourceList.txt", resources);
		// Bundles in place hold the plain text "bundle <name>", since an installed bundle is
		// already decompressed.
		foreach (BundleInfo b in bundles) File.WriteAllText(Path.Combine(persistent, b.name + ".unity3d"), "bundle " + b.name);
		Initialize();
	}

	/// <summary>
	/// Downloads write to the log from other threads, hence the lock; a line holding the text twice
	/// still counts once.
	/// </summary>
	int Count(string text) { lock (log) return log.FindAll(l => l.Contains(text)).Count; }

	[Fact]
	public void LoadAllAssetsUnpacksBasePackagesAndDownloadsChangedBundles()
	{
		// The shipped list is version 6 with a and b; the server's version 7 keeps a, changes b's
		// crc from 20 to 21 and adds d, so only b and d are fetched from the main list.
		string shipped = List("6", Bundle("a", 10, 0, "Assets/UI/Hero.prefab"), Bundle("b", 20));
		Directory.CreateDirectory(Path.Combine(streaming, "BasePackage"));
		// base1 carries the shipped ResourceList together with bundles a and b, so unpacking it
		// yields the version-6 bundles.
		File.WriteAllBytes(Path.Combine(streaming, "BasePackage/base1.zfp"), Pack("ResourceList", shipped, "a", "bundle a", "b", "bundle b 1"));
		File.WriteAllText(Path.Combine(streaming, "BasePackage/BasePackageList.txt"), List("", Bundle("base1", 1)));
		// base2 exists only on the server and adds c; the server bundles are LZ4-compressed and
		// must be decompressed after download.
		byte[] base2 = Pack("c", "bundle c"), b = Compressed("bundle b 2"), d = Compressed("bundle d"), e = Compressed("bundle e");
		Serve(Server + "BasePackage/BasePackageList.txt", List("", Bundle("base1", 1), Bundle("base2", 2, base2.Length)));
		Serve(Server + "BasePackage/base2.zfp", base2);
		// The "../outside" entry climbs out of the Resources folder; its resolved target is served
		// too, so only the name check keeps it from being fetched.
		Serve(Server + "Resources/ResourceList.txt", List("7", Bundle("a", 10, 0, "Assets/UI/Hero.prefab"), Bundle("b", 21, b.Length),
			Bundle("d", 40, d.Length, "Assets/Data/Table.bytes"), Bundle("../outside", 1)));
		Serve(Server + "Resources/b.unity3d", b);
		Serve(Server + "Resources/d.unity3d", d);
		Serve("ArtifactTW/7/Android/outside.unity3d", d);
		// The sub area list adds e, fetched from the sub path and merged into the local resource
		// list.
		Serve(Server + "TWSub/Resources/ResourceList.txt", List("7", Bundle("e", 50, e.Length)));
		Serve(Server + "TWSub/Resources/e.unity3d", e);
		Initialize();
		// Highest progress values seen across frames; both must rise above zero during the run.
		float download = 0, decompress = 0;

		CGResource.LoadAllAssets();
		RunUntil(() =>
		{
			download = Math.Max(download, CGResource.loadProgress);
			decompress = Math.Max(decompress, CGResource.decompressProgress);
			return CGResource.loaded;
		});

		Assert.Equal(CGResource.EState.Normal, CGResource.state);
		Assert.True(download > 0 && decompress > 0);
		// b holds the downloaded text, so the newer crc replaced the copy unpacked from base1; c
		// comes from base2.
		Assert.Equal(new[] { "bundle a", "bundle b 2", "bundle c", "bundle d", "bundle e" }, Array.ConvertAll(new[] { "a", "b", "c", "d", "e" }, n => Local(n + ".unity3d")));
		// Packs are removed once unpacked.
		Assert.Empty(Directory.GetFiles(persistent, "*.zfp"));
		Assert.True(Logged("Invalid bundle name : ../outside"));
		// Nothing named outside is written anywhere under root.
		Assert.Empty(Directory.GetFiles(root, "outside*"));
		BundleContainer resources = ReadList(Path.Combine(persistent, "ResourceList.txt"));
		Assert.Equal("7", resources.version);
		// The merged list holds the main and sub area bundles; c is listed only in the base
		// package, and the refused name is left out.
		Assert.Equal(new[] { "a", "b", "d", "e" }, new SortedSet<string>(resources.bundles.Keys));
		Assert.Equal(21, resources.bundles["b"].crc);
		Assert.Equal(new[] { "base1", "base2" }, new SortedSet<string>(ReadList(Path.Combine(persistent, "BasePackageList.txt")).bundles.Keys));

		// A second start leaves the unpacked base package alone, downloads nothing and maps assets to bundles.
		File.WriteAllText(Path.Combine(persistent, "a.unity3d"), "bundle a kept");
		// a was changed by hand; its text surviving shows the second start does not unpack base1
		// again over it.
		Initialize();
		string table = null;
		// Assets are looked up by bare file name, so "Table" resolves to Assets/Data/Table.bytes
		// in bundle d.
		CGResource.Load("Table", null, (name, asset, args) => table = ((TextAsset)asset).text);
		RunUntil(() => table != null);
		Assert.True(CGResource.loaded);
		Assert.Equal("bundle d", table);
		Assert.Equal("bundle a kept", Local("a.unity3d"));
		// Four downloads in all, base2, b, d and e, all from the first start; the second start
		// adds none.
		Assert.Equal(4, Count("Download Start : "));
	}

	[Fact]
	public void VersionedLocalListReadsThePatchListAndAnEmptyResourceListIsALoadCheckError()
	{
		// A non-empty version in the local base package list makes the loader read the patch list
		// instead.
		File.WriteAllText(Path.Combine(persistent, "BasePackageList.txt"), List("3", Bundle("base1", 1)));
		byte[] patch = Pack("p", "bundle p");
		// Patch list version 4 adds patch1, whose pack is served from the BasePackage folder.
		Serve(Server + "PatchData/PatchDataList.txt", List("4", Bundle("base1", 1), Bundle("patch1", 5, patch.Length)));
		Serve(Server + "BasePackage/patch1.zfp", patch);
		// A version-7 resource list with no bundles, which the loader treats as a load check
		// error.
		Serve(Server + "Resources/ResourceList.txt", List("7"));
		int errors = 0;
		// The callback is static, so it is cleared right after to keep later tests unaffected.
		CGResource.onLoadCheckError = () => errors++;
		Initialize();

		CGResource.LoadAllAssets();
		RunUntil(() => errors == 1);
		CGResource.onLoadCheckError = null;

		Assert.Equal(CGResource.EState.LoadCheckError, CGResource.state);
		Assert.False(CGResource.loaded);
		// The patch was unpacked and recorded before the empty resource list stopped the load.
		Assert.Equal("bundle p", Local("p.unity3d"));
		Assert.True(ReadList(Path.Combine(persistent, "BasePackageList.txt")).bundles.ContainsKey("patch1"));
	}

	[Fact]
	public void LoadCallsBackAfterDependenciesSharesRequestsAndUnloadsByLock()
	{
		BundleInfo heroes = Bundle("heroes", 1, 0, "Assets/Prefabs/Hero.prefab");
		// heroes depends on common, so common must load before it.
		heroes.dependencies.Add("common");
		Install(heroes, Bundle("common", 2, 0, "Assets/Atlas/Common.png"), Bundle("tables", 3, 0, "Assets/Data/Items.bytes"));
		MemoryStream items = new MemoryStream();
		new BinaryWriter(items).Write("sword");
		// tables.unity3d holds a length-prefixed BinaryWriter string instead of a real bundle; the
		// same bytes go under Resources for ResourcesLoadData.
		File.WriteAllBytes(Path.Combine(persistent, "tables.unity3d"), items.ToArray());
		Directory.CreateDirectory(Path.Combine(root, "Resources/Data"));
		File.WriteAllBytes(Path.Combine(root, "Resources/Data/Items.bytes"), items.ToArray());
		GameObject prefab = new GameObject("Hero");
		// Registers the prefab so that loading heroes yields this very object.
		EngineHost.PlaceInBundle("heroes", "Hero", prefab);
		using (LuaState L = new LuaState())
		{
			LuaBinder.Bind(L);
			// loaded stores its arguments; data appends each string read, so the bundle read and
			// the Resources read together give "swordsword".
			L.DoString("function loaded(name, asset) lname, lasset = name, asset end function data(r) items = (items or '') .. r:ReadString() end");
			List<string> got = new List<string>();

			// The trailing 5 arrives as args[0]. The Lua request two frames later joins the
			// pending load, so Hero is loaded once and the C# callback has not yet run.
			CGResource.Load("Hero", "battle", (name, asset, args) => got.Add(name + ":" + (asset == prefab) + ":" + args[0]), 5);
			EngineHost.RunFrames(2);
			CGResource.Load("Hero", "battle", L.GetFunction("loaded", false));
			Assert.Empty(got);
			RunUntil(() => got.Count == 1);

			Assert.Equal("Hero:True:5", got[0]);
			Assert.Equal(new object[] { "Hero", prefab }, L.DoString("return lname, lasset"));
			Assert.Equal(1, Count("Load \"Hero\" From"));
			// The dependency's load is logged before its dependent's.
			Assert.True(log.FindIndex(l => l.Contains("Load \"common\" From")) < log.FindIndex(l => l.Contains("Load \"Hero\" From")));

			// The locked bundle stays loaded until Unload of its lock.
			CGResource.Load("Hero", "battle", (name, asset, args) => got.Add(name));
			RunUntil(() => got.Count == 2);
			Assert.Equal(1, Count("Load \"Hero\" From"));
			CGResource.Load("Missing", "battle", (name, asset, args) => got.Add(name));
			// Unloading the lock drops Hero, so the next request reads the bundle again, giving
			// two logged loads.
			CGResource.Unload("battle");
			EngineHost.RunFrames(2);
			CGResource.Load("Hero", "battle", (name, asset, args) => got.Add(name));
			RunUntil(() => got.Count == 3);
			Assert.Equal(2, Count("Load \"Hero\" From"));

			// LoadData reads from the bundle over frames; ResourcesLoadData is checked with no
			// wait, so it has called back before returning.
			CGResource.LoadData("Items", L.GetFunction("data", false));
			RunUntil(() => L.DoString("return items")[0] != null);
			CGResource.ResourcesLoadData("Data/Items", L.GetFunction("data", false));
			Assert.Equal("swordsword", L.DoString("return items")[0]);
		}
		TextAsset logo = new TextAsset("logo");
		EngineHost.PlaceResource("UI/Logo", logo);
		// ResourcesLoad returns the placed object itself, and null for a path with nothing placed.
		Assert.Same(logo, CGResource.ResourcesLoad("UI/Logo"));
		Assert.Null(CGResource.ResourcesLoad("UI/Missing"));
	}

	[Fact]
	public void FailedDownloadsRetryFromTheFirstByteThenEndInLoadDataError()
	{
		// The first answer breaks off after half the body; the retry gets it whole.
		byte[] body = Compressed("bundle b " + new string('x', 4000));
		// Port 0 lets the system pick a free port, read back from LocalEndpoint for the URL.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		new Thread(() =>
		{
			// Exactly two connections are served: the first sends half the body under the full
			// Content-Length and closes, the second sends all of it.
			for (int i = 0; i < 2; i++)
				using (TcpClient client = listener.AcceptTcpClient())
				{
					NetworkStream stream = client.GetStream();
					StreamReader reader = new StreamReader(stream);
					// Skips the request headers up to the blank line that ends them.
					while (reader.ReadLine() != string.Empty) { }
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, i == 0 ? body.Length / 2 : body.Length);
				}
		}) { IsBackground = true }.Start();
		RMSWebLoad.Download(Bundle("b", 1, body.Length), "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/b.unity3d", Path.Combine(persistent, "b.zfp"), false, null);
		RunUntil(() => RMSWebLoad.done);
		listener.Stop();
		// The file holds the full text once, so the retry started again from the first byte rather
		// than appending to the half already received.
		Assert.Equal("bundle b " + new string('x', 4000), Local("b.unity3d"));

		// An empty answer leaves no file to decompress.
		Serve("empty.unity3d", new byte[0]);
		// Size 0 with an empty body, so there is nothing to decompress.
		RMSWebLoad.Download_old(Bundle("empty", 1), "http://game.example/empty.unity3d", Path.Combine(persistent, "empty.zfp"), false, null);
		RunUntil(() => RMSWebLoad.done);
		Assert.Equal(CGResource.EState.LoadDataError, CGResource.state);

		// A bundle the server lacks is asked for ten more times, then the load ends.
		RMSWebLoad.errorMsg = string.Empty;
		Install(Bundle("a", 1));
		// gone is listed with size 10 but never served, so every attempt fails.
		Serve(Server + "Resources/ResourceList.txt", List("7", Bundle("a", 1), Bundle("gone", 2, 10)));
		// Retries already in the shared log are counted first, so only this load's are compared.
		int errors = 0, retries = Count("Download again !!");
		CGResource.onLoadDataError = () => errors++;
		CGResource.LoadAllAssets();
		RunUntil(() => errors == 1);
		CGResource.onLoadDataError = null;
		// One try plus ten logged retries before onLoadDataError fires.
		Assert.Equal(retries + 10, Count("Download again !!"));
	}

	[Fact]
	public void CheckAssetPackageComparesTheLocalListsWithTheServers()
	{
		Install(Bundle("a", 1, 0, "Assets/UI/A.prefab"));
		using (LuaState L = new LuaState())
		{
			// cb records ok and calls the login function it receives, so each entry reads
			// "true:login" or "false:login".
			L.DoString("results = {} function cb(ok, login) results[#results + 1] = tostring(ok) .. ':' .. login() end function login() return 'login' end");
			LuaFunction cb = L.GetFunction("cb", false), login = L.GetFunction("login", false);
			// Each check waits until the nth result has been recorded.
			Action<int> check = n =>
			{
				CGResource.instance.CheckAssetPackage(cb, login);
				RunUntil(() => (double)L.DoString("return #results")[0] == n);
			};

			// Local and server lists are equal, so this gives true.
			check(1);
			// a's crc now differs, giving false.
			Serve(Server + "Resources/ResourceList.txt", List("7", Bundle("a", 2, 0, "Assets/UI/A.prefab")));
			check(2);
			// An extra server bundle gives false.
			Serve(Server + "Resources/ResourceList.txt", List("7", Bundle("a", 1, 0, "Assets/UI/A.prefab"), Bundle("b", 1)));
			check(3);
			// With the local list missing the check gives false while the state stays Normal.
			File.Delete(Path.Combine(persistent, "ResourceList.txt"));
			check(4);
			Assert.Equal(CGResource.EState.Normal, CGResource.state);
			// With the server list missing the check gives false.
			File.Delete(Path.Combine(serverRoot, Server + "Resources/ResourceList.txt"));
			check(5);
			Serve(Server + "Resources/ResourceList.txt", List("7", Bundle("a", 1, 0, "Assets/UI/A.prefab")));
			// The resource list matches again, but base1's crc differs, which still gives false.
			Serve(Server + "BasePackage/BasePackageList.txt", List("", Bundle("base1", 9)));
			check(6);

			Assert.Equal("true:login,false:login,false:login,false:login,false:login,false:login", (string)L.DoString("return table.concat(results, ',')")[0]);
		}
	}

	[Fact]
	public void DownloadsTrySubAreaFirstPostsAndLocalTextFiles()
	{
		Initialize();
		byte[] png = new byte[24];
		// A bare PNG signature plus the low bytes of the big-endian width and height fields in
		// IHDR, which should read as 64 by 32.
		png[1] = (byte)'P'; png[2] = (byte)'N'; png[3] = (byte)'G'; png[19] = 64; png[23] = 32;
		Serve(Server + "TWSub/notice.txt", "sub notice");
		Serve(Server + "notice.txt", "main notice");
		Serve(Server + "rules.txt", "main rules");
		Serve("ArtifactTW/7/rules.txt", "plain rules");
		Serve(Server + "banner.png", png);

		// With the flag set, the sub area folder is tried first and the main folder after it:
		// notice exists in both, rules only in main.
		Assert.Equal("sub notice", CGResource.DownloadText("notice.txt", true));
		Assert.Equal("main rules", CGResource.DownloadText("rules.txt", true));
		// Without the flag the file comes from the data-version folder, one level above Server.
		Assert.Equal("plain rules", CGResource.DownloadText("rules.txt", false));
		Assert.Null(CGResource.DownloadText("missing.txt", true));
		Assert.Equal("sub notice", Encoding.UTF8.GetString(CGResource.DownloadFile("notice.txt", true)));
		Assert.Equal("main rules", Encoding.UTF8.GetString(CGResource.DownloadFile("rules.txt", true)));
		Assert.Null(CGResource.DownloadFile("missing.txt", true));
		Texture banner = CGResource.DownloadTexture("banner.png", true);
		Assert.Equal(new[] { 64, 32 }, new[] { banner.width, banner.height });
		Assert.Null(CGResource.DownloadTexture("missing.png", true));

		Serve("site.txt", "site answer");
		// SendSite returns the body, or an empty string when the page is missing.
		Assert.Equal("site answer", CGResource.SendSite("http://game.example/site.txt"));
		Assert.Equal(string.Empty, CGResource.SendSite("http://game.example/missing.txt"));
		// The posted form fields come back as a JSON object.
		Assert.Equal("{\"order\":\"7\",\"item\":\"gem\"}", CGResource.SendRecipt("http://game.example/receipt", Encoding.UTF8.GetBytes("order=7&item=gem")));

		CGResource.WriteText("note.txt", "hello");
		// Writing an empty string leaves the earlier text in place.
		CGResource.WriteText("note.txt", string.Empty);
		Assert.Equal("hello", CGResource.ReadText("note.txt"));
		CGResource.RemoveFile("note.txt");
		Assert.False(File.Exists(Path.Combine(persistent, "note.txt")));
		// A missing file reads as an empty string.
		Assert.Equal(string.Empty, CGResource.ReadText("note.txt"));

		File.WriteAllText(Path.Combine(streaming, "config.txt"), "config");
		Assert.Equal("config", CGResource.ReadTextFormStreammingAssetPath("config.txt"));
		EngineHost.SetPaths(persistent, "file://" + streaming);
		Assert.Equal("config", CGResource.ReadTextFormStreammingAssetPath("config.txt"));
		Assert.Equal(string.Empty, CGResource.ReadTextFormStreammingAssetPath("missing.txt"));
	}
}
