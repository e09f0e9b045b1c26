/*
 * Computes an Adler-32 checksum incrementally: the caller passes the previous checksum and a byte
 * range and gets back the updated value, so data can be checksummed in pieces by feeding each
 * result into the next call.
 */
namespace ComponentAce.Compression.Libs.zlib
{
	internal sealed class Adler32
	{
	  // largest prime smaller than 65536
	  private const int BASE = 65521;
	  // NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1
	  private const int NMAX = 5552;
        //===============================================================================
        //			Public Methods
        //===============================================================================
    #region Methods
    internal long adler32(long adler, byte[] buf, int index, int len)
	{
		// A null buffer returns 1, the starting checksum, and ignores the adler passed in.
		if (buf == null) { return 1L; }
		
		// The low 16 bits hold the running byte sum and the high 16 bits hold the sum of those
		// sums.
		long s1 = adler & 0xffff;
		long s2 = (adler >> 16) & 0xffff;
		int k;

        while (len > 0)
        {
            // At most NMAX bytes are summed before reducing modulo BASE, which keeps the sums
            // inside the bound NMAX was chosen for.
            k = len < NMAX ? len : NMAX;
            len -= k;
            // Unrolled by 16; the do-while below handles the remaining 1 to 15 bytes.
            while (k >= 16)
            {
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                s1 += (buf[index++] & 0xff); s2 += s1;
                k -= 16;
            }
            if (k != 0)
            {
                do
                {
                    s1 += (buf[index++] & 0xff); s2 += s1;
                }
                while (--k != 0); 
            }
            s1 %= BASE;
            s2 %= BASE;		
        }
        // Starting from 1 with a single byte of value 1, s1 becomes 2 and s2 becomes 2, giving (2
        // << 16) | 2 = 131074.
        return (s2 << 16) | s1;
	}


	#endregion 
	}
}
