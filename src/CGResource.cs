/// <summary>
/// Description : Load Asset From Assetbundle
/// </summary>
using UnityEngine;
using LuaInterface;
using System.IO;
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using Debugger = UnityEngine.Debug;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using Ionic.Zlib;
using Newtonsoft.Json;

/// <summary>
/// Signature for C# callbacks passed to Load. Update invokes it with the requested asset name, the
/// loaded object and the extra arguments given when the request was queued.
/// </summary>
public delegate void CGResourceLoadCallback(string assetName, UnityEngine.Object asset, params object[] args);

/// <summary>
/// MonoBehaviour that checks the online data version against the app's bundle version and fetches
/// the base package list, the patch list and the resource bundle lists. It downloads bundles whose
/// crc differs into persistentDataPath and serves asset loads by queuing them in assetRequests,
/// which Update drains every frame. Most members are static and go through the lazily created
/// instance, so coroutines always run on one GameObject.
/// </summary>
public class CGResource : MonoBehaviour
{
    //ui
    public GameObject uiCGResource;
    /// <summary>
    /// The error popup's parts. The version, store and Lua error paths fill in the texts, show
    /// uiCGResource and give event_Check a click listener that either opens a store link or quits
    /// the application.
    /// </summary>
    public Text text_Title;
    public Text text_Content;
    public UIEvent event_Check;
    public Text text_Button;

	// Singleton instance
	private static CGResource m_Instance;
    /// <summary>
    /// Creates a GameObject carrying this component on first access when none exists. Awake also
    /// assigns m_Instance, so a component already placed in a scene becomes the instance once it
    /// has awoken.
    /// </summary>
    public static CGResource instance
    {
		get
        {
            if (m_Instance == null)
            {
                // AddComponent runs Awake immediately, which sets m_Instance to this same
                // component before the assignment completes.
                m_Instance = new GameObject(typeof(CGResource).ToString()).AddComponent<CGResource>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// DoLoadAllAssets raises the first three when its load sequence ends in the matching error
    /// state. CheckVersionCoroutine raises onResourceVersionError when a repeated check finds a
    /// data version different from the one already adopted.
    /// </summary>
    public static CGResourceEvent onLoadDataError;
    public static CGResourceEvent onLoadCheckError;
    public static CGResourceEvent onSaveDataError;
    public static CGResourceEvent onResourceVersionError;

    /// <summary>
    /// When a download needs the user's confirmation, DownloadAllPackage or DownloadAllAsset sets
    /// the matching check_start flag and waits for as long as it stays true. Nothing in this class
    /// clears these flags. check_writingResourcesList decides whether the local list file is
    /// rewritten after each finished bundle, or only once at the end.
    /// </summary>
    public static bool check_start_downloadBase = false;
    public static bool check_start_downloadAsset = false;
    public static bool check_writingResourcesList = true;

    /// <summary>
    /// Byte total of the bundles a download pass is about to fetch. Each of the two download
    /// coroutines resets it to zero and recomputes it.
    /// </summary>
    public static long need_download_size = 0;

    /// <summary>
    /// luaUseCheckDownloadUI turns the confirmation wait on. useWifi extends it to every network
    /// type. checkSzie is a threshold in whole MiB, compared with need_download_size / 1024 / 1024
    /// using integer division. For example, 5,500,000 bytes gives 5371 and then 5, so it triggers
    /// only when checkSzie is below 5.
    /// </summary>
    public static bool luaUseCheckDownloadUI = false;
    public static bool useWifi = false;
    public static long checkSzie = 0;

    /// <summary>
    /// True only after CheckVersionCoroutine has accepted an online data version. It is reset to
    /// false at the start of every check.
    /// </summary>
    public static bool initialized { get; private set; }

	/// <summary>
	/// The three download coroutines return immediately when state is LoadDataError or
	/// SaveDataError. DownloadAllPackage and DownloadAllAsset set LoadCheckError when a remote list
	/// is missing or empty.
	/// </summary>
	public enum EState : byte
	{
		Normal = 0,
		Downloading = 5,
		Downloaded = 6,

        LoadCheckError = 7,
        LoadDataError = 8,
        SaveDataError = 9,
    };

    private static EState m_State = EState.Normal;
    /// <summary>
    /// Shared status read by every download coroutine and by DoLoadAllAssets to pick its outcome.
    /// Every assignment stores the value and writes a warning log.
    /// </summary>
    public static EState state
    {
        get { return m_State; }
        set
        {
            m_State = value;

            switch (m_State)
            {
                case EState.LoadCheckError:
                    break;
                case EState.LoadDataError:
                    break;
                case EState.SaveDataError:
                    break;
                default:
                    break;
            }

            Debugger.LogWarning("Resource State : " + m_State);
        }
    }

    /// <summary>
    /// bundleContainer maps bundle name to BundleInfo. Each download coroutine replaces it with the
    /// list it reads from disk. assets maps asset name to its bundle and is rebuilt at the end of
    /// DoLoadAllAssets from whatever bundleContainer holds then.
    /// </summary>
    private BundleContainer bundleContainer = new BundleContainer();
    private Dictionary<string, BundleInfo> assets = new Dictionary<string, BundleInfo>();

    /// <summary>
    /// Data version adopted by CheckVersionCoroutine. Through resourcePath it becomes the folder in
    /// the fixed server URL that GetServerUrl builds.
    /// </summary>
    public static string resourceVersion { get; private set; }

    /// <summary>
    /// Lifecycle shared by asset requests and bundle requests. An entry moves New to Loading to
    /// Loaded and is never moved back.
    /// </summary>
    enum ELoadState
    {
        New,
        Loading,
        Loaded
    }
	/// <summary>
	/// One entry per pending asset (in assetRequests) or per bundle (in bundleRequests). Asset
	/// entries collect handlers and later receive resource. Bundle entries receive assetBundle and
	/// keep the lockName that decides when Update may unload them.
	/// </summary>
	private class AssetRequestInfo
	{
		public ELoadState state;
		public AssetBundle assetBundle;
		public UnityEngine.Object resource;
		public List<AssetRequestHandler> handlers;
        /// <summary>
        /// An empty lockName is stored as null. Update then treats the bundle as releasable in its
        /// next release pass without any Unload call.
        /// </summary>
        public AssetRequestInfo(string assetName, string lockName)
        {
			this.assetName = assetName;
            if (string.IsNullOrEmpty(lockName))
            {
                this.lockName = null;
            }
            else
            {
                this.lockName = lockName;
            }
        }
        public string assetName { get; private set; }
        public string lockName { get; private set; }
		/// <summary>
		/// The handler list is created on the first handler. Repeated registrations are all kept,
		/// and each one gets its own call.
		/// </summary>
		public void AddHandler (object handler, params object[] args)
		{
			if (handlers == null)
			{
				handlers = new List<AssetRequestHandler>();
			}
			handlers.Add (new AssetRequestHandler(handler, args));
		}
	}
    /// <summary>
    /// Pairs a callback, either CGResourceLoadCallback or LuaFunction, with the extra arguments
    /// forwarded to it when the asset arrives.
    /// </summary>
    private class AssetRequestHandler
    {
        public object handler;
        public object[] args;
        public AssetRequestHandler(object handler, params object[] args)
        {
            this.handler = handler;
            this.args = args;
        }
    }
    
	/// <summary>
	/// assetRequests is keyed by asset name and bundleRequests by bundle name. unloadRequests holds
	/// lock names queued by Unload until Update's next bundle release pass.
	/// </summary>
	private Dictionary<string, AssetRequestInfo> assetRequests = new Dictionary<string, AssetRequestInfo>();
    private Dictionary<string, AssetRequestInfo> bundleRequests = new Dictionary<string, AssetRequestInfo>();
    private HashSet<string> unloadRequests = new HashSet<string>();

	/// <summary>
	/// For example, a resourceVersion of "12" yields "12/". This is only used when the app is not
	/// running from a web page.
	/// </summary>
	static private string resourcePath
	{
		get
		{
			return resourceVersion + "/";
		}
	}

    /// <summary>
    /// Area folder found by CheckVersionCoroutine_Sub_CheckResourceSubUrl. When it is empty,
    /// downloads use only the common paths and no area list is fetched.
    /// </summary>
    static private string AreaSubPath = string.Empty;
    
    /// <summary>
    /// A component placed in a scene replaces any instance created lazily before it.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
    }

    /// <summary>
    /// Resets the version, the state and both load flags, then starts a version check with no Lua
    /// callbacks. DoLoadAllAssets will therefore run its full sequence again on its next call.
    /// </summary>
    public static void Initialize ()
    {
        state = EState.Normal;

        resourceVersion = string.Empty;

        loading = false;
        loaded = false;

        CheckVersion();
    }

    /// <summary>
    /// Runs the check on the singleton's GameObject. The result is reported through luaCallback,
    /// which receives a success flag and luaLoginFunc.
    /// </summary>
    public static void CheckVersion(LuaFunction luaCallback = null, LuaFunction luaLoginFunc = null)
    {
        instance.StartCoroutine(CheckVersionCoroutine(luaCallback, luaLoginFunc));
    }

    static IEnumerator CheckVersionCoroutine_Sub_OpenDownloadStore()
    {
		string tempUrl = "https://";

        // The OLE-date query string makes every request URL differ, so a cached copy of the list
        // is not reused. The same suffix appears on each server URL built in this class.
        var www = new WWW("http://ftp.resources.example/ArtifactTW/DownloadUrl_ANDROID.txt?" + System.DateTime.Now.ToOADate().ToString());

        string versionForUrl = EArea.TW.ToString();

        // Polls once per fixed update rather than once per frame until the request completes.
        while (!www.isDone)
        {
            yield return new WaitForFixedUpdate();
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            //download fail
			tempUrl = "https://";
        }
        else 
        {
            DownloadUrlData[] downloadUrl = JsonConvert.DeserializeObject<DownloadUrlData[]>(www.text);
            // The loop does not break, so when several entries match, the last one's Url is used.
            for (int i = 0; i < downloadUrl.Length; i++)
            {
                if (downloadUrl[i].Version == versionForUrl)
                {
					tempUrl = downloadUrl[i].Url;
                }
            }
        }

        www.Dispose();
        www = null;

        instance.uiCGResource.SetActive(true);
        instance.text_Title.text = ConstString.Inst.ERRORTEXT_TITLE;
        instance.text_Content.text = ConstString.Inst.ERRORTEXT_CONTENT_BINARY;
        instance.text_Button.text = ConstString.Inst.ERRORTEXT_BUTTON;
        instance.event_Check.ClearListener();
        // The delegate reads tempUrl when the button is clicked, so it uses the URL chosen above.
        instance.event_Check.SetListener(EventTriggerType.PointerClick, delegate (UIEvent uiEvent)
        {
			Application.OpenURL (tempUrl);
        });



    }

    /// <summary>
    /// Reads a JSON array of HttpDownloadSubPath and sets AreaSubPath to the SubPath of the first
    /// entry whose Area is TW. On a request error or when no entry matches, AreaSubPath keeps its
    /// previous value.
    /// </summary>
    static IEnumerator CheckVersionCoroutine_Sub_CheckResourceSubUrl()
    {
        WWW www = new WWW("http://ftp.resources.example/ArtifactTW/ResourcePath_Sub_ANDROID.txt?" + System.DateTime.Now.ToOADate().ToString());
        string currentArea = EArea.TW.ToString();

        while (!www.isDone)
        {
            yield return new WaitForFixedUpdate();
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }

        HttpDownloadSubPath[] subPathList = JsonConvert.DeserializeObject<HttpDownloadSubPath[]>(www.text);

        for (int i = 0; i < subPathList.Length; i++)
        {
            if (subPathList[i].Area == currentArea)
            {
                AreaSubPath = subPathList[i].SubPath;
                break;
            }
        }

        www.Dispose();
        www = null;

    }

    /// <summary>
    /// Downloads the JSON list of ExeVer/DataVer pairs and looks up the app's
    /// ProjectSetting.BundleVersion. An unknown binary leads to the store popup. A first check
    /// adopts the online data version. A later check succeeds only if the version is unchanged.
    /// luaCallback, when given, receives true or false with luaLoginFunc.
    /// </summary>
    public static IEnumerator CheckVersionCoroutine(LuaFunction luaCallback, LuaFunction luaLoginFunc)
    {
        initialized = false;

        WWW www = new WWW("http://ftp.resources.example/ArtifactTW/ResourcePath_ANDROID.txt?" + System.DateTime.Now.ToOADate().ToString());

        Debugger.Log("Load " + www.url);

        while (!www.isDone)
        {
            yield return new WaitForFixedUpdate();
        }

        // When the version list cannot be fetched, the popup's only action quits the application,
        // and the Lua callback is told the check failed.
        if (!string.IsNullOrEmpty(www.error))
        {
            instance.uiCGResource.SetActive(true);
            instance.text_Title.text = ConstString.Inst.ERRORTEXT_TITLE;
            instance.text_Content.text = ConstString.Inst.ERRORTEXT_CONTENT_FTP;
            instance.text_Button.text = ConstString.Inst.ERRORTEXT_BUTTON;
            instance.event_Check.ClearListener();
            instance.event_Check.SetListener(EventTriggerType.PointerClick, delegate (UIEvent uiEvent)
            {
                instance.uiCGResource.SetActive(false);
                Application.Quit();
            });

            if (luaCallback != null)
            {
                luaCallback.Call(false, luaLoginFunc);
            }
            www.Dispose();
            yield break;
        }

        VersionData[] version = JsonConvert.DeserializeObject<VersionData[]>(www.text);
        www.Dispose();
        www = null;

        // When ExeVer repeats, the later row wins. For example, rows (1.0, a) then (1.0, b) map
        // 1.0 to b.
        Dictionary<string, string> versionTable = new Dictionary<string, string>();
        for (int i = 0; i < version.Length; i++)
        {
            if (!versionTable.ContainsKey(version[i].ExeVer))
            {
                versionTable.Add(version[i].ExeVer, version[i].DataVer);
            }
            else
            {
                versionTable[version[i].ExeVer] = version[i].DataVer;
            }

        }

        string onlineResourceVersion;
        // The binary version is absent from the table. Only the store popup is shown, luaCallback
        // is not called, and initialized stays false.
        if (!versionTable.TryGetValue(ProjectSetting.BundleVersion, out onlineResourceVersion))
        {
            //unknown binary version
            yield return instance.StartCoroutine(CheckVersionCoroutine_Sub_OpenDownloadStore());
            yield break;
        }
        
        Debugger.LogWarning("Online Reosurce Version : " + onlineResourceVersion);

        // The area sub path is resolved before initialized becomes true, so later downloads
        // already see AreaSubPath.
        yield return instance.StartCoroutine(CheckVersionCoroutine_Sub_CheckResourceSubUrl());

        // An empty resourceVersion means this is the first check since Initialize. The online
        // version is adopted as is.
        if (string.IsNullOrEmpty(resourceVersion))
        {
            resourceVersion = onlineResourceVersion;
            initialized = true;

            if (luaCallback != null)
            {
                luaCallback.Call(true, luaLoginFunc);
            }
            yield break;

        }
        else
        {
            //duplicated login
            Debugger.LogWarning("Current Reosurce Version : " + resourceVersion);

            // For example, a resourceVersion of "12" and an online value of "13": resourceVersion
            // keeps "12", initialized stays false, onResourceVersionError fires and Lua receives
            // false.
            if (!string.Equals(resourceVersion, onlineResourceVersion))
            {
                if (onResourceVersionError != null)
                {
                    onResourceVersionError.Invoke();
                }

                if (luaCallback != null)
                {
                    luaCallback.Call(false, luaLoginFunc);
                }
                yield break;
            }
            else
            {
                resourceVersion = onlineResourceVersion;
                initialized = true;

                if (luaCallback != null)
                {
                    luaCallback.Call(true, luaLoginFunc);
                }
                yield break;
            }

        }
    }

    /// <summary>
    /// loading is set once a DoLoadAllAssets run starts. loaded is set only when that run ends
    /// without an error state. DoLoadAsset checks loaded before touching assets.
    /// </summary>
    static bool loading = false;
    static public bool loaded = false;
    /// <summary>
    /// Runs the full load sequence through the Coroutines helper rather than StartCoroutine.
    /// </summary>
    public static void LoadAllAssets()
    {
        Coroutines.Start(instance.DoLoadAllAssets());
    }
    /// <summary>
    /// The first caller runs decompression, then the package download, then the resource download,
    /// each awaited in turn. It then indexes asset names and turns state into loaded or an error
    /// event. Callers arriving while loading is true only wait. If they see a state other than
    /// Normal, they reset both flags and return, so a later call can start the sequence again.
    /// </summary>
    private IEnumerator DoLoadAllAssets()
    {
        if (!loading)
        {
            Debugger.LogWarning("DoLoadAllAssets");
            loading = true;

            bundleContainer.Clear();

            yield return Coroutines.Start(DecompressStreammingBundle()).coroutine;
            yield return Coroutines.Start(DownloadAllPackage()).coroutine;

            //load all
            yield return Coroutines.Start(DownloadAllAsset()).coroutine;

            //combine assets
            assets.Clear();
            // Builds the asset-name index from every bundle's asset paths. Names are cut out of
            // each path by RMSData.GetSubString. Names ending in "Thumbs" are skipped. When two
            // bundles hold the same name, the first one enumerated keeps it and the later one is
            // only logged.
            foreach (BundleInfo bundleInfo in bundleContainer.bundles.Values)
            {
                foreach (string assetPath in bundleInfo.assets)
                {
                    string assetName = RMSData.GetSubString(RMSData.GetSubString(assetPath, "/", 1), ".", -1);
                    if (assetName.EndsWith("Thumbs"))
                    {
                        continue;
                    }
                    if (!assets.ContainsKey(assetName))
                    {
                        assets.Add(assetName, bundleInfo);
                    }
                    else
                    {
                        Debugger.LogError("Asset Duplicate !! " + assetPath + "/" + assetName);
                    }
                }
            }


            // The error states set during the download steps decide the outcome. Only a non-error
            // state marks the load as finished.
            switch (state)
            {
                case EState.LoadCheckError:
                    loaded = false;
                    if (onLoadCheckError != null)
                        onLoadCheckError.Invoke();
                    break;
                case EState.LoadDataError:
                    loaded = false;
                    if (onLoadDataError != null)
                        onLoadDataError.Invoke();
                    break;

                case EState.SaveDataError:
                    loaded = false;
                    if (onSaveDataError != null)
                        onSaveDataError.Invoke();
                    break;
                default:
                    loaded = true;
                    break;
            }
        }
        else
        {
            // A second caller waits here. A state other than Normal ends the wait with both flags
            // cleared, so DoLoadAsset continues even though the assets were not indexed.
            while (!loaded)
            {
                if (state == EState.Normal)
                {
                    yield return null;
                }
                else
                {
                    loading = false;
                    loaded = false;
                    yield break;
                }
            }
        }
    }

    static public float luaProgress { get; private set; }

    /// <summary>
    /// Downloads the script list from the server's LuaScripts folder and saves each listed script
    /// under persistentDataPath/Lua/. luaProgress moves from 0 to 1 during this. Any request error
    /// shows the quit popup, and callback is then never called.
    /// </summary>
    public static IEnumerator UpdateLuaScripts(Action callback)
    {
        luaProgress = 0f;

        WWW www = new WWW(GetLuaPath("LuaScriptPathList.txt"));
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debugger.LogError(www.url + " : " + www.error);
            ShowLuaScriptsError();
            yield break;
        }

        // Removing carriage returns first lets lists with CRLF or LF line endings split the same
        // way. Blank lines are skipped but still count toward the progress denominator.
        string[] scriptPaths = www.text.Replace("\r", string.Empty).Split('\n');
        www.Dispose();

        for (int i = 0; i < scriptPaths.Length; i++)
        {
            string scriptPath = scriptPaths[i].Trim();
            if (scriptPath == string.Empty)
            {
                continue;
            }

            // A name that resolves outside persistentDataPath is logged and skipped. "../../x.lua"
            // is one example, since "Lua/" absorbs only one level.
            if (!IsUnderPersistentDataPath("Lua/" + scriptPath))
            {
                Debugger.LogError("Invalid lua script name : " + scriptPath);
                continue;
            }

            www = new WWW(GetLuaPath(scriptPath));
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debugger.LogError(www.url + " : " + www.error);
                ShowLuaScriptsError();
                yield break;
            }

            string savePath = GetResourceLocalPath("Lua/" + scriptPath);
            // Creates any nested folders in the script path before writing. WriteAllBytes replaces
            // an existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
            File.WriteAllBytes(savePath, www.bytes);
            www.Dispose();

            // Progress counts list lines, not saved scripts. For example, with 4 lines, the script
            // at index 2 gives 3/4 = 0.75.
            luaProgress = (float)(i + 1) / scriptPaths.Length;
        }

        luaProgress = 1f;
        callback();
    }

    /// <summary>
    /// Shows the Lua download error. The popup's only action hides it and quits the application.
    /// </summary>
    static void ShowLuaScriptsError()
    {
        instance.uiCGResource.SetActive(true);
        instance.text_Title.text = ConstString.Inst.ERRORTEXT_TITLE;
        instance.text_Content.text = ConstString.Inst.ERRORTEXT_CONTENT_LUA;
        instance.text_Button.text = ConstString.Inst.ERRORTEXT_BUTTON;
        instance.event_Check.ClearListener();
        instance.event_Check.SetListener(EventTriggerType.PointerClick, delegate (UIEvent uiEvent)
        {
            instance.uiCGResource.SetActive(false);
            Application.Quit();
        });
    }

	/// <summary>
	/// Synchronous download. When AreaSubPath is set, the area copy is tried first and the common
	/// path is used only if that yields no texture. Returns null when both requests fail.
	/// </summary>
	public static UnityEngine.Texture DownloadTexture(string fileName, bool withPlatformText)
    {
        WWW www = null;
        UnityEngine.Texture2D texture2D = null;

        if (!string.IsNullOrEmpty(AreaSubPath))
        {
            www = new WWW(GetCommonPath(string.Format("{0}/{1}", AreaSubPath, fileName), withPlatformText));
            // The empty loop spins on the calling thread until the request completes, so the
            // method returns only after the download has ended.
            while (!www.isDone)
            {

            }

            if (string.IsNullOrEmpty(www.error))
            {
                texture2D = www.texture;
            }

            www.Dispose();
            if (texture2D != null)
            {
                return texture2D;
            }
        }

        www = new WWW(GetCommonPath(fileName, withPlatformText));
		while (!www.isDone)
        {
        
        }

        if (string.IsNullOrEmpty(www.error))
        {
            texture2D = www.texture;
        }

        www.Dispose();

        return texture2D;
    }

    /// <summary>
    /// Same two-step lookup as DownloadTexture. Here the area copy is used only if it returns
    /// non-empty text. Returns null when both requests fail.
    /// </summary>
    public static string DownloadText(string fileName, bool withPlatformText)
    {
        WWW www = null;
        string str = null;

        if (!string.IsNullOrEmpty(AreaSubPath))
        {
            www = new WWW(GetCommonPath(string.Format("{0}/{1}", AreaSubPath, fileName), withPlatformText));
            while (!www.isDone)
            {

            }

            if (string.IsNullOrEmpty(www.error))
            {
                str = www.text;
            }

            www.Dispose();
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }
        }

        www = new WWW(GetCommonPath(fileName, withPlatformText));
        while (!www.isDone)
        {

        }

        if (string.IsNullOrEmpty(www.error))
        {
            str = www.text;
        }

        www.Dispose();

        return str;
    }

    /// <summary>
    /// Same two-step lookup, returning raw bytes. An area file is accepted whenever its bytes are
    /// not null.
    /// </summary>
    public static byte[] DownloadFile(string fileName, bool withPlatformText)
    {
        WWW www = null;
        byte[] bytes = null;

        if (!string.IsNullOrEmpty(AreaSubPath))
        {
            www = new WWW(GetCommonPath(string.Format("{0}/{1}", AreaSubPath, fileName), withPlatformText));
            while (!www.isDone)
            {

            }

            if (string.IsNullOrEmpty(www.error))
            {
                bytes = www.bytes;
            }

            www.Dispose();
            if (bytes != null)
            {
                return bytes;
            }
        }

        www = new WWW(GetCommonPath(fileName, withPlatformText));

        while (!www.isDone)
        {

        }

        if (string.IsNullOrEmpty(www.error))
        {
            bytes = www.bytes;
        }

        www.Dispose();

        return bytes;
    }

    /// <summary>
    /// Blocking GET request that returns the response text. Any error gives an empty string, so
    /// callers cannot tell an error from an empty reply.
    /// </summary>
    public static string SendSite(string site)
    {
        WWW www = new WWW(site);
        while (!www.isDone)
        {

        }

        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            return string.Empty;
        }

        string text = www.text;
        www.Dispose();
        return text;
    }

    /// <summary>
    /// Blocking request that sends parameter as the request body. Like SendSite, it returns an
    /// empty string on error.
    /// </summary>
    public static string SendRecipt(string site, byte[] parameter)
    {
        WWW www = new WWW(site,parameter);
        while (!www.isDone)
        {

        }

        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            return string.Empty;
        }

        string text = www.text;
        www.Dispose();
        return text;
    }

    /// <summary>
    /// Reads a UTF-8 file under persistentDataPath. A missing file gives an empty string, which the
    /// download coroutines deserialize as a missing list.
    /// </summary>
    public static string ReadText(string fileName)
    {
        string assetPath = GetResourceLocalPath(fileName).Trim();

        if (!File.Exists(assetPath))
        {
            return string.Empty;
        }

        return File.ReadAllText(assetPath,Encoding.UTF8);
    }

    /// <summary>
    /// Reads a file under StreamingAssets. A path containing "://" (for example, the jar:file URL
    /// Unity uses on Android) cannot be opened with File, so it is fetched through a blocking WWW
    /// instead. Errors in either route give an empty string.
    /// </summary>
    public static string ReadTextFormStreammingAssetPath(string fileName)
    {
        string assetPath = GetStreamingAssetsPath(fileName).Trim();

        Debugger.LogError(assetPath);

        if (assetPath.Contains("://"))
        {
            WWW www = new WWW(assetPath);

            while (!www.isDone)
            {
            }

            string result = string.Empty;
            try
            {
                // Decodes the response bytes as UTF-8 only when there is no error. An exception
                // thrown while reading is logged, and the empty result is returned.
                result = string.IsNullOrEmpty(www.error) ?
                Encoding.UTF8.GetString(www.bytes, 0, www.bytes.Length) : string.Empty;

                if (www.error == null)
                {
                    Debugger.LogError(result);
                }
                else
                {
                    Debugger.LogError(www.error);
                }

                www.Dispose();
                www = null;
            }
            catch (Exception e) {
                Debugger.LogError(e.Message);
            }

            return result;
        }

        if (!File.Exists(assetPath))
        {
            return string.Empty;
        }

        return File.ReadAllText(assetPath, Encoding.UTF8);
    }

    /// <summary>
    /// Null or empty text writes nothing, so an existing file is neither created nor truncated.
    /// Other text replaces the whole file.
    /// </summary>
    public static void WriteText(string fileName, string text)
    {
        if (string.IsNullOrEmpty(text)) { return; }

        File.WriteAllText(GetResourceLocalPath(fileName).Trim(), text, Encoding.UTF8);
    }

    /// <summary>
    /// Deletes a file under persistentDataPath. A missing file is not an error.
    /// </summary>
    public static void RemoveFile(string fileName)
    {
        string assetPath = GetResourceLocalPath(fileName).Trim();
        if (!File.Exists(assetPath))
        {
            return;
        }

        File.Delete(assetPath);
    }

    /// <summary>
    /// Runs every frame. New asset requests get a DoLoadAsset coroutine. Loaded ones have their
    /// handlers invoked and are removed. Only when no asset request remains does it unload every
    /// bundle whose lockName is null or was passed to Unload.
    /// </summary>
    void Update()
    {
		if (assetRequests.Count > 0)
		{
            // The keys are copied first because this loop removes entries, and handlers invoked
            // below may call Load and add new ones.
            var assetNames = new string[assetRequests.Count];
		    assetRequests.Keys.CopyTo(assetNames, 0);
    	    for (int i = 0; i < assetNames.Length; i++)
            {
                AssetRequestInfo request;
                if (assetRequests.TryGetValue(assetNames[i], out request))
                {
                    switch (request.state)
                    {
                        case ELoadState.New:
                            request.state = ELoadState.Loading;
                            // The state changes before the coroutine starts, so the next frame
                            // does not start a second load for the same asset.
                            Coroutines.Start(DoLoadAsset(assetNames[i], request.lockName, false));
                            break;
                        case ELoadState.Loading:
                            break;
                        case ELoadState.Loaded:
                            {
                                // A failed load leaves resource null. Its handlers are then
                                // dropped without being called, and the request is still removed.
                                if (request.resource != null && request.handlers != null)
                                {
                                    foreach (AssetRequestHandler requestHandler in request.handlers)
                                    {
                                        try
                                        {
                                            if (requestHandler.handler is CGResourceLoadCallback)
                                            {
                                                ((CGResourceLoadCallback)requestHandler.handler).Invoke(assetNames[i], request.resource, requestHandler.args);
                                            }
                                            else if (requestHandler.handler is LuaFunction)
                                            {
                                                ((LuaFunction)requestHandler.handler).Call(assetNames[i], request.resource, requestHandler.args);
                                            }

                                        }
                                        catch (Exception e)
                                        {
                                            // An exception in one handler is logged, and the
                                            // remaining handlers still run.
                                            Debugger.LogError(string.Format("Load \"{0}\" Fail !! Callback Exception : {1}", assetNames[i], e.Message));
                                        }
                                    }

                                }

                                assetRequests.Remove(assetNames[i]);
                                break;
                            }


                    }
                }
            }
		}

        // Bundles are released only while no asset request is pending, so a bundle is never
        // unloaded in the middle of an asset load that reads from it.
        if(assetRequests.Count == 0 && bundleRequests.Count > 0)
        {
            var bundleNames = new string[bundleRequests.Count];
            bundleRequests.Keys.CopyTo(bundleNames, 0);
            for (int i = 0; i < bundleNames.Length; i++)
            {
                if (bundleRequests[bundleNames[i]].lockName == null || unloadRequests.Contains(bundleRequests[bundleNames[i]].lockName))
                {
                    // Unload(false) frees the bundle's data but keeps objects already loaded from
                    // it alive. A bundle whose download failed has a null assetBundle and is
                    // simply removed.
                    if(bundleRequests[bundleNames[i]].assetBundle)
                    {
                        bundleRequests[bundleNames[i]].assetBundle.Unload(false);
                    }
                    bundleRequests.Remove(bundleNames[i]);
                }
            }
            // Cleared after every release pass, so lock names that matched no bundle are dropped
            // and must be queued again.
            unloadRequests.Clear();
        }
    }

    /// <summary>
    /// Takes effect at Update's next release pass, and only for bundles first requested under this
    /// lockName.
    /// </summary>
    public static void Unload(string lockName)
    {
        if (!instance.unloadRequests.Contains(lockName))
        {
            instance.unloadRequests.Add(lockName);
        }
    }

    /// <summary>
    /// Loads a TextAsset from Resources and feeds it to the same BinaryReader path as LoadData,
    /// synchronously.
    /// </summary>
    public static void ResourcesLoadData(string path, LuaFunction callback)
    {
        LoadDataCallback(path, Resources.Load<TextAsset>(path), callback);
    }

    /// <summary>
    /// Queues the asset without a lock. The Lua function travels as args[0] of LoadDataCallback.
    /// </summary>
    public static void LoadData(string assetName, LuaFunction callback)
    {
        Load(assetName, string.Empty, new CGResourceLoadCallback(LoadDataCallback), callback);
    }

    /// <summary>
    /// Wraps the TextAsset's bytes in a BinaryReader and passes it to the Lua function found in
    /// args[0]. It returns silently when the asset is null or args[0] is not a LuaFunction. The
    /// reader is disposed right after the call, so Lua must read everything during the call.
    /// </summary>
    private static void LoadDataCallback(string assetName, UnityEngine.Object asset, params object[] args)
    {
        if (asset == null)
        {
            return;
        }

        if (args == null)
        {
            return;
        }

        if (args[0] == null)
        {
            return;
        }

        if (!(args[0] is LuaFunction))
        {
            return;
        }

        LuaFunction callback = (LuaFunction)args[0];

        using (MemoryStream stream = new MemoryStream(((TextAsset)asset).bytes))
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                Debugger.Log("Read Data " + assetName + " Start !!");

                try
                {
                    // A Lua error while reading is logged, and the streams are still closed.
                    callback.Call(reader);
                }
                catch (Exception e)
                {
                    Debugger.LogError("Read Data " + assetName + " Fial !! " + e.Message);
                }

                reader.Close();
                stream.Close();
            }
        }


    }

    public static UnityEngine.Object ResourcesLoad(string path)
    {
        return UnityEngine.Resources.Load(path);
    }

    /// <summary>
    /// Overload for Lua callers. The LuaFunction is stored as the handler, and args are passed back
    /// to it.
    /// </summary>
    public static void Load(string assetName, string lockName, LuaFunction callback, params object[] args)
	{
		instance.LoadAsset (assetName, lockName, callback, args);
	}

    /// <summary>
    /// Overload for C# callers taking a CGResourceLoadCallback.
    /// </summary>
    public static void Load(string assetName, string lockName, CGResourceLoadCallback callback, params object[] args)
    {
        instance.LoadAsset(assetName, lockName, callback, args);
    }

    /// <summary>
    /// Requests for the same asset name share one entry. Later calls only add a handler, and the
    /// lockName of the first call is the one kept. A handler added to an entry already Loaded is
    /// called at the next Update.
    /// </summary>
    void LoadAsset(string assetName, string lockName, object callback, params object[] args)
    {
        UnityEngine.Debug.LogFormat("LoadAsset {0}", assetName);
        if (!assetRequests.ContainsKey(assetName))
        {
            assetRequests.Add(assetName, new AssetRequestInfo(assetName, lockName));
        }

        assetRequests[assetName].AddHandler (callback, args);
    }

    /// <summary>
    /// Waits for the full load sequence if it has not finished. It finds the bundle by asset name,
    /// or else by bundle name, since dependencies are listed by bundle name. It loads the
    /// dependencies first, downloads each bundle only once through bundleRequests, and for the
    /// top-level request loads the named asset and marks its entry Loaded.
    /// </summary>
    IEnumerator DoLoadAsset(string assetName, string lockName, bool dependenciesLoad)
    {
        if (!loaded)
        {
            yield return Coroutines.Start(DoLoadAllAssets()).coroutine;
        }

        BundleInfo bundleInfo;
        // The fallback lookup by bundle name is what lets the recursive calls below resolve
        // dependency entries.
        if (assets.TryGetValue(assetName, out bundleInfo) || bundleContainer.bundles.TryGetValue(assetName, out bundleInfo))
        {
            yield return null;

            for (int i = 0; i < bundleInfo.dependencies.Count; i++)
            {
                // A bundle listing the requested name among its own dependencies is logged and
                // abandoned before recursion.
                if (assetName.Equals(bundleInfo.dependencies[i]))
                {
                    UnityEngine.Debug.LogErrorFormat("Asset's[{0}] bundleInfo.dependencies have duplicate assetname[{1}]",assetName, bundleInfo.dependencies[i]);
                    yield break;
                }
            }

            // font bundles skip dependency loading
            if (bundleInfo.path.IndexOf("font/font_") == -1)
            {
                // Dependencies are loaded one after another under the same lockName, and their
                // bundles are released together with this one.
                for (int i = 0; i < bundleInfo.dependencies.Count; i++)
                {
                    yield return Coroutines.Start(DoLoadAsset(bundleInfo.dependencies[i], lockName, true)).coroutine;
                }
            }


            // The first requester of a bundle creates its entry. That entry's lockName decides
            // when Update may unload the bundle.
            if (!bundleRequests.ContainsKey(bundleInfo.name))
            {
                bundleRequests.Add(bundleInfo.name, new AssetRequestInfo(assetName, lockName));
            }

            // A bundle already Loaded matches no case and is reused as is.
            switch (bundleRequests[bundleInfo.name].state)
            {
                case ELoadState.New:
                    {
                        bundleRequests[bundleInfo.name].state = ELoadState.Loading;

                        // Start to request from Server
                        string url = GetAssetUrl(bundleInfo.name);

                        WWW request = new WWW(url);
                        UnityEngine.Debug.Log(string.Format("Load \"{0}\" From {1}", assetName, request.url));

                        yield return request;

                        // Marked Loaded even when the download failed, so coroutines waiting in
                        // the Loading case stop waiting. The assetBundle then stays null.
                        bundleRequests[bundleInfo.name].state = ELoadState.Loaded;

                        if (string.IsNullOrEmpty(request.error))
                        {
                            // Get Asset from Bundle
                            bundleRequests[bundleInfo.name].assetBundle = request.assetBundle;
                        }
                        else
                        {
                            Debugger.LogError(string.Format("Load \"{0}\" Fail !! WWW Error : {1}", assetName, request.error));
                        }
                        request.Dispose();
                        request = null;

                        // For a dependency bundle, every asset is loaded up front, while the
                        // top-level bundle loads only the requested asset.
                        if (dependenciesLoad && bundleRequests[bundleInfo.name].assetBundle != null)
                        {
                            AssetBundleRequest loadAllAssetsRequest = bundleRequests[bundleInfo.name].assetBundle.LoadAllAssetsAsync();
                            yield return loadAllAssetsRequest;
                        }

                        break;
                    }
                case ELoadState.Loading:
                    {
                        // Another coroutine is downloading this bundle. This one polls each frame
                        // until that download ends.
                        while (bundleRequests[bundleInfo.name].state != ELoadState.Loaded)
                        {
                            yield return null;
                        }

                        break;
                    }
            }

            if (!dependenciesLoad)
            {
                if (bundleRequests[bundleInfo.name].assetBundle != null)
                {
                    AssetBundleRequest loadAssetRequest = bundleRequests[bundleInfo.name].assetBundle.LoadAssetAsync(assetName, typeof(UnityEngine.Object));
                    yield return loadAssetRequest;

                    AssetRequestInfo assetRequest;
                    // The state and the resource are set in the same step with no yield between
                    // them, so Update never sees Loaded before the resource is assigned.
                    if (assetRequests.TryGetValue(assetName, out assetRequest))
                    {
                        assetRequest.state = ELoadState.Loaded;
                    }

                    if (loadAssetRequest.asset != null)
                    {
                        assetRequest.resource = loadAssetRequest.asset;
                    }
                    else
                    {
                        Debugger.LogError(string.Format("Load \"{0}\" Fail !! Asset Not Found In Bundle.", assetName));
                    }
                }
                else
                {
                    // The bundle failed to load. The request is marked Loaded with a null
                    // resource, so Update drops its handlers.
                    AssetRequestInfo assetRequest;
                    if (assetRequests.TryGetValue(assetName, out assetRequest))
                    {
                        assetRequest.state = ELoadState.Loaded;
                    }
                }
            }

        }
        else
        {
            // An unknown name also ends as Loaded with no resource, so the request does not stay
            // queued forever.
            UnityEngine.Debug.LogErrorFormat("Assets & bundleContainer.bundles not find {0}", assetName);
            AssetRequestInfo assetRequest;
            if (assetRequests.TryGetValue(assetName, out assetRequest))
            {
                assetRequest.state = ELoadState.Loaded;
            }
        }

    }

    /// <summary>
    /// In a web build it returns the page's folder, everything up to the last '/' (for example,
    /// "a/b/index.html" gives "a/b/"). Otherwise it returns the fixed server base plus the
    /// resourcePath folder.
    /// </summary>
    static string GetServerUrl()
    {
        if (!string.IsNullOrEmpty(Application.absoluteURL))
        {
            return Application.absoluteURL.Substring(0, Application.absoluteURL.LastIndexOf("/") + 1);
        }
        else
        {
            return "http://ftp.resources.example/ArtifactTW/" + resourcePath;
        }
    }

    string GetAssetUrl(string assetName)
    {
        assetName += ".unity3d";

        if (File.Exists(GetResourceLocalPath(assetName)))
        {
            return GetResourceLocalUrl(assetName);
        }
        else
        {
            return GetResourcePath(assetName, null);
        }
    }

    static string GetResourceLocalUrl(string assetName)
    {
        return "file://" + GetResourceLocalPath(assetName);
    }

    public static string GetResourceLocalPath(string assetName)
    {        
        return Path.Combine(UnityEngine.Application.persistentDataPath, assetName);
    }

    /// <summary>
    /// Normalizes both paths before comparing. The trailing separator on basePath stops a sibling
    /// folder such as "data2" from passing as inside "data".
    /// </summary>
    private static bool IsUnderPersistentDataPath(string fileName)
    {
        string basePath = Path.GetFullPath(Application.persistentDataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(Application.persistentDataPath + "/" + fileName);
        return fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }

    public static string GetStreamingAssetsPath(string assetName)
    {
        return Path.Combine(Application.streamingAssetsPath, assetName);
    }

    static string GetLuaPath(string assetName)
    {
        return GetServerUrl() + "LuaScripts/" + assetName + "?" + System.DateTime.Now.ToOADate().ToString();
    }

    /// <summary>
    /// withPlatformText inserts "Android/" between the server base and the file name.
    /// </summary>
    static string GetCommonPath(string assetName, bool withPlatformText)
    {
        if(withPlatformText == true)
            return GetServerUrl() + "Android/" + assetName + "?" + System.DateTime.Now.ToOADate().ToString();
        else
            return GetServerUrl() + assetName + "?" + System.DateTime.Now.ToOADate().ToString();
    }

    public static string GetResourcePath(string assetName)
    {
        return GetResourcePath(assetName, null);
    }

    /// <summary>
    /// A subArea adds a folder level. For example, "ui.unity3d" with area "x" becomes
    /// Android/x/Resources/ui.unity3d on the server.
    /// </summary>
    public static string GetResourcePath(string assetName, string subArea)
    {
        if (string.IsNullOrEmpty(subArea))
        {
            return GetServerUrl() + "Android/Resources/" + assetName + "?" + System.DateTime.Now.ToOADate().ToString();
        }
        else
        {
            return GetServerUrl() + "Android/" + subArea + "/Resources/" + assetName + "?" + System.DateTime.Now.ToOADate().ToString();
        }
    }

    public static string GetPatchDataPath(string patchDataName)
    {
        return GetServerUrl() + "Android/PatchData/" + patchDataName + "?" + System.DateTime.Now.ToOADate().ToString();
    }

    public static string GetBasePackagePath(string basePackageName)
    {
        return GetServerUrl() + "Android/BasePackage/" + basePackageName + "?" + System.DateTime.Now.ToOADate().ToString();
    }

    static public float loadProgress
    {
        get
        {
            return RMSWebLoad.downloadProgress;
        }
    }
    /// <summary>
    /// Stays at 0 until RMSWebLoad reports its download finished, so the two phases report separate
    /// progress.
    /// </summary>
    static public float decompressProgress
    {
        get
        {
            return RMSWebLoad.downloadDone? RMSWebLoad.decompressProgress :0;
        }

    }

    /// <summary>
    /// Runs only when no local BasePackageList.txt parses. It then reads the package list bundled
    /// under StreamingAssets/BasePackage, hands each .zfp file to RMSWebLoad, waits for
    /// RMSWebLoad.done and saves the list locally.
    /// </summary>
    IEnumerator DecompressStreammingBundle()
    {
        if (state == EState.LoadDataError || state == EState.SaveDataError)
        {
            yield break;
        }

        BundleContainer bc_basepack = JsonConvert.DeserializeObject<BundleContainer>(ReadText("BasePackageList.txt"));
        if (bc_basepack != null)
        {
            yield break;
        }

        Debugger.LogWarning("DecompressStreammingBundle Satrt");

        string listFileName = "BasePackageList.txt";
       
		string pack_path = string.Format("BasePackage/{0}", listFileName);
        BundleContainer bc = JsonConvert.DeserializeObject<BundleContainer>(ReadTextFormStreammingAssetPath(pack_path));

        if (bc == null)
        {
            Debugger.LogError("DecompressStreammingBundle Fail");
            yield break;
        }

        foreach (BundleInfo bundleInfo in bc.bundles.Values)
        {
            string packFileName = bundleInfo.name + ".zfp";
			string asset_file_loc = string.Format("BasePackage/{0}", packFileName);

            RMSWebLoad.DecompressStreammingBundle(GetStreamingAssetsPath(asset_file_loc));

            yield return null;
        }
        
        while (!RMSWebLoad.done)
        {
            yield return null;
        }
        
        // The empty version marks the saved list as a base list. DownloadAllPackage then fetches
        // the base list rather than the patch list and downloads only packages whose crc differs.
        bc.version = string.Empty;

        WriteText("BasePackageList.txt", JsonConvert.SerializeObject(bc, Formatting.Indented));
		yield return Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
    }

    /// <summary>
    /// Reads the local package list. With no list or an empty version it fetches the server's base
    /// list, otherwise the patch list. It sums the sizes of changed packages, waits for
    /// confirmation if required, then downloads each changed package while keeping bundleContainer
    /// and the local list current.
    /// </summary>
    IEnumerator DownloadAllPackage()
    {
        Debugger.LogWarning("Download All Package");
        if (state == EState.LoadDataError || state == EState.SaveDataError)
        {
            yield break;
        }
        //download packages
        WWW www = null;
        bundleContainer = JsonConvert.DeserializeObject<BundleContainer>(ReadText("BasePackageList.txt"));

        string downloadPackageListFileName;
        Func<string,string> downloadPathGetter;

        if (bundleContainer == null || bundleContainer.version == string.Empty)
        {
            Debugger.LogWarning("Download Base Package");
            downloadPackageListFileName = "BasePackageList.txt";
            downloadPathGetter = GetBasePackagePath;
        }
        else
        {
            Debugger.LogWarning("Download Patch Package");
            downloadPackageListFileName = "PatchDataList.txt";
            downloadPathGetter = GetPatchDataPath;
        }

        BundleContainer downloadBundleContainer = null;

        Stopwatch sw = new Stopwatch();

        // Makes up to 100 attempts. An attempt still running after 30 seconds is disposed and
        // retried, while a completed attempt ends the loop even if it carries an error. After 100
        // timeouts www is null, and the method ends with LoadCheckError.
        for (int index = 0; index < 100; index++)
        {
            www = new WWW(downloadPathGetter(downloadPackageListFileName));

            Debugger.Log("Load " + www.url);

            sw.Reset();
            sw.Start();

            while (!www.isDone)
            {
                if (sw.Elapsed.TotalSeconds > 30)
                {
                    Debugger.LogErrorFormat("ReLoad {0} {1}", sw.Elapsed, www.url);
                    sw.Stop();

                    www.Dispose();
                    www = null;
                    break;
                }
                yield return new WaitForFixedUpdate();
            }

            if (www != null && www.isDone)
            {
                break;
            }
        }

        Debugger.Log("Load complete" + downloadPathGetter(downloadPackageListFileName));

        if (www != null && string.IsNullOrEmpty(www.error)) {
            downloadBundleContainer = JsonConvert.DeserializeObject<BundleContainer>(www.text);
		} else if (www != null) {
            Debugger.LogError (www.url + " : " + www.error);
        }

		if (www != null) www.Dispose ();
		www = null;
        
        // A failed, unparsable or empty remote list stops the pass with LoadCheckError, which
        // DoLoadAllAssets turns into onLoadCheckError.
        if (downloadBundleContainer == null || downloadBundleContainer.bundles.Count == 0)
        {
			Debugger.LogError ("Load Package List Fail !!");
			state = EState.LoadCheckError;
			yield break;
        }

		if (bundleContainer == null) {
			bundleContainer = new BundleContainer ();
        }

        //download miss package
        bool useAsk = luaUseCheckDownloadUI && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        // Confirmation applies when the Lua flag is on and either the device is on mobile data or
        // useWifi is set.
        useAsk = useAsk ? true : luaUseCheckDownloadUI && useWifi;


        need_download_size = 0;

        foreach (BundleInfo bundleInfo in downloadBundleContainer.bundles.Values)
        {
            // A package is skipped when the local list has the same name with an equal crc.
            // Anything missing or changed counts toward need_download_size.
            if (bundleContainer.bundles.ContainsKey(bundleInfo.name) && bundleInfo.crc == bundleContainer.bundles[bundleInfo.name].crc)
            {
                continue;
            }

            need_download_size += bundleInfo.size;


        }

        if (useAsk)
        {
            // For example, 314,572,800 bytes is 300 MiB. With checkSzie at 200 the flag is raised,
            // and the coroutine waits below.
            if (need_download_size > 0 && (need_download_size / 1024 / 1024 > checkSzie))
            {
                check_start_downloadBase = true;
            }       

            while (check_start_downloadBase)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        foreach (BundleInfo bundleInfo in downloadBundleContainer.bundles.Values)
        {
            if (bundleContainer.bundles.ContainsKey(bundleInfo.name) && bundleInfo.crc == bundleContainer.bundles[bundleInfo.name].crc)
            {
                continue;
            }
            
            if (!IsUnderPersistentDataPath(bundleInfo.name + ".zfp"))
            {
                Debugger.LogError("Invalid package name : " + bundleInfo.name);
                continue;
            }

            // Each completed package is recorded in bundleContainer through this callback. With
            // check_writingResourcesList on, the list file is also rewritten, so finished packages
            // survive an interrupted run.
            RMSWebLoad.Download(bundleInfo, GetBasePackagePath(bundleInfo.name + ".zfp"), Application.persistentDataPath + "/" + bundleInfo.name + ".zfp", true,
                delegate (BundleInfo info)
                {
                    if (!bundleContainer.bundles.ContainsKey(info.name))
                    {
                        bundleContainer.bundles.Add(info.name, info);
                    }
                    else
                    {
                        bundleContainer.bundles[info.name] = info;
                    }

                    if (check_writingResourcesList)
                    {
                        WriteText("BasePackageList.txt", JsonConvert.SerializeObject(bundleContainer, Formatting.Indented));
                    }
                });

            yield return null;
        }

        // Individual downloads run inside RMSWebLoad. This waits for all of them before the final
        // list is written.
        while (!RMSWebLoad.done)
        {
            yield return null;
        }

        WriteText("BasePackageList.txt", JsonConvert.SerializeObject(bundleContainer, Formatting.Indented));
        yield return Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
    }


    /// <summary>
    /// Holder through which www_run_download hands its request back to the caller, since an
    /// iterator method cannot take out or ref parameters.
    /// </summary>
    private class www_downloadinfo
    {
        public WWW www;
        public www_downloadinfo()
        {

        }
    }

    /// <summary>
    /// Same retry scheme as DownloadAllPackage: up to 100 attempts with a 30 second timeout each.
    /// On return, info.www holds the completed request, possibly with an error, or null after all
    /// attempts timed out. The caller disposes it.
    /// </summary>
    static IEnumerator www_run_download(www_downloadinfo info, string filename, string subArea)
    {
        Stopwatch sw = new Stopwatch();

        string download_url = GetResourcePath(filename, subArea);

        for (int index = 0; index < 100; index++)
        {
            info.www = new WWW(download_url);

            Debugger.Log("Load " + info.www.url);

            sw.Reset();
            sw.Start();

            while (!info.www.isDone)
            {
                if (sw.Elapsed.TotalSeconds > 30)
                {
                    Debugger.LogErrorFormat("ReLoad {0} {1}", sw.Elapsed, info.www.url);
                    sw.Stop();

                    info.www.Dispose();
                    info.www = null;
                    break;
                }
                yield return new WaitForFixedUpdate();
            }

            if (info.www != null && info.www.isDone)
            {
                break;
            }
        }

        Debugger.Log("Load complete" + filename);
    }



    /// <summary>
    /// Fetches the remote ResourceList.txt and, when AreaSubPath is set, the area's copy of it.
    /// Entries from the area list replace same-named entries of the main list. Changed bundles are
    /// downloaded from their matching paths, and the main list's version is written to the local
    /// list only after every download has finished.
    /// </summary>
    IEnumerator DownloadAllAsset()
    {

        Debugger.LogWarning("DownloadAllAsset");

        if (state == EState.LoadDataError || state == EState.SaveDataError)
        {
            yield break;
        }

        WWW www = null;

        string filename = "ResourceList.txt";
        
        bundleContainer = JsonConvert.DeserializeObject<BundleContainer>(ReadText(filename));
        
        BundleContainer downloadbundleContainer = null;
        
        www_downloadinfo wwwinfo = new www_downloadinfo();
        yield return StartCoroutine(www_run_download(wwwinfo, filename, null));
        www = wwwinfo.www;

        if (www != null && string.IsNullOrEmpty(www.error))
        {
            downloadbundleContainer = JsonConvert.DeserializeObject<BundleContainer>(www.text);
            Debugger.LogFormat("{0} file is  DeserializeObject complete", "ResourceList");
        }
        else if (www != null)
        {
            Debugger.LogError(www.url + " : " + www.error);
        }
        if (www != null) www.Dispose();
        www = null;

        if (bundleContainer == null)
        {
            bundleContainer = new BundleContainer();
        }
        // A missing or empty main list stops the pass with LoadCheckError. A missing area list
        // only leaves the area set empty.
        if (downloadbundleContainer == null || downloadbundleContainer.bundles.Count == 0)
        {
            Debugger.LogError("Load Resources List Empty !!");
            state = EState.LoadCheckError;
            yield break;
        }

        //sub

        BundleContainer downloadbundleContainer_sub = null;
        if (!string.IsNullOrEmpty(AreaSubPath))
        {
            string sub_file = filename;            
            www_downloadinfo wwwinfo_download = new www_downloadinfo();
            yield return StartCoroutine(www_run_download(wwwinfo_download, sub_file, AreaSubPath));
            www = wwwinfo_download.www;

            if (www != null && string.IsNullOrEmpty(www.error))
            {
                downloadbundleContainer_sub = JsonConvert.DeserializeObject<BundleContainer>(www.text);
                Debugger.LogFormat("{0} file is  DeserializeObject complete", sub_file);
            }
            else if (www != null)
            {
                Debugger.LogError(www.url + " : " + www.error);
            }
            if (www != null) www.Dispose();
            www = null;

        }
        if (downloadbundleContainer_sub == null)
        {
            downloadbundleContainer_sub = new BundleContainer();
        }
        

        BundleContainer downloadbundleContainer_list = new BundleContainer();
        BundleContainer downloadbundleContainer_sublist = new BundleContainer();

        bool useAsk = luaUseCheckDownloadUI && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        useAsk = useAsk ? true : luaUseCheckDownloadUI && useWifi;

        need_download_size = 0;
        foreach (BundleInfo bundleInfo in downloadbundleContainer.bundles.Values)
        {
            if (bundleContainer.bundles.ContainsKey(bundleInfo.name) && bundleInfo.crc == bundleContainer.bundles[bundleInfo.name].crc)
            {
                continue;
            }

            downloadbundleContainer_list.AddAssetsInfo(bundleInfo.name, bundleInfo);
            need_download_size += bundleInfo.size;            
        }
        foreach (BundleInfo bundleInfo in downloadbundleContainer_sub.bundles.Values)
        {

            BundleInfo tmpInfo;

            // For example, if "ui" changed in the main list with size 10 and also appears in the
            // area list, its 10 is subtracted and the main entry dropped. The area entry is then
            // added only if its crc differs from the local one.
            if (downloadbundleContainer_list.bundles.TryGetValue(bundleInfo.name,out tmpInfo))
            {
                need_download_size -= tmpInfo.size;
                downloadbundleContainer_list.bundles.Remove(tmpInfo.name);
            }

            if (bundleContainer.bundles.ContainsKey(bundleInfo.name) && bundleInfo.crc == bundleContainer.bundles[bundleInfo.name].crc)
            {
                continue;
            }
            downloadbundleContainer_sublist.AddAssetsInfo(bundleInfo.name, bundleInfo);
            need_download_size += bundleInfo.size;            
        }

        if (useAsk)
        {
            if (need_download_size > 0 && (need_download_size / 1024 / 1024 > checkSzie))
            {
                check_start_downloadAsset = true;
            }

            while (check_start_downloadAsset)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        UnityEngine.Debug.Log("start compare local & remote file crc");
        
        foreach (BundleInfo bundleInfo in downloadbundleContainer_list.bundles.Values)
        {
            if (!IsUnderPersistentDataPath(bundleInfo.name + ".zfp"))
            {
                Debugger.LogError("Invalid bundle name : " + bundleInfo.name);
                continue;
            }

            UnityEngine.Debug.LogFormat("download {0}", bundleInfo.name);
            // Bundles from the common Resources folder are saved under their name with a .zfp
            // extension. Each completion updates bundleContainer and, with
            // check_writingResourcesList on, the local ResourceList.txt.
            RMSWebLoad.Download(bundleInfo, GetResourcePath(bundleInfo.name + ".unity3d", null), Application.persistentDataPath + "/" + bundleInfo.name + ".zfp", false,
                delegate (BundleInfo info)
                {
                    if (!bundleContainer.bundles.ContainsKey(info.name))
                    {
                        bundleContainer.bundles.Add(info.name, info);
                    }
                    else
                    {
                        bundleContainer.bundles[info.name] = info;
                    }

                    if (check_writingResourcesList)
                    {
                        WriteText(filename, JsonConvert.SerializeObject(bundleContainer, Formatting.Indented));
                    }
                });

            yield return null;
        }

        foreach (BundleInfo bundleInfo in downloadbundleContainer_sublist.bundles.Values)
        {
            if (!IsUnderPersistentDataPath(bundleInfo.name + ".zfp"))
            {
                Debugger.LogError("Invalid bundle name : " + bundleInfo.name);
                continue;
            }

            UnityEngine.Debug.LogFormat("download {0}", bundleInfo.name);
            string sub_file = bundleInfo.name + ".unity3d";
            // Area bundles are fetched from Android/AreaSubPath/Resources but stored under the
            // same local name as a common bundle, so one local entry serves either source.
            RMSWebLoad.Download(bundleInfo, GetResourcePath(sub_file, AreaSubPath), Application.persistentDataPath + "/" + bundleInfo.name + ".zfp", false,
                delegate (BundleInfo info)
                {
                    if (!bundleContainer.bundles.ContainsKey(info.name))
                    {
                        bundleContainer.bundles.Add(info.name, info);
                    }
                    else
                    {
                        bundleContainer.bundles[info.name] = info;
                    }

                    if (check_writingResourcesList)
                    {
                        WriteText(filename, JsonConvert.SerializeObject(bundleContainer, Formatting.Indented));
                    }
                });

            yield return null;
        }

        while (!RMSWebLoad.done)
        {
            yield return null;
        }

        // Taking the version only after all downloads means an interrupted run leaves the local
        // list without the new version.
        bundleContainer.version = downloadbundleContainer.version;
        WriteText(filename, JsonConvert.SerializeObject(bundleContainer, Formatting.Indented));
        yield return Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
    }

    /// <summary>
    /// Reports through luaCallback whether the local package and resource lists already match the
    /// server, without downloading anything.
    /// </summary>
    public void CheckAssetPackage(LuaFunction luaCallback, LuaFunction luaLoginFunc)
    {
        StartCoroutine(CheckAssetPackageCoroutine(luaCallback, luaLoginFunc));
    }

    /// <summary>
    /// Checks the package list first, then ResourceList.txt, each with a single request and no
    /// retry. Lua receives false at the first failed fetch or the first remote entry whose name is
    /// missing locally or whose crc differs, and true only when every entry in both lists matches.
    /// The area list is not consulted.
    /// </summary>
    public IEnumerator CheckAssetPackageCoroutine(LuaFunction luaCallback, LuaFunction luaLoginFunc)
    {
        Debugger.LogWarning("Download All Package");
        if (state == EState.LoadDataError || state == EState.SaveDataError)
        {
            luaCallback.Call(false, luaLoginFunc);
            yield break;
        }
        //download packages
        WWW www = null;
        bundleContainer = JsonConvert.DeserializeObject<BundleContainer>(ReadText("BasePackageList.txt"));

        string downloadPackageListFileName;
        Func<string, string> downloadPathGetter;

        // The same base-or-patch choice as DownloadAllPackage, based on the version stored in the
        // local list.
        if (bundleContainer == null || bundleContainer.version == string.Empty)
        {
            Debugger.LogWarning("Download Base Package");
            downloadPackageListFileName = "BasePackageList.txt";
            downloadPathGetter = GetBasePackagePath;
        }
        else
        {
            Debugger.LogWarning("Download Patch Package");
            downloadPackageListFileName = "PatchDataList.txt";
            downloadPathGetter = GetPatchDataPath;
        }

        BundleContainer downloadBundleContainer = null;

        www = new WWW(downloadPathGetter(downloadPackageListFileName));
        Debugger.Log("Load " + www.url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            downloadBundleContainer = JsonConvert.DeserializeObject<BundleContainer>(www.text);
        }
        else
        {
            Debugger.LogError(www.url + " : " + www.error);
        }

        www.Dispose();
        www = null;

        if (downloadBundleContainer == null || downloadBundleContainer.bundles.Count == 0)
        {
            Debugger.LogError("Load Package List Fail !!");
            state = EState.LoadCheckError;
            luaCallback.Call(false, luaLoginFunc);
            yield break;
        }

        if (bundleContainer == null)
        {
            bundleContainer = new BundleContainer();
        }

        // Any remote package missing locally or with a different crc means a download is still
        // needed, so the check ends with false.
        foreach (BundleInfo bundleInfo in downloadBundleContainer.bundles.Values)
        {
            if (bundleContainer.bundles.ContainsKey(bundleInfo.name) && bundleInfo.crc == bundleContainer.bundles[bundleInfo.name].crc)
            {
                continue;
            }
            else
            {
                luaCallback.Call(false, luaLoginFunc);
                yield break;
            }
        }

        www = null;
        bundleContainer = JsonConvert.DeserializeObject<BundleContainer>(ReadText("ResourceList.txt"));
        BundleContainer downloadbundleContainer = null;

        www = new WWW(GetResourcePath("ResourceList.txt", null));
        Debugger.Log("Load " + www.url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            downloadbundleContainer = JsonConvert.DeserializeObject<BundleContainer>(www.text);
        }
        else
        {
            Debugger.LogError(www.url + " : " + www.error);
        }
        www.Dispose();
        www = null;

        if (downloadbundleContainer == null || downloadbundleContainer.bundles.Count == 0)
        {
            Debugger.LogError("Load Resources List Empty !!");
            state = EState.LoadCheckError;
            luaCallback.Call(false, luaLoginFunc);
            yield break;

        }
        if (bundleContainer == null)
        {
            bundleContainer = new BundleContainer();

        }
        // The resource bundles are compared the same way, against the local ResourceList.txt.
        foreach (BundleInfo bundleInfo in downloadbundleContainer.bundles.Values)
        {
            if (bundleContainer.bundles.ContainsKey(bundleInfo.name) && bundleInfo.crc == bundleContainer.bundles[bundleInfo.name].crc)
            {
                continue;
            }
            else
            {
                luaCallback.Call(false, luaLoginFunc);
                yield break;
            }
        }

        luaCallback.Call(true, luaLoginFunc);
    }

}
