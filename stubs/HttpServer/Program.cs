// Stand-in for the resource server and web API as a program: dotnet run --project stubs/HttpServer -- <folder> [port]
// Serves the folder on 127.0.0.1 until killed.
using System;
using System.Threading;

var server = new HttpServer.ResourceServer(args.Length > 0 ? args[0] : ".", args.Length > 1 ? int.Parse(args[1]) : 80);
server.Start();
Console.WriteLine("Serving {0} on http://127.0.0.1:{1}/", server.Root, server.Port);
Thread.Sleep(Timeout.Infinite);
