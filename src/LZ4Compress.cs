/*
 * Implements CompressBase with LZ4 streams that use a block size of 1024 * 1024. Every method
 * copies data in chunks through the shared mBuffer. The Compress and DecompressCheck methods
 * report any exception as false, while the plain Decompress methods let exceptions propagate.
 */
using System.IO;
using System.Collections;
using LZ4;

public class LZ4Compress : CompressBase
{	
	public LZ4Compress()
	{}

	public override bool Compress(byte[] data, string saveFilePath)
	{
		try
		{
			using (var inputStream = new MemoryStream(data))
			{
				// The using blocks close the LZ4 stream before the file, so the compressed tail is
				// flushed before the file handle closes.
				using (var outputStream = File.Create(saveFilePath))
				using (var lz4Output = new LZ4Stream(outputStream, LZ4StreamMode.Compress, true, 1024 * 1024))
				{
					while (true)
					{
						var length = inputStream.Read(mBuffer, 0, mBuffer.Length);
						if (length == 0)
						{
							break;
						}
						lz4Output.Write(mBuffer, 0, length);
					}
				}
			}
			return true;
		}
		catch
		{
			return false;
		}
	}
	public override bool Compress(string openFilePath, string saveFilePath)
	{
		try
		{
			using (var inputStream = File.OpenRead(openFilePath))
			{
				using (var outputStream = File.Create(saveFilePath))
				using (var lz4Output = new LZ4Stream(outputStream, LZ4StreamMode.Compress, true, 1024 * 1024))
				{
					while (true)
					{
						var length = inputStream.Read(mBuffer, 0, mBuffer.Length);
						if (length == 0)
						{
							break;
						}
						lz4Output.Write(mBuffer, 0, length);
					}
				}
			}
			return true;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Decompresses entirely in memory, so the result is as large as the raw data.
	/// </summary>
	public override byte[] Decompress(byte[] data)
	{
		using (var inputStream = new MemoryStream(data))
		using (var outputStream = new MemoryStream())
		using (var lz4Stream = new LZ4Stream(inputStream, LZ4StreamMode.Decompress, true, 1024 * 1024))
		{
			while (true)
			{
				var length = lz4Stream.Read(mBuffer, 0, mBuffer.Length);

				if (length == 0)
					break;

				outputStream.Write(mBuffer, 0, length);
			}

			return outputStream.ToArray();
		}
	}

	public override IEnumerator Decompress(string openFilePath, string saveFilePath)
	{
		using (var finput = File.OpenRead(openFilePath))
		{
			using (var output = File.Create(saveFilePath))
			using (var zinput = new LZ4Stream(finput, LZ4StreamMode.Decompress, true, 1024 * 1024))
			{
				while (true)
				{
					int length = zinput.Read(mBuffer, 0, mBuffer.Length);
					if (length == 0)
					{
						yield break;
					}

					output.Write(mBuffer, 0, length);
					// Yields once after each chunk is written, so large outputs spread across
					// several frames. The using blocks close the file when the loop ends with
					// yield break.
					yield return null;
				}
			}
		}
	}
	public override IEnumerator Decompress(byte[] data, string saveFilePath)
	{
		using (var finput = new MemoryStream(data))
		{
			using (var output = File.Create(saveFilePath))
			using (var zinput = new LZ4Stream(finput, LZ4StreamMode.Decompress, true, 1024 * 1024))
			{
				while (true)
				{
					int length = zinput.Read(mBuffer, 0, mBuffer.Length);
					if (length == 0)
					{
						yield break;
					}

					output.Write(mBuffer, 0, length);
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Does the same work as the byte-array coroutine in one synchronous call, and turns any
	/// exception into a false result.
	/// </summary>
	public override bool DecompressCheck(byte[] data, string saveFilePath)
	{
		try
		{
			using (var inputStream = new MemoryStream(data))
			using (var outputStream = File.Create(saveFilePath))
			using (var lz4Stream = new LZ4Stream(inputStream, LZ4StreamMode.Decompress, true, 1024 * 1024))
			{
				while (true)
				{
					var length = lz4Stream.Read(mBuffer, 0, mBuffer.Length);

					if (length == 0)
						break;

					outputStream.Write(mBuffer, 0, length);
				}
			}
			return true;
		}
		catch
		{
			return false;
		}
	}
}//end of class
