// Stand-in for the game's resource server and web API: a small HTTP/1.1 server on 127.0.0.1:80.
// GET serves files from Root (query ignored, 404 when missing); POST answers a form
// (application/x-www-form-urlencoded) with its fields as a JSON object and echoes any other body.
// Every response is sent with Content-Length and Connection: close. Each connection is served on
// its own thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace HttpServer
{
	public class ResourceServer : IDisposable
	{
		TcpListener listener;

		public string Root { get; set; }

		public ResourceServer(string root)
		{
			Root = root;
		}

		public void Start()
		{
			listener = new TcpListener(IPAddress.Loopback, 80);
			listener.Start();
			new Thread(AcceptLoop) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener?.Stop();
		}

		void AcceptLoop()
		{
			var l = listener;
			while (true)
			{
				TcpClient client;
				try { client = l.AcceptTcpClient(); }
				catch (Exception) { return; }	// stopped
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (var stream = client.GetStream())
			{
				try
				{
					string[] request = ReadLine(stream).Split(' ');
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (string line; (line = ReadLine(stream)).Length > 0; )
					{
						int colon = line.IndexOf(':');
						if (colon > 0)
							headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
					}
					string value;
					if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
						stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
					var body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
					stream.ReadExactly(body);

					int status = 200;
					byte[] answer;
					string type = "application/octet-stream";
					if (request.Length < 3)
						(status, answer) = (400, Array.Empty<byte>());
					else if (request[0] == "GET")
						(status, answer) = ReadFile(request[1]);
					else if (request[0] != "POST")
						(status, answer) = (405, Array.Empty<byte>());
					else if (headers.TryGetValue("Content-Type", out value) && value.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
					{
						var fields = new Dictionary<string, string>();
						foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
						{
							string[] kv = pair.Split('=', 2);
							fields[FormDecode(kv[0])] = kv.Length > 1 ? FormDecode(kv[1]) : "";
						}
						answer = JsonSerializer.SerializeToUtf8Bytes(fields);
						type = "application/json";
					}
					else
					{
						answer = body;
						type = value ?? type;
					}
					Console.WriteLine("{0} {1} -> {2} ({3} bytes)", request[0], request.Length > 1 ? request[1] : "", status, answer.Length);
					string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
						status, status == 200 ? "OK" : status == 404 ? "Not Found" : status == 403 ? "Forbidden" : status == 405 ? "Method Not Allowed" : "Bad Request", type, answer.Length);
					stream.Write(Encoding.ASCII.GetBytes(head));
					stream.Write(answer);
				}
				catch (Exception e)
				{
					Console.WriteLine("request failed: " + e.Message);
				}
			}
		}

		(int, byte[]) ReadFile(string target)
		{
			int query = target.IndexOf('?');
			string relative = Uri.UnescapeDataString(query < 0 ? target : target.Substring(0, query)).TrimStart('/');
			string root = Path.GetFullPath(Root);
			string path = Path.GetFullPath(Path.Combine(root, relative));
			if (!path.StartsWith(Path.TrimEndingDirectorySeparator(root) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
				return (403, Array.Empty<byte>());
			return File.Exists(path) ? (200, File.ReadAllBytes(path)) : (404, Array.Empty<byte>());
		}

		static string FormDecode(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		// Reads one header line (ASCII up to CRLF), without the line end.
		static string ReadLine(Stream stream)
		{
			var line = new StringBuilder();
			for (int b; (b = stream.ReadByte()) != '\n'; )
			{
				if (b < 0)
					throw new EndOfStreamException();
				if (b != '\r')
					line.Append((char)b);
			}
			return line.ToString();
		}
	}
}
