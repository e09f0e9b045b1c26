using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: fresh persistent, streaming-assets and server folders, the HTTP server
/// stand-in on 127.0.0.1:80 (reached as ftp.resources.example and game.example through the hosts
/// file), the log kept, and the engine taken down afterwards.
/// </summary>
public abstract class EngineTest : IDisposable
{
	static HttpServer.ResourceServer server;

	protected readonly string root = Path.Combine(Path.GetTempPath(), "artifact-tests", Guid.NewGuid().ToString("N"));
	protected readonly string persistent, streaming, serverRoot;
	protected readonly List<string> log = new List<string>();

	protected EngineTest()
	{
		persistent = Directory.CreateDirectory(Path.Combine(root, "persistent")).FullName;
		streaming = Directory.CreateDirectory(Path.Combine(root, "StreamingAssets")).FullName;
		serverRoot = Directory.CreateDirectory(Path.Combine(root, "server")).FullName;
		EngineHost.SetPaths(persistent, streaming);
		Artifact.state = Artifact.EState.RMSInitializing;
		RMSWebLoad.errorMsg = string.Empty;
		Lua.luaMainScriptName = "LuaArtifact";
		if (server == null)
		{
			server = new HttpServer.ResourceServer(serverRoot);
			server.Start();
		}
		server.Root = serverRoot;
		Application.logMessageReceived += OnLog;
	}

	/// <summary>Takes the server down, so that it cannot be reached; the next test starts it again.</summary>
	protected static void StopServer()
	{
		server.Dispose();
		server = null;
	}

	void OnLog(string condition, string stackTrace, LogType type)
	{
		lock (log) log.Add(type + ": " + condition);
	}

	protected bool Logged(string text)
	{
		lock (log) return log.Exists(l => l.Contains(text));
	}

	/// <summary>Writes a file under the server's folder.</summary>
	protected string Serve(string path, string text) { return Serve(path, Encoding.UTF8.GetBytes(text)); }

	protected string Serve(string path, byte[] bytes)
	{
		string full = Path.Combine(serverRoot, path);
		Directory.CreateDirectory(Path.GetDirectoryName(full));
		File.WriteAllBytes(full, bytes);
		return full;
	}

	/// <summary>Serves a Lua script in the CryptUtils format.</summary>
	protected void ServeLua(string path, string source)
	{
		Serve(path, CryptUtils.EnCrypt(Encoding.UTF8.GetBytes(source), ProjectSetting.Project_EnCrypt_Key, ProjectSetting.Project_EnCrypt_IV));
	}

	protected static void RunUntil(Func<bool> condition, float seconds = 20f)
	{
		Assert.True(EngineHost.RunUntil(condition, seconds), "timed out");
	}

	public virtual void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		EngineHost.Shutdown();
		try { Directory.Delete(root, true); } catch (IOException) { }
	}
}
