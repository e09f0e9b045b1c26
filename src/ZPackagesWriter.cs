/*
 * Builds pack files and holds the little-endian helpers that both the writer and ZPackHeader use.
 * GeneratePack compresses each ZSourceData, writes the entry table, checks its size and then
 * appends the compressed blobs in table order. This is the layout that CompressBase reads back.
 */
using System;
using System.IO;
using System.Text;

public class ZFileInfo
{
	public string name = null;
	public int cmpSize = 0;
	public int rawSize = 0;

	public int Load(byte[] data, int off)
	{
		int pos = off;
		name = ZlibFilesPack.readstr(data, ref pos);
		cmpSize = ZlibFilesPack.readint(data, pos); pos += 4;
		rawSize = ZlibFilesPack.readint(data, pos); pos += 4;
		// Returns the number of bytes consumed, so the caller can step to the next record.
		return pos - off;
	}

	public void Save(Stream sm)
	{
		ZlibFilesPack.writestr(sm, name);
		ZlibFilesPack.writeint(sm, cmpSize);
		ZlibFilesPack.writeint(sm, rawSize);
	}

	internal int getsavedsize()
	{
		// For example, the name ResourceList is 12 UTF-8 bytes, giving a record size of 22.
		int len = 10; // namelen(2) + cmpsize(4) + rawsize(4)
		len += System.Text.Encoding.UTF8.GetByteCount(name);
		return len;
	}
}

public class ZSourceData
{
	public string name = null;
	public byte[] data = null;// raw data
	internal byte[] cmpdata = null;	// compressed raw data

	internal void compress()
	{
		var stream = new MemoryStream();

		var lz4Output = new LZ4.LZ4Stream(stream, LZ4.LZ4StreamMode.Compress, 
			true, 1024 * 1024);
		lz4Output.Write(data, 0, data.Length);
		lz4Output.Flush();
		// The buffer is copied after Flush. getinfo needs cmpdata, so compress must run first.
		this.cmpdata = stream.ToArray();
		lz4Output.Close();
		lz4Output = null;
	}

	internal ZFileInfo getinfo()
	{
		var info = new ZFileInfo();
		info.name = name;
		info.cmpSize = cmpdata.Length;
		info.rawSize = data.Length;
		return info;
	}
}

public class ZlibFilesPack
{
	public const int MAX_INFO_SIZE = 10240;

	internal static int readword(byte[] data, int off)
	{
		// Little-endian: bytes 0x2C and 0x01 give 0x2C + (0x01 << 8) = 300.
		return data[off + 0] + (data[off + 1] << 8);
	}

	internal static int readint(byte[] data, int off)
	{
		return data[off + 0] + (data[off + 1] << 8) + (data[off + 2] << 16) + (data[off + 3] << 24);
	}

	internal static string readstr(byte[] data, ref int off)
	{
		int slen = readword(data, off);
		off += 2;
		// The name is read as UTF-8 using the 2-byte length written by writestr.
		string s = System.Text.Encoding.UTF8.GetString(data, off, slen);
		off += slen;
		return s;
	}

	internal static void writeword(Stream sm, int wd)
	{
		sm.WriteByte((byte)(wd & 0xff));
		sm.WriteByte((byte)(wd >> 8));
	}

	internal static void writeint(Stream sm, int i)
	{
		sm.WriteByte((byte)(i & 0xff));
		sm.WriteByte((byte)((i >> 8) & 0xff));
		sm.WriteByte((byte)((i >> 16) & 0xff));
		sm.WriteByte((byte)((i >> 24) & 0xff));
	}

	internal static void writestr(Stream sm, string s)
	{
		byte[] sb = System.Text.Encoding.UTF8.GetBytes(s);
		ushort l = (ushort)sb.Length;
		sm.WriteByte((byte)(l & 0xff));
		sm.WriteByte((byte)(l >> 8));
		sm.Write(sb, 0, sb.Length);
	}

	public static long GeneratePack(string savepath, ZSourceData[] zsrc)
	{
		var header = new ZPackHeader();
		// Starts at 8 for the size and count fields. For example, entries named a and bc add 11
		// and 12, giving 31.
		header.infosSize = 8;
		header.fileNum = zsrc.Length;

		var infos = new ZFileInfo[zsrc.Length];
		for (int i = 0; i < zsrc.Length; ++i)
		{
			zsrc[i].compress();
			infos[i] = zsrc[i].getinfo();
			header.infosSize += infos[i].getsavedsize();
		}

		Stream fm = new FileStream(savepath, FileMode.Create);

		writeint(fm, header.infosSize);
		writeint(fm, header.fileNum);

		for (int i = 0; i < infos.Length; ++i)
		{
			infos[i].Save(fm);
		}

		// The written position must equal the computed size, and the table must fit the reader's
		// 10240-byte header buffer.
		if (fm.Position != header.infosSize | header.infosSize > MAX_INFO_SIZE)
		{
			fm.Close();
			throw new System.Exception("ZlibFilesPack infos size not match");
		}

		// Blobs follow in table order with no separators. The reader splits them using each
		// entry's cmpSize.
		for (int i = 0; i < zsrc.Length; ++i)
		{
			fm.Write(zsrc[i].cmpdata, 0, zsrc[i].cmpdata.Length);
		}

		long packageSize = fm.Length;

		fm.Flush();
		fm.Close();
		fm.Dispose();
		fm = null;

		return packageSize;
	}
}//end of class
