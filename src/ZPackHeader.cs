/*
 * Parses the entry table at the start of a pack: a 4-byte total table size, a 4-byte entry count,
 * then one ZFileInfo record per entry.
 */
using Ionic.Zlib;

public class ZPackHeader
{
	public int infosSize;
	public int fileNum;

	public ZFileInfo[] ReadInfos(byte[] data, int off, int len)
	{
		if (len < 8) return null;
		if (off < 0 || off + len > data.Length)	return null;

		infosSize = ZlibFilesPack.readint(data, off);
		fileNum = ZlibFilesPack.readint(data, off + 4);

		off += 8;

		// infosSize counts the 8-byte prefix as well, so null here means the table is not fully
		// buffered yet. The two fields above are already set at this point.
		if (infosSize > len)
			return null;

		var infos = new ZFileInfo[fileNum];
		for (int i = 0; i < fileNum; ++i)
		{
			infos[i] = new ZFileInfo();
			int slen = infos[i].Load(data, off);
			off += slen;
		}

		return infos;
	}
}//end of class
