// Stand-in for NSpeex (SpeexEncoder, SpeexDecoder, BandMode), over Debian's libspeex (libspeex.so.1).
// Encoded data (this stand-in's own layout): one packet per frame, a length byte then the frame's bytes.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace NSpeex
{
	public enum BandMode
	{
		Narrow = 0	// libspeex mode id
	}

	public unsafe class SpeexEncoder
	{
		readonly IntPtr state;
		readonly IntPtr bits = Marshal.AllocHGlobal(64);	// room for a SpeexBits, set up by speex_bits_init

		public SpeexEncoder(BandMode mode)
		{
			state = Native.speex_encoder_init(Native.speex_lib_get_mode((int)mode));
			Native.speex_bits_init(bits);
		}

		~SpeexEncoder()
		{
			Native.speex_encoder_destroy(state);
			Native.speex_bits_destroy(bits);
			Marshal.FreeHGlobal(bits);
		}

		public int Quality
		{
			set { Native.speex_encoder_ctl(state, Native.SPEEX_SET_QUALITY, &value); }
		}

		public int FrameSize
		{
			get { int n; Native.speex_encoder_ctl(state, Native.SPEEX_GET_FRAME_SIZE, &n); return n; }
		}

		// Encodes the whole frames of inData[inOffset..inOffset+inCount); returns the bytes written.
		public int Encode(short[] inData, int inOffset, int inCount, byte[] outData, int outOffset, int outCount)
		{
			int frame = FrameSize;
			short[] samples = new short[frame];	// the codec may overwrite its input
			byte* packet = stackalloc byte[255];
			int o = outOffset;
			for (int i = 0; i + frame <= inCount; i += frame)
			{
				Array.Copy(inData, inOffset + i, samples, 0, frame);
				Native.speex_bits_reset(bits);
				fixed (short* p = samples)
					Native.speex_encode_int(state, p, bits);
				int n = Native.speex_bits_write(bits, packet, 255);
				if (o + 1 + n > outOffset + outCount)
					throw new ArgumentException("Output buffer too small");
				outData[o++] = (byte)n;
				Marshal.Copy((IntPtr)packet, outData, o, n);
				o += n;
			}
			return o - outOffset;
		}
	}

	public unsafe class SpeexDecoder
	{
		readonly IntPtr state;
		readonly IntPtr bits = Marshal.AllocHGlobal(64);
		readonly int frame;

		public SpeexDecoder(BandMode mode, bool enhanced)
		{
			state = Native.speex_decoder_init(Native.speex_lib_get_mode((int)mode));
			int enh = enhanced ? 1 : 0;
			Native.speex_decoder_ctl(state, Native.SPEEX_SET_ENH, &enh);
			int n;
			Native.speex_decoder_ctl(state, Native.SPEEX_GET_FRAME_SIZE, &n);
			frame = n;
			Native.speex_bits_init(bits);
		}

		~SpeexDecoder()
		{
			Native.speex_decoder_destroy(state);
			Native.speex_bits_destroy(bits);
			Marshal.FreeHGlobal(bits);
		}

		// Decodes the packets in inData[inOffset..inOffset+inCount); returns the samples written.
		public int Decode(byte[] inData, int inOffset, int inCount, short[] outData, int outOffset, bool lostFrame)
		{
			// lostFrame is ignored in this stub; NSpeex instead fills a lost frame by concealment
			// without reading inData.
			int o = outOffset;
			for (int i = inOffset, end = inOffset + inCount; i < end; o += frame)
			{
				int n = inData[i++];
				if (n == 0 || i + n > end)
					throw new InvalidDataException("Not a Speex packet");
				fixed (byte* p = inData.AsSpan(i, n))
					Native.speex_bits_read_from(bits, p, n);
				i += n;
				fixed (short* q = outData.AsSpan(o, frame))
					if (Native.speex_decode_int(state, bits, q) != 0)
						throw new InvalidDataException("Corrupt Speex frame");
			}
			return o - outOffset;
		}
	}

	static unsafe class Native
	{
		const string Lib = "libspeex.so.1";
		public const int SPEEX_SET_ENH = 0, SPEEX_GET_FRAME_SIZE = 3, SPEEX_SET_QUALITY = 4;

		[DllImport(Lib)] public static extern IntPtr speex_lib_get_mode(int mode);
		[DllImport(Lib)] public static extern IntPtr speex_encoder_init(IntPtr mode);
		[DllImport(Lib)] public static extern int speex_encoder_ctl(IntPtr state, int request, void* ptr);
		[DllImport(Lib)] public static extern int speex_encode_int(IntPtr state, short* input, IntPtr bits);
		[DllImport(Lib)] public static extern void speex_encoder_destroy(IntPtr state);
		[DllImport(Lib)] public static extern IntPtr speex_decoder_init(IntPtr mode);
		[DllImport(Lib)] public static extern int speex_decoder_ctl(IntPtr state, int request, void* ptr);
		[DllImport(Lib)] public static extern int speex_decode_int(IntPtr state, IntPtr bits, short* output);
		[DllImport(Lib)] public static extern void speex_decoder_destroy(IntPtr state);
		[DllImport(Lib)] public static extern void speex_bits_init(IntPtr bits);
		[DllImport(Lib)] public static extern void speex_bits_reset(IntPtr bits);
		[DllImport(Lib)] public static extern int speex_bits_write(IntPtr bits, byte* bytes, int maxLength);
		[DllImport(Lib)] public static extern void speex_bits_read_from(IntPtr bits, byte* bytes, int length);
		[DllImport(Lib)] public static extern void speex_bits_destroy(IntPtr bits);
	}
}
