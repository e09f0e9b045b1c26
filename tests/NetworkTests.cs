using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// The game connection against the test's own loopback server, which speaks the frame format:
/// '{' '}', a little-endian ushort length (6 plus the body), main, sub, body, every byte XORed
/// with 0xA8.
/// </summary>
public class NetworkTests : EngineTest
{
	readonly List<string> events = new List<string>();
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

	public NetworkTests()
	{
		CGNetwork.onSocketConnected = () => events.Add("connected");
		CGNetwork.onSocketDisconnected = () => events.Add("disconnected");
		CGNetwork.onSocketError = () => events.Add("error");
		CGNetwork.onCommand = (main, sub, packet) => events.Add(main + "/" + sub + ":" + packet.Read<int>());
	}

	public override void Dispose()
	{
		CGNetwork.onSocketConnected = CGNetwork.onSocketDisconnected = CGNetwork.onSocketError = null;
		CGNetwork.onCommand = null;
		listener.Stop();
		base.Dispose();
	}

	static byte[] Frame(byte main, byte sub, int body, byte header1 = 123, int length = 10)
	{
		byte[] frame = { header1, 125, (byte)length, (byte)(length >> 8), main, sub, (byte)body, (byte)(body >> 8), (byte)(body >> 16), (byte)(body >> 24) };
		return frame.Select(b => (byte)(b ^ 0xA8)).ToArray();
	}

	NetworkStream ConnectServer()
	{
		var accept = listener.AcceptTcpClientAsync();
		CGNetwork.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
		int connected = events.Count(e => e == "connected");
		RunUntil(() => events.Count(e => e == "connected") > connected);
		NetworkStream stream = accept.Result.GetStream();
		stream.ReadTimeout = 5000;
		return stream;
	}

	void ServerSends(NetworkStream stream, params byte[][] parts)
	{
		stream.Write(parts.SelectMany(p => p).ToArray());
		Thread.Sleep(100);
		EngineHost.RunFrames(3);
	}

	[Fact]
	public void ConnectSendsAndReceivesFramesAndReconnects()
	{
		listener.Start();
		NetworkStream server = ConnectServer();
		Assert.Equal(new[] { "connected" }, events);

		Packet body = new Packet();
		body.Write(0x01020304);
		CGNetwork.SendPacket(7, 9, body);
		byte[] wire = new byte[10];
		server.ReadExactly(wire);
		Assert.Equal(new byte[] { 123, 125, 10, 0, 7, 9, 4, 3, 2, 1 }, wire.Select(b => (byte)(b ^ 0xA8)));

		// Several frames in one read, then one frame split over two reads.
		ServerSends(server, Frame(1, 2, 300), Frame(3, 4, -5));
		byte[] split = Frame(5, 6, 70000);
		ServerSends(server, split.Take(4).ToArray());
		Assert.Equal(3, events.Count);
		ServerSends(server, split.Skip(4).ToArray());
		Assert.Equal(new[] { "connected", "1/2:300", "3/4:-5", "5/6:70000" }, events);

		// A bad header byte or a length below the header's drops everything buffered with it.
		ServerSends(server, Frame(8, 8, 1, header1: 0), Frame(9, 9, 2));
		ServerSends(server, Frame(8, 8, 1, length: 5), Frame(9, 9, 3));
		ServerSends(server, Frame(10, 10, 4));
		Assert.Equal("10/10:4", events.Last());
		Assert.Equal(5, events.Count);

		// A new Connect drops the old connection first; Reset drops the new one.
		ConnectServer();
		Assert.Equal(new[] { "disconnected", "connected" }, events.Skip(5));
		CGNetwork.Reset();
		Assert.Equal("disconnected", events.Last());

		// The server closing the connection raises the disconnect too.
		ConnectServer().Close();
		RunUntil(() => events.Last() == "disconnected");
	}

	[Fact]
	public void RefusedConnectionRaisesErrorAndNetworkAnswersFromOwnAddress()
	{
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		CGNetwork.Connect("127.0.0.1", port);
		RunUntil(() => events.Count > 0);
		Assert.Equal(new[] { "error" }, events);

		// This machine has an address of its own.
		Assert.True(CGNetwork.NetworkAvailible());
	}

	class Inner
	{
		public double weight;
	}

	class Sample
	{
		public const int Version = 2;
		public int id;
		public string name;
		[Array(3)]
		public short[] values;
		public byte[] unsized;
		public Inner inner;
	}

	[Fact]
	public void PacketWritesAndReadsEveryTypeCodeAndObjects()
	{
		object[] values = { true, 'Ж', (sbyte)-5, (byte)200, (short)-300, (ushort)60000, -70000, 4000000000u, -5L << 40, ulong.MaxValue, 1.5f, -2.25, new DateTime(2018, 2, 13, 10, 30, 0), "héllo" };
		Packet packet = new Packet();
		foreach (object value in values) packet.Write(value);
		packet.Write(1.5m); // no case for Decimal: nothing written
		Assert.Equal(new byte[] { 1, 0x16, 0x04, 0xFB, 200, 0xD4, 0xFE }, packet.GetData().Take(7));
		foreach (object value in values) Assert.Equal(value, packet.Read(value));
		Assert.Equal(0, packet.Length);

		packet.Clear();
		packet.Write((byte)7);
		packet.Write((ushort)513);
		packet.Write("ab");
		Assert.Equal(7, packet.Read<byte>());
		Assert.Equal(513, packet.Read<ushort>());
		Assert.Equal("ab", packet.Read<string>());

		packet.Clear();
		packet.Write(new Sample { id = 42, name = "ab", values = new short[] { 1, -2, 3 }, inner = new Inner { weight = 0.5 } });
		Assert.Equal(4 + 2 + 4 + 6 + 8, packet.Length);
		Sample read = packet.Read(new Sample());
		Assert.Equal(42, read.id);
		Assert.Equal("ab", read.name);
		Assert.Equal(new short[] { 1, -2, 3 }, read.values);
		Assert.Null(read.unsized);
		Assert.Equal(0.5, read.inner.weight);
		Assert.Equal(0, packet.Length);

		// Null string and object fields go out as an empty string and a new object.
		packet.Write(new Sample { values = new short[3] });
		Assert.Equal(4 + 2 + 6 + 8, packet.Length);
		Assert.Equal("", packet.Read(new Sample()).name);
		Assert.Equal(0, packet.Length);
	}

	[Fact]
	public void PacketRawBytesXorAndMoveToHead()
	{
		Packet packet = new Packet();
		packet.WriteBytes(new byte[] { 1, 2, 3 });
		packet.WriteBytes(new byte[] { 9, 8, 7, 6 }, 1, 2);
		packet.WriteBytes(new byte[] { 9 }, 1, 2); // past the end: nothing
		packet.Write1(0x41);
		packet.Write2(0x0102);
		packet.Write4(0x01020304);
		packet.Write8(0x0102030405060708);
		Assert.Equal(new byte[] { 3, 0, 0, 0, 1, 2, 3, 8, 7, 0x41, 2, 1, 4, 3, 2, 1, 8, 7, 6, 5, 4, 3, 2, 1 }, packet.GetData().Take(packet.Length));
		Assert.Equal(new byte[] { 1, 2, 3 }, packet.ReadBytes());

		// XOR of the last bytes only, and of the whole buffer twice back to the start.
		packet.XOR(0xFF, 2);
		Assert.Equal(new byte[] { 4, 3, 0xFD, 0xFE }, packet.GetData().Skip(20).Take(4));
		byte[] before = (byte[])packet.GetData().Clone();
		packet.XOR(0x5A);
		Assert.Equal(before.Select(b => (byte)(b ^ 0x5A)), packet.GetData());
		packet.XOR(0x5A);
		Assert.Equal(before, packet.GetData());

		// The unread bytes move to the head; a length prefix past the data reads empty.
		packet.MoveDataToHead(2);
		Assert.Equal(0, packet.ReadIndex);
		Assert.Equal(15, packet.Length);
		Assert.Equal(0x41, packet.ReadByte());
		packet.Clear();
		packet.Write(1000);
		Assert.Empty(packet.ReadBytes());

		// Reads stop at the written data; the stale bytes behind it are not read.
		packet.Clear();
		packet.Write(-1);
		packet.Clear();
		packet.Write((short)5);
		Assert.Equal(0, packet.Read<int>());
		packet.MoveDataToHead();
		Assert.Equal(5, packet.Read<short>());
	}

	[Fact]
	public void DownloadFromPageCallsLuaWithTheResult()
	{
		Serve("page.txt", "héllo");
		using LuaState lua = new LuaState();
		lua.DoString("calls = {} function callback(...) calls[#calls + 1] = table.pack(...) end");
		LuaFunction callback = lua.GetFunction("callback", true);

		CGNetwork.DownloadFromPage("http://game.example/page.txt", null);
		Assert.Null(UnityEngine.Object.FindObjectOfType<CGNetwork>());

		CGNetwork.DownloadFromPage("", callback);
		CGNetwork.DownloadFromPage("http://game.example/page.txt", callback);
		RunUntil(() => (double)lua.DoString("return #calls")[0] == 2);
		Assert.Equal(new object[] { 1.0, "iUrl is null" }, lua.DoString("return calls[1].n, calls[1][1]"));
		Assert.Equal(new object[] { 3.0, true, "héllo", "héllo" }, lua.DoString("return calls[2].n, calls[2][1], calls[2][2], calls[2][3]"));

		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		CGNetwork.DownloadFromPage("http://127.0.0.1:" + port + "/page.txt", callback);
		RunUntil(() => (double)lua.DoString("return #calls")[0] == 3);
		Assert.Equal(new object[] { 1.0, false }, lua.DoString("return calls[3].n, calls[3][1]"));
	}
}
