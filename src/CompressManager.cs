/*
 * Static front end that sends every compress and decompress call to a single lazily created
 * LZ4Compress. The pack-reading calls and the progress query therefore share that instance's
 * state.
 */
using System.Collections;
using UnityEngine;

public static class CompressManager
{	
	static CompressBase _compressBase;
	/// <summary>
	/// Creates the LZ4Compress on first access, so this getter never returns null.
	/// </summary>
	static CompressBase compressBase
	{
		get
		{
			if (_compressBase == null)
			{
				_compressBase = new LZ4Compress();
			}
			return _compressBase;
		}
	}

	/// <summary>
	/// 解壓縮進度
	/// </summary>
	public static float decompressProgress
	{
		// Reading the progress also creates the instance if none exists.
		get { return compressBase != null ? compressBase.GetDecompressProgress : 0f; }
	}

	/// <summary>
	/// 清除物件
	/// </summary>
	public static void Dispose()
	{
		if (_compressBase != null)
			_compressBase.Dispose();
		// Nulling the field makes the next call build a fresh LZ4Compress with new buffers.
		_compressBase = null;
	}

	/// <summary>
	/// 把讀到的data分別存成壓縮檔
	/// </summary>
	public static IEnumerator DataReadAndDecompress(byte[] data)
	{
		// Yields the inner enumerator so the caller's coroutine runner steps through the whole
		// pack before continuing.
		yield return compressBase.DataReadAndDeCompress(data);
	}
	public static void DataReadAndDeCompressTest(byte[] data, string savePath)
	{
		compressBase.DataReadAndDeCompressTest(data, savePath);
	}

	/// <summary>
	/// 壓縮檔
	/// </summary>
	/// <param name="openPath">要壓縮出來的檔案</param>
	/// <param name="savePath">壓縮檔的存放路徑</param>
	public static bool Compress(string openPath, string savePath)
	{
		return compressBase.Compress(openPath, savePath);
	}
	public static bool Compress(byte[] data, string savePath)
	{
		return compressBase.Compress(data, savePath);
	}

	/// <summary>
	/// 解壓縮檔
	/// </summary>
	/// <param name="data">要解壓縮的資料</param>
	public static byte[] Decompress(byte[] data)
	{
		return compressBase.Decompress(data);
	}
	/// <summary>
	/// 解壓縮檔
	/// </summary>
	/// <param name="data">要解壓縮的資料</param>
	/// <param name="savePath">解壓縮檔存放路徑</param>
	public static IEnumerator Decompress(byte[] data, string savePath)
	{
		yield return compressBase.Decompress(data, savePath);
	}
	public static IEnumerator Decompress(string openPath, string savePath)
	{
		yield return compressBase.Decompress(openPath, savePath);
	}
	public static bool DecompressCheck(byte[] data, string savePath)
	{
		return compressBase.DecompressCheck(data, savePath);
	}
}//end of class
