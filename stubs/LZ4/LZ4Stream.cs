// Stand-in for the LZ4 stream library (LZ4.LZ4Stream, LZ4.LZ4StreamMode), over K4os' block codec.
// Format (this stand-in's own): a sequence of chunks, each a 4-byte little-endian raw length, a 4-byte
// little-endian compressed length, then the compressed bytes. A chunk is written when the block is full,
// on Flush and on Close, so what a Flush wrote decodes before the stream is closed.
using System;
using System.Buffers.Binary;
using System.IO;
using K4os.Compression.LZ4;

namespace LZ4
{
	public enum LZ4StreamMode
	{
		Compress,
		Decompress
	}

	public class LZ4Stream : Stream
	{
		readonly Stream inner;
		readonly LZ4StreamMode mode;
		readonly LZ4Level level;
		readonly byte[] block;
		int blockLength;	// bytes held in block
		int blockPos;	// next byte to read from block (Decompress)

		public LZ4Stream(Stream innerStream, LZ4StreamMode compressionMode, bool highCompression = false, int blockSize = 1024 * 1024)
		{
			inner = innerStream;
			mode = compressionMode;
			level = highCompression ? LZ4Level.L09_HC : LZ4Level.L00_FAST;
			block = new byte[blockSize];
		}

		public override bool CanRead { get { return mode == LZ4StreamMode.Decompress; } }
		public override bool CanWrite { get { return mode == LZ4StreamMode.Compress; } }
		public override bool CanSeek { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (!CanWrite)
				throw new NotSupportedException();
			while (count > 0)
			{
				int n = Math.Min(count, block.Length - blockLength);
				Buffer.BlockCopy(buffer, offset, block, blockLength, n);
				blockLength += n;
				offset += n;
				count -= n;
				if (blockLength == block.Length)
					WriteChunk();
			}
		}

		public override void Flush()
		{
			if (CanWrite)
			{
				WriteChunk();
				inner.Flush();
			}
		}

		void WriteChunk()
		{
			if (blockLength == 0)
				return;
			var packed = new byte[8 + LZ4Codec.MaximumOutputSize(blockLength)];
			int size = LZ4Codec.Encode(block, 0, blockLength, packed, 8, packed.Length - 8, level);
			BinaryPrimitives.WriteInt32LittleEndian(new Span<byte>(packed, 0, 4), blockLength);
			BinaryPrimitives.WriteInt32LittleEndian(new Span<byte>(packed, 4, 4), size);
			inner.Write(packed, 0, 8 + size);
			blockLength = 0;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (!CanRead)
				throw new NotSupportedException();
			if (blockPos == blockLength && !ReadChunk())
				return 0;
			int n = Math.Min(count, blockLength - blockPos);
			Buffer.BlockCopy(block, blockPos, buffer, offset, n);
			blockPos += n;
			return n;
		}

		// Reads the next chunk into block; false at the end of the inner stream, InvalidDataException
		// for anything that is not a chunk of this format.
		bool ReadChunk()
		{
			var header = new byte[8];
			int got = inner.ReadAtLeast(header, 8, false);
			if (got == 0)
				return false;
			int rawSize = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(header, 0, 4));
			int size = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(header, 4, 4));
			if (got < 8 || rawSize <= 0 || rawSize > block.Length || size <= 0 || size > LZ4Codec.MaximumOutputSize(rawSize))
				throw new InvalidDataException("Not an LZ4 stream");
			var packed = new byte[size];
			if (inner.ReadAtLeast(packed, size, false) < size
				|| LZ4Codec.Decode(packed, 0, size, block, 0, rawSize) != rawSize)
				throw new InvalidDataException("Corrupt LZ4 chunk");
			blockLength = rawSize;
			blockPos = 0;
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (CanWrite)
					WriteChunk();
				inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
