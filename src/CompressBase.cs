/*
 * Splits one downloaded pack into its entries and unpacks each entry to disk. ReadInfo buffers
 * bytes until ZPackHeader can parse the entry table, and then passes the payload that follows the
 * table to ReadFile. ReadFile gathers each entry's compressed bytes in mDataWirte, in table order,
 * and hands each finished entry to the subclass's Decompress or DecompressCheck. mHeadInfoSize,
 * mReceivedSize and mDecompressCount carry state between these steps, and Clear resets them after
 * each pack. The Test path does the same work without coroutines and takes its save folder from
 * the caller.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

public abstract class CompressBase : IDisposable
{
	public abstract bool Compress(string openFilePath, string saveFilePath);
	public abstract bool Compress(byte[] data, string saveFilePath);
	public abstract byte[] Decompress(byte[] data);
	public abstract bool DecompressCheck(byte[] data, string saveFilePath);
	public abstract IEnumerator Decompress(byte[] data, string saveFilePath);
	public abstract IEnumerator Decompress(string openFilePath, string saveFilePath);

	/// <summary>
	/// Holds 10 * 1024 = 10240 bytes, the same limit as ZlibFilesPack.MAX_INFO_SIZE, so the whole
	/// entry table must fit here or ReadInfo throws.
	/// </summary>
	const ushort HEAD_INFO_BUFFER_SIZE = 10 * 1024;
	const uint BUFFER_SIZE = 1000000;

	protected byte[] mHeadInfoBuffer = new byte[HEAD_INFO_BUFFER_SIZE];
	/// <summary>
	/// Scratch buffer shared by the subclass read and write loops. They copy through it in chunks
	/// of up to 1,000,000 bytes.
	/// </summary>
	protected byte[] mBuffer = new byte[BUFFER_SIZE];

	int mDecompressCount = 0;
	protected int mHeadInfoSize = 0;
	/// <summary>
	/// Counts the bytes of the current entry gathered so far, across every write made to mDataWirte
	/// for that entry.
	/// </summary>
	protected int mReceivedSize = 0;
	/// <summary>
	/// Set for each entry in ReadFile and appended by GetSaveFilePath, so it must be assigned
	/// before the save path is built.
	/// </summary>
	protected string mExtension = string.Empty;

	protected string RESOURCES_LIST_FILENAME = "ResourceList";
	protected string RESOURCES_EXTENSION = ".unity3d";
	protected string TXT_FORMAT = ".txt";
	protected string SavePath = Application.persistentDataPath + "/";

	protected ZPackHeader mZPackHeader = new ZPackHeader();
	protected ZFileInfo[] mZFileInfoAy = null;//解析出來的壓縮檔
	protected MemoryStream mDataWirte = null;

	public void Dispose()
	{
		mHeadInfoBuffer = null;
		mBuffer = null;
		mZPackHeader = null;
		mZFileInfoAy = null;
		mDataWirte = null;
	}

	public float GetDecompressProgress
	{
		// The fraction of table entries already decompressed, for example 3 of 12 gives 0.25.
		// Clear resets the count but keeps the array, so the value drops to 0 once a pack
		// finishes.
		get { return mZFileInfoAy != null ? ((float)mDecompressCount / mZFileInfoAy.Length) : 0f; }
	}

	protected virtual void Clear()
	{
		mHeadInfoSize = 0;
		mReceivedSize = 0;
		mDecompressCount = 0;
	}

	private string GetSaveFilePath(string name)
	{
		// Resolves the save folder and the joined path to absolute form. The joined path must
		// still start with the folder, so a name that leaves the folder, such as one containing
		// "../", throws.
		string basePath = Path.GetFullPath(string.IsNullOrEmpty(SavePath) ? "./" : SavePath);
		string savefile = SavePath + name + mExtension;
		if (!Path.GetFullPath(savefile).StartsWith(basePath, StringComparison.Ordinal))
		{
			throw new Exception("Invalid file name : " + name);
		}
		return savefile;
	}

	protected virtual IEnumerator ReadInfo(byte[] data, int off, int len)
	{
		int copySize = 0;
		// Copies only as many bytes as the header buffer has room for. The rest of the input is
		// reached later through offsets.
		if (len > (mHeadInfoBuffer.Length - mHeadInfoSize))
			copySize = (mHeadInfoBuffer.Length - mHeadInfoSize);
		else
			copySize = len;

		Array.Copy(data, off, mHeadInfoBuffer, mHeadInfoSize, copySize);
		mHeadInfoSize += copySize;
		// Parsing is tried again on every call. ReadInfos returns null until all infosSize bytes
		// are in the buffer.
		mZFileInfoAy = mZPackHeader.ReadInfos(mHeadInfoBuffer, 0, mHeadInfoSize);

		if (mZFileInfoAy != null)
		{
			// Example: len 50000 with an empty buffer copies 10240 bytes. If infosSize is 300,
			// ReadFile gets offset 0+10240+300-10240 = 300 and length 10240+50000-10240-300 =
			// 49700.
			if (mHeadInfoSize + len - copySize > mZPackHeader.infosSize)
			{
				yield return Coroutines.Start(ReadFile(data, off + copySize + mZPackHeader.infosSize - mHeadInfoSize, mHeadInfoSize + len - copySize - mZPackHeader.infosSize)).coroutine;
			}
		}
		else
		{
			// The table is still unparsed even though the buffer is full, so a larger table can
			// never fit.
			if (mHeadInfoSize >= mHeadInfoBuffer.Length)
			{
				throw new Exception("ReadInfos Info Error");
			}
		}
	}

	protected virtual IEnumerator ReadFile(byte[] data, int off, int len)
	{
		for (int i = 0; i < mZFileInfoAy.Length; ++i)
		{
			if (mDataWirte == null)
			{
				mDataWirte = new MemoryStream();
			}

			if (mZFileInfoAy[i].name.Contains(RESOURCES_LIST_FILENAME))
			{
				Debug.Log(string.Empty);
			}

			// Only an entry named exactly ResourceList is saved as .txt. Every other entry gets
			// .unity3d.
			mExtension = (mZFileInfoAy[i].name == RESOURCES_LIST_FILENAME) ? TXT_FORMAT : RESOURCES_EXTENSION;

			// need is the number of bytes this entry still lacks. For example, cmpSize 1000 with
			// nothing received gives need 1000, and with len 49700 add is 1000.
			int need = mZFileInfoAy[i].cmpSize - mReceivedSize;
			int add = need > len ? len : need;
			string savefile = GetSaveFilePath(mZFileInfoAy[i].name);


			mDataWirte.Write(data, off, add);
			off += add;
			mReceivedSize += add;

			// The entry is complete. It is unpacked to its file, its stream is released, and
			// mReceivedSize is reset so the next entry starts at zero.
			if (need <= len)
			{
				yield return Coroutines.Start(Decompress(mDataWirte.ToArray(), savefile)).coroutine;

				mDataWirte.Close();
				mDataWirte.Dispose();
				mDataWirte = null;
				++mDecompressCount;
				mReceivedSize = 0;
			}
		}
	}

	public virtual IEnumerator DataReadAndDeCompress(byte[] downloadData)
	{
		// Resets the save folder on every call because DataReadAndDeCompressTest overwrites
		// SavePath.
		SavePath = Application.persistentDataPath + "/";
		yield return Coroutines.Start(ReadInfo(downloadData, 0, downloadData.Length)).coroutine;
		Clear();
	}


	protected virtual void ReadInfoTest(byte[] data, int off, int len)
	{
		int copySize = 0;
		if (len > (mHeadInfoBuffer.Length - mHeadInfoSize))
			copySize = (mHeadInfoBuffer.Length - mHeadInfoSize);
		else
			copySize = len;

		Array.Copy(data, off, mHeadInfoBuffer, mHeadInfoSize, copySize);
		mHeadInfoSize += copySize;
		mZFileInfoAy = mZPackHeader.ReadInfos(mHeadInfoBuffer, 0, mHeadInfoSize);

		if (mZFileInfoAy != null)
		{
			if (mHeadInfoSize + len - copySize > mZPackHeader.infosSize)
			{
				ReadFileTest(data, off + copySize + mZPackHeader.infosSize - mHeadInfoSize, mHeadInfoSize + len - copySize - mZPackHeader.infosSize);
			}
		}
		else
		{
			if (mHeadInfoSize >= mHeadInfoBuffer.Length)
			{
				throw new Exception("ReadInfos Info Error");
			}
		}
	}

	protected virtual void ReadFileTest(byte[] data, int off, int len)
	{
		for (int i = 0; i < mZFileInfoAy.Length; ++i)
		{
			if (mDataWirte == null)
			{
				mDataWirte = new MemoryStream();
			}

			mExtension = (mZFileInfoAy[i].name == RESOURCES_LIST_FILENAME) ? TXT_FORMAT : RESOURCES_EXTENSION;

			int need = mZFileInfoAy[i].cmpSize - mReceivedSize;
			int add = need > len ? len : need;
			string savefile = GetSaveFilePath(mZFileInfoAy[i].name);

			mDataWirte.Write(data, off, add);
			off += add;
			mReceivedSize += add;

			if (need <= len)
			{
				// DecompressCheck reports a failure as false, and this turns it into an exception
				// that carries the entry name.
				if (!DecompressCheck(mDataWirte.ToArray(), savefile))
				{
					throw new Exception("Decompress Error : " + mZFileInfoAy[i].name);
				}

				mDataWirte.Close();
				mDataWirte.Dispose();
				mDataWirte = null;
				++mDecompressCount;
				mReceivedSize = 0;
			}
		}
	}

	public virtual void DataReadAndDeCompressTest(byte[] downloadData, string savePath)
	{
		SavePath = savePath;
		ReadInfoTest(downloadData, 0, downloadData.Length);
		Clear();
	}
}
