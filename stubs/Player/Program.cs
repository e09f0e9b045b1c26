// Stand-in for the Unity player: serves the sample resource folder with the HTTP server stand-in,
// builds the start scene and runs frames (about 30 a second), printing the log, until the game
// quits or the process is stopped.
// Usage: dotnet run --project stubs/Player -- [--seq] [sample folder]   (inside stubs/isolated.sh);
// --seq starts the sequencer test scene instead of the start scene.
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		bool seq = Array.IndexOf(args, "--seq") >= 0;
		args = Array.FindAll(args, a => a != "--seq");
		string sample = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine("stubs", "sample"));
		string persistent = Path.Combine(Path.GetTempPath(), "artifact-player");
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
		Directory.CreateDirectory(persistent);
		EngineHost.SetPaths(persistent, Path.Combine(sample, "StreamingAssets"));

		using (HttpServer.ResourceServer server = new HttpServer.ResourceServer(Path.Combine(sample, "server")))
		{
			server.Start();
			if (seq) SeqTestScene.Build(); else StartScene.Build();
			bool stop = false;
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop = true; };
			while (!stop && !EngineHost.quitRequested)
			{
				EngineHost.Frame();
				Thread.Sleep((int)(EngineHost.frameTime * 1000));
			}
			EngineHost.Shutdown();
		}
	}
}
