/*
 * Exercises the game's tooling helpers against real files in the per-test root: an FTP client
 * talking to a local pyftpdlib server, file hashing and compression, pack building and unpacking,
 * LZ4 compression, bundle list saving, and the small extension helpers on bytes, numbers, strings
 * and colours. Each test builds its inputs on disk, calls the helper and checks files, return
 * values or the captured log through log and Logged. The FTP tests must call StartFtp before any
 * FTP call, and Dispose stops that server before the base teardown runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class ToolsTests : EngineTest
{
	/// <summary>
	/// Server process started by StartFtp; it stays null in tests that never start one, which is
	/// why Dispose checks it first.
	/// </summary>
	Process ftpServer;
	/// <summary>
	/// Folder the server serves; files uploaded as Data/x appear on disk as ftpRoot/TW/Data/x, so
	/// the FTP helpers work inside a TW folder that must exist before any upload.
	/// </summary>
	string ftpRoot;

	/// <summary>Starts Debian's pyftpdlib on 127.0.0.1:21 (ftp.gameserver.example) with the given login.</summary>
	void StartFtp(string user = FTP.FTP_USERNAME, string password = FTP.FTP_PASSWORD)
	{
		ftpRoot = Directory.CreateDirectory(Path.Combine(root, "ftp")).FullName;
		Directory.CreateDirectory(Path.Combine(ftpRoot, "TW"));
		// pyftpdlib's command line: -i and -p bind the loopback port, -w grants write access, -d
		// sets the served folder, and -u with -P set the only accepted login, so a different user
		// or password makes every client call fail its login.
		ftpServer = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 21 -w -d " + ftpRoot + " -u " + user + " -P " + password)
		{
			RedirectStandardError = true,
			RedirectStandardOutput = true,
		});
		// The redirected error stream is read and discarded so the server's request logging keeps
		// draining instead of filling the pipe.
		ftpServer.ErrorDataReceived += (s, e) => { };
		ftpServer.BeginErrorReadLine();
		// Polls with a plain TCP connect, up to 100 tries 100 ms apart (about 10 s), and returns
		// as soon as one connection succeeds; if none does, the start counts as failed.
		for (int i = 0; i < 100; i++)
		{
			try { using (new TcpClient("127.0.0.1", 21)) return; }
			catch (SocketException) { Thread.Sleep(100); }
		}
		throw new TimeoutException("FTP server did not start");
	}

	public override void Dispose()
	{
		// The server is killed and waited for first, so the next test that calls StartFtp can bind
		// port 21 again.
		if (ftpServer != null && !ftpServer.HasExited) { ftpServer.Kill(); ftpServer.WaitForExit(); }
		base.Dispose();
	}

	[Fact]
	public void FtpMakesUploadsRenamesListsAndDownloads()
	{
		StartFtp();
		string local = Directory.CreateDirectory(Path.Combine(root, "local")).FullName + "/";
		File.WriteAllText(local + "script.lua", "print('x')");
		File.WriteAllText(local + "list.json", "{\"version\":\"3\",\"bundles\":{}}");

		FTP.MakeDirectory("Data");
		// The second call on a folder that already exists must not create it again: the assertion
		// below expects exactly one MakeDirectory log line.
		FTP.MakeDirectory("Data");
		// Passing true uploads the file encrypted; list.json, uploaded without the flag, keeps its
		// plain bytes, which the download comparison below relies on.
		FTP.Upload(local, "script.lua", "Data/", true);
		FTP.Upload(local, "list.json", "Data/");
		FTP.Rename("Data/script.lua", "renamed.lua");

		// The renamed file is read straight from the server's disk and decrypted with the project
		// key and IV, proving both the encryption on upload and that the rename kept the Data
		// folder.
		byte[] stored = File.ReadAllBytes(Path.Combine(ftpRoot, "TW/Data/renamed.lua"));
		Assert.Equal("print('x')", Encoding.UTF8.GetString(CryptUtils.DeCrypt(stored, ProjectSetting.Project_EnCrypt_Key, ProjectSetting.Project_EnCrypt_IV)));
		Assert.Single(log.FindAll(l => l.Contains("FTP MakeDirectory")));
		Assert.True(FTP.DirectoryExist("Data"));
		Assert.False(FTP.DirectoryExist("Other"));
		Assert.True(FTP.FileExist("Data/", "renamed.lua"));
		Assert.False(FTP.FileExist("Data/", "script.lua"));
		// Entries come back with a folder part, so only the file names are compared, after
		// sorting, because the server's listing order is not fixed.
		List<string> listed = FTP.ListDirectory("Data");
		listed.Sort();
		Assert.Equal(new[] { "list.json", "renamed.lua" }, listed.ConvertAll(Path.GetFileName));

		string downloads = Directory.CreateDirectory(Path.Combine(root, "downloads")).FullName;
		FTP.DownloadFile("Data", "list.json", downloads);
		Assert.Equal(File.ReadAllText(local + "list.json"), File.ReadAllText(Path.Combine(downloads, "list.json")));
		Assert.Equal("3", FTP.DownloadFile<BundleContainer>("Data/list.json").version);
		// A missing remote file gives null rather than throwing, and the failure is only written
		// to the log as an exception line.
		Assert.Null(FTP.DownloadFile<BundleContainer>("Data/missing.json"));
		Assert.True(Logged("Exception"));
	}

	[Fact]
	public void FtpWithARefusedLoginLogsAndGivesEmptyResults()
	{
		StartFtp("someone", "else");

		Assert.False(FTP.DirectoryExist("Data"));
		Assert.Empty(FTP.ListDirectory("Data"));
		Assert.Null(FTP.DownloadFile<BundleContainer>("Data/list.json"));
		// With a refused login each of the three calls above logs one exception line and returns
		// its empty value: false, an empty list and null.
		Assert.Equal(3, log.FindAll(l => l.StartsWith("Exception")).Count);
	}

	[Fact]
	public void RMSGlobalHashesCompressesRenamesAndNames()
	{
		string file = Path.Combine(root, "data.bin");
		File.WriteAllText(file, "123456789");

		// Both hashes are taken over the nine ASCII digits written just above; the MD5 is compared
		// as an uppercase hex string.
		Assert.Equal(0xCBF43926L, RMSGlobal.GetFileCRC(file));
		Assert.Equal("25F9E794323B453885F5181F1B624DB", RMSGlobal.GetFileMD5(file));

		byte[] data = new byte[50000];
		new System.Random(1).NextBytes(data);
		// The first 20000 bytes are overwritten with 'a' so the file has a long repetitive run to
		// shrink; the remaining 30000 random bytes barely compress, so the size check stays
		// meaningful.
		Array.Copy(Encoding.ASCII.GetBytes(new string('a', 20000)), data, 20000);
		File.WriteAllBytes(file, data);
		RMSGlobal.CompressFile(file, file + ".z");
		RMSGlobal.DecompressFile(file + ".z", file + ".out");
		Assert.True(new FileInfo(file + ".z").Length < data.Length);
		Assert.Equal(data, File.ReadAllBytes(file + ".out"));

		string folder = Directory.CreateDirectory(Path.Combine(root, "bytes")).FullName;
		File.WriteAllText(Path.Combine(folder, "a.bytes"), "a");
		File.WriteAllText(Path.Combine(folder, "b.txt"), "b");
		// Only files with the bytes extension are renamed, here to unity3d: a.bytes becomes
		// a.unity3d while b.txt is left as it is.
		RMSGlobal.FileExtensionReName(folder, RMSGlobal.ALL_BYTES_FORMAT, RMSGlobal.RESOURCES_EXTENSION);
		Assert.Equal(new[] { "a.unity3d", "b.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));

		Assert.Equal("007", RMSGlobal.PadLeftZero(7, 3));
		// The folder names are derived from RESOURCES_VERSION each time they are read, so setting
		// it to 12 yields Product_12 and the FTP resource path built on it, double slash included.
		RMSGlobal.RESOURCES_VERSION = "12";
		Assert.Equal("Product_12", RMSGlobal.BASEPACKAGE_PRODUCT_FOLDERNAME);
		Assert.Equal("Product_12/Android/Resources//", RMSGlobal.BASEPACKAGE_FTP_RES_LOCATION);
	}

	[Fact]
	public void PacksUnpackToTheSameBytesAndRefuseBadPacks()
	{
		byte[] list = Encoding.UTF8.GetBytes("{\"version\":\"1\"}");
		byte[] bundle = new byte[300000];
		new System.Random(2).NextBytes(bundle);
		string pack = Path.Combine(root, "base.zfp");
		// Builds a pack holding a small JSON list and 300000 random bytes, the second large enough
		// that the pack spans far more than the 1000 bytes cut off further down.
		ZlibFilesPack.GeneratePack(pack, new[] { new ZSourceData { name = "ResourceList", data = list }, new ZSourceData { name = "ui_main", data = bundle } });

		string output = Directory.CreateDirectory(Path.Combine(root, "out")).FullName + "/";
		// Unpacking names its output by entry: ResourceList is written as ResourceList.txt, every
		// other entry as name plus .unity3d.
		CompressManager.DataReadAndDeCompressTest(File.ReadAllBytes(pack), output);
		Assert.Equal(list, File.ReadAllBytes(output + "ResourceList.txt"));
		Assert.Equal(bundle, File.ReadAllBytes(output + "ui_main.unity3d"));

		byte[] cut = new byte[new FileInfo(pack).Length - 1000];
		Array.Copy(File.ReadAllBytes(pack), cut, cut.Length);
		// CompressManager keeps state between calls, so it is disposed before each unpack; a pack
		// missing its last 1000 bytes must throw rather than write partial output.
		Assert.ThrowsAny<Exception>(() => { CompressManager.Dispose(); CompressManager.DataReadAndDeCompressTest(cut, output); });
		string evil = Path.Combine(root, "evil.zfp");
		// The entry name climbs out of the output folder: root/out/ plus ../escaped would land at
		// root/escaped.unity3d, which the unpack must refuse and never create.
		ZlibFilesPack.GeneratePack(evil, new[] { new ZSourceData { name = "../escaped", data = list } });
		CompressManager.Dispose();
		Assert.ThrowsAny<Exception>(() => CompressManager.DataReadAndDeCompressTest(File.ReadAllBytes(evil), output));
		Assert.False(File.Exists(Path.Combine(root, "escaped.unity3d")));
		CompressManager.Dispose();
	}

	[Fact]
	public void LZ4CompressRoundTripsAndChecks()
	{
		// The input is the numbers 0 to 4999 joined by commas, about 24 KB of digits that compress
		// well.
		byte[] data = Encoding.UTF8.GetBytes(string.Join(",", new int[5000].Select((x, i) => i.ToString())));
		string source = Path.Combine(root, "source.bin");
		File.WriteAllBytes(source, data);
		LZ4Compress lz4 = new LZ4Compress();

		Assert.True(lz4.Compress(source, source + ".fromfile"));
		Assert.True(lz4.Compress(data, source + ".frombytes"));
		Assert.Equal(data, lz4.Decompress(File.ReadAllBytes(source + ".fromfile")));
		Assert.Equal(data, lz4.Decompress(File.ReadAllBytes(source + ".frombytes")));
		Assert.True(lz4.DecompressCheck(File.ReadAllBytes(source + ".frombytes"), source + ".checked"));
		Assert.Equal(data, File.ReadAllBytes(source + ".checked"));
		// Input that is not LZ4 data makes DecompressCheck return false instead of throwing.
		Assert.False(lz4.DecompressCheck(Encoding.UTF8.GetBytes("not lz4 at all"), source + ".bad"));
	}

	[Fact]
	public void BundleListsSaveLoadAndKeepTheFirstOfARepeatedKey()
	{
		BundleContainer container = new BundleContainer { version = "5" };
		container.AddAssetsInfo("ui", new BundleInfo("ui", "ui/main", 11, 100, false, new List<string> { "Assets/UI/a.prefab" }, new List<string> { "font" }));
		// A second bundle under the existing key ui is rejected: the first one (crc 11) is kept
		// and a Repeat to add line is logged.
		container.AddAssetsInfo("ui", new BundleInfo("ui", "ui/other", 22, 200, false, null, null));
		container.AddAssetsInfo("font", new BundleInfo("font", "font/font_a", 33, 300, true, null, null));
		container.Save(root, "List");
		BundleContainer loaded = BundleContainer.Load(Path.Combine(root, "List.txt"));

		Assert.Equal("5", loaded.version);
		Assert.Equal(11, loaded.bundles["ui"].crc);
		Assert.Equal(new[] { "font" }, loaded.bundles["ui"].dependencies);
		// The font bundle, added with null lists, loads back with its own name as its only asset.
		Assert.Equal(new[] { "font" }, loaded.bundles["font"].assets);
		Assert.True(Logged("Repeat to add"));

		// A negative direction keeps the part before the last separator and a positive one the
		// part after it; with the only separator at position 0 the first gives an empty string and
		// the second the whole input.
		Assert.Equal("a/b", RMSData.GetSubString("a/b/c.prefab", "/", -1));
		Assert.Equal("c.prefab", RMSData.GetSubString("a/b/c.prefab", "/", 1));
		Assert.Equal(string.Empty, RMSData.GetSubString("/abc", "/", -1));
		Assert.Equal("/abc", RMSData.GetSubString("/abc", "/", 1));
	}

	[Fact]
	public void CommonUtilsFlagsTextAndNumbers()
	{
		byte flag = 0;
		// Flags are numbered from 1: flag 3 is bit value 0x04 and flag 8 is 0x80, giving 0x84;
		// flag 9 lies past the byte and is ignored, and flag 0 reads as false.
		flag = flag.SetFlag(3, true).SetFlag(8, true).SetFlag(9, true);
		Assert.Equal(0x84, flag);
		Assert.True(flag.GetFlag(3));
		Assert.False(flag.GetFlag(2));
		Assert.False(flag.GetFlag(0));
		Assert.Equal(0x80, flag.SetFlag(3, false));
		byte[] flags = new byte[2];
		// In a byte array flag 10 falls in byte 1 at bit value 0x02, giving { 0, 2 }; flag 17
		// would need a third byte and leaves the array unchanged, and a null array reads every
		// flag as false.
		flags.SetFlag(10, true);
		Assert.Equal(new byte[] { 0, 2 }, flags);
		Assert.True(flags.GetFlag(10));
		Assert.False(flags.GetFlag(17));
		Assert.Equal(new byte[] { 0, 2 }, flags.SetFlag(17, true));
		Assert.False(((byte[])null).GetFlag(1));

		// Thousands are separated by commas for every unsigned width, and zero prints as 0.
		Assert.Equal("1,234,567", 1234567UL.ToMoneyString());
		Assert.Equal("0", 0U.ToMoneyString());
		Assert.Equal("65,535", ((ushort)65535).ToMoneyString());
		Assert.Equal("E10ADC3949BA59ABBE56E057F20F883E", "123456".MD5());
		Assert.Equal(42, "42".ToInt());
		// Text that is not wholly a number converts to 0, and IsNumber accepts digits only, so a
		// minus sign fails it.
		Assert.Equal(0, "4x".ToInt());
		Assert.True("0123".IsNumber());
		Assert.False("-1".IsNumber());
		Assert.Equal("abcdefgh", "abcdefghij".Get8Char());
		Assert.Equal("hij", "abcdefghij".GetLengthCharFromEnd(3));
		Assert.Equal("abc", "abc".GetLengthCharFromEnd(5));
		Assert.Equal("héllo", "héllo".ToBytes().ToText());
		Assert.Equal(new byte[] { 0x68, 0xC3, 0xA9 }, "hé".ToUTF8Bytes());
		Assert.Equal("hi", new byte[] { 0x68, 0x69 }.ToDefaultText());
		// Channels are scaled by 255 and truncated to two hex digits each: 0.5 gives 7f, so orange
		// becomes ff7f00 inside the bracket colour tags.
		Assert.Equal("[ff7f00]gold[-]", "gold".WithColor(new Color(1f, 0.5f, 0f)));
		// Channels above 1 are clamped, so a red of 2 still prints ff.
		Assert.Equal("ffffff", new Color(2f, 1f, 1f).ToHex());
	}
}
