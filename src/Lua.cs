/*
 * Holds a single persistent Lua VM for the game. Awake stores the component in a static field, and
 * Initialize then tears down any existing VM and waits for CGResource.UpdateLuaScripts. The
 * callback then installs a decrypting file loader, opens native libraries, binds C# types,
 * attaches a LuaLooper and runs the main script. The static Do* helpers return null until this
 * sequence has completed.
 */
using System.IO;
using LuaInterface;
using UnityEngine;
using LuaAPI = LuaInterface.LuaDLL;

public class Lua : MonoBehaviour
{
	public static bool initialized = false;
	public static LuaState luaState = null;
	public static LuaLooper luaLooper = null;
	public static Lua instance = null;
	public static string luaMainScriptName = "LuaArtifact";

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
    }

	void OnDestroy()
	{
		if (luaLooper != null)
		{
			luaLooper.Destroy();
			luaLooper = null;
		}

		if (luaState != null)
		{
			luaState.Dispose();
			luaState = null;
		}

		// Also removes a LuaLooper left on the object, because Initialize adds a new one each
		// time.
		LuaLooper looper = instance.gameObject.GetComponent<LuaLooper>();

		if (looper)
		{
			Destroy(looper);
		}
	}

	public static void Initialize()
	{
		// Requires Awake to have run, since instance must be set. Calling OnDestroy directly
		// releases the old VM before scripts are refreshed.
		instance.OnDestroy();
		initialized = false;
		Coroutines.Start(CGResource.UpdateLuaScripts(InitializeCallback));
	}

	private static void InitializeCallback()
	{
		initialized = true;
		// The constructor registers the object as LuaFileUtils.Instance, so it must exist before
		// the VM loads any file.
		new ArtifactLuaFileUtils();
		
		luaState = new LuaState();

		luaState.OpenLibs(LuaDLL.luaopen_pb);
		luaState.OpenLibs(LuaDLL.luaopen_sproto_core);
		luaState.OpenLibs(LuaDLL.luaopen_protobuf_c);
		luaState.OpenLibs(LuaDLL.luaopen_lpeg);
		luaState.OpenLibs(LuaDLL.luaopen_bit);
		luaState.OpenLibs(LuaDLL.luaopen_socket_core);

		// Pushes the registry's _LOADED table. Each luaopen result is then stored in it at index
		// -2 under its module name, so require finds cjson and cjson.safe.
		luaState.LuaGetField(LuaIndexes.LUA_REGISTRYINDEX, "_LOADED");
		luaState.OpenLibs(LuaDLL.luaopen_cjson);
		luaState.LuaSetField(-2, "cjson");

		luaState.OpenLibs(LuaDLL.luaopen_cjson_safe);
		luaState.LuaSetField(-2, "cjson.safe");
		// Clears the values those steps left on the Lua stack.
		luaState.LuaSetTop(0);

		LuaBinder.Bind(luaState);
		LuaCoroutine.Register(luaState, instance);
		luaState.AddSearchPath(Application.persistentDataPath + "/Lua");
		luaLooper = instance.gameObject.AddComponent<LuaLooper>();
		luaLooper.luaState = luaState;
		luaState.Start();
		luaState.DoFile("Logic/" + luaMainScriptName);
	}

	public static object[] DoFile(string module)
	{
		if (luaState == null || !initialized)
		{
			return null;
		}

		return luaState.DoFile(module);
	}

	public static object[] DoString(string str)
	{
		if (luaState == null || !initialized)
		{
			return null;
		}

		return luaState.DoString(str, "LuaState.cs");
	}

	public static object[] DoFunction(string module, string func, params object[] args)
	{
		if (luaState == null || !initialized)
		{
			return null;
		}

		// Looks up the dotted name module.func. A missing function yields null rather than an
		// error.
		LuaFunction luaFunc = luaState.GetFunction(module + "." + func, false);

		if (luaFunc == null)
			return null;

		return luaFunc.Call(args);
	}

	public static void MemoryCollect()
	{
		if (luaState == null || !initialized)
		{
			return;
		}

		luaState.LuaGC(LuaGCOptions.LUA_GCCOLLECT, 0);
	}
}

public class ArtifactLuaFileUtils : LuaFileUtils
{
	public ArtifactLuaFileUtils()
	{
		LuaFileUtils.Instance = this;
	}

	public override byte[] ReadFile(string fileName)
	{
		string filePath = FindFile(fileName);

		byte[] res = null;

		if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
		{
			// Files are stored encrypted and are decrypted whole with the project key and IV. A
			// path that cannot be found returns null.
			res = CryptUtils.DeCrypt(File.ReadAllBytes(filePath), ProjectSetting.Project_EnCrypt_Key, ProjectSetting.Project_EnCrypt_IV);
		}
		
		return res;
	}
}
