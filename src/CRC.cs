/// <summary>
/// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320).
/// </summary>
public class CRC
{
	/// <summary>
	/// A lookup table shared by all instances and built by the first constructor call that finds it
	/// null. Each entry is the CRC remainder of one byte value.
	/// </summary>
	private static uint[] table = null;
	/// <summary>
	/// The running register starts as all ones and is inverted only in GetDigest, so successive
	/// Update calls extend one checksum.
	/// </summary>
	private uint crc = 0xFFFFFFFF;

	public CRC()
	{
		if (table == null)
		{
			uint[] t = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				t[i] = c;
			}
			table = t;
		}
	}

	public void Update(byte[] data, int offset, uint length)
	{
		for (uint i = 0; i < length; i++)
		{
			crc = table[(crc ^ data[offset + i]) & 0xFF] ^ (crc >> 8);
		}
	}

	public uint GetDigest()
	{
		return crc ^ 0xFFFFFFFF;
	}
}
