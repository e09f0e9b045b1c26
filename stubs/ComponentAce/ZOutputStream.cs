// Stand-in for ComponentAce's zlib library (ComponentAce.Compression.Libs.zlib.ZOutputStream and zlibConst),
// over DotNetZip's Ionic.Zlib.ZlibStream (zlib format). Built with a level it deflates what is written to
// it; built without one it inflates what is written to it. Close finishes the stream and closes the inner one.
using System.IO;
using Ionic.Zlib;

namespace ComponentAce.Compression.Libs.zlib
{
	public sealed class zlibConst
	{
		public const int Z_BEST_COMPRESSION = 9;
	}

	public class ZOutputStream : ZlibStream
	{
		public ZOutputStream(Stream output) : base(output, CompressionMode.Decompress)
		{
		}

		public ZOutputStream(Stream output, int level) : base(output, CompressionMode.Compress, (CompressionLevel)level)
		{
		}
	}
}
