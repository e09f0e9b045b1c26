/*
 * Extension helpers for 1-based bit flags in bytes and byte arrays, thousands-separated number
 * text, string and byte conversions, an uppercase hex MD5 digest and color tags. The single-byte
 * SetFlag wraps the byte in a one-element array and reuses the array version.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;

public static class CommonUtils
{
	#region Extension
	/// <summary>
	/// Bit masks for positions 1 to 8, lowest bit first; the false table holds their complements,
	/// so an AND with one of them clears a single bit.
	/// </summary>
	static readonly byte[] FlagTrueValue = new byte[]{
		0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80,
	};

	static readonly byte[] FlagFalseValue = new byte[]{
		0xFE, 0xFD, 0xFB, 0xF7, 0xEF, 0xDF, 0xBF, 0x7F,
	};

	public static bool GetFlag(this byte flag, int index)
	{
		if (index < 1 || index > 8)
		{
			return false;
		}

		return (flag & FlagTrueValue[index - 1]) == FlagTrueValue[index - 1];
	}

	public static bool GetFlag(this byte[] flagArray, int index)
	{
		if (flagArray == null)
		{
			return false;
		}

		if (index <= 0 || index > flagArray.Length * 8)
		{
			return false;
		}

		// Indexes run from 1 across the whole array: index 10 gives arrayIndex 1 and bitIndex 1,
		// which tests mask 0x02 in flagArray[1].
		int arrayIndex = Mathf.FloorToInt((index - 1) / 8);
		int bitIndex = (index - 1) % 8;
		return (flagArray[arrayIndex] & FlagTrueValue[bitIndex]) == FlagTrueValue[bitIndex];
	}

	public static byte SetFlag(this byte flag, int index, bool value)
	{
		byte[] tempArray = new byte[]{flag};
		tempArray = SetFlag(tempArray, index, value);
		return tempArray[0];
	}

	public static byte[] SetFlag(this byte[] flagArray, int index, bool value)
	{
		if (index <= 0 || index > flagArray.Length * 8)
		{
			return flagArray;
		}

		int arrayIndex = Mathf.FloorToInt((index - 1) / 8);
		int bitIndex = (index - 1) % 8;

		if (value == true)
		{
			flagArray[arrayIndex] |= FlagTrueValue[bitIndex];
		}
		else
		{
			flagArray[arrayIndex] &= FlagFalseValue[bitIndex];
		}

		return flagArray;
	}

	public static string ToMoneyString(this ulong value)
	{
		// The "#,#" format yields an empty string for zero, hence the explicit "0"; 1234567
		// becomes "1,234,567" with invariant commas.
		return value > 0 ? value.ToString("#,#", CultureInfo.InvariantCulture) : "0";
	}

	public static string ToMoneyString(this uint value)
	{
		return value > 0 ? value.ToString("#,#", CultureInfo.InvariantCulture) : "0";
	}

	public static string ToMoneyString(this ushort value)
	{
		return value > 0 ? value.ToString("#,#", CultureInfo.InvariantCulture) : "0";
	}

	public static byte[] ToBytes(this string value)
	{
		return Encoding.Unicode.GetBytes(value);
	}

	public static byte[] ToUTF8Bytes(this string value)
	{
		return Encoding.UTF8.GetBytes(value);
	}

	public static string MD5(this string value)
	{
		return MD5(new UTF8Encoding().GetBytes(value));
	}

	public static string Get8Char(this string value)
	{
		return value.Substring(0, 8);
	}

	public static string GetLengthCharFromEnd(this string value, int length)
	{
		// Returns the last length characters, so "abcdef" with 3 gives "def"; a shorter string
		// comes back whole.
		if (value.Length >= length)
		{
			return value.Substring(value.Length - length, length);
		}

		return value.Substring(0, value.Length);
	}

	public static int ToInt(this string value)
	{
		try
		{
			return Convert.ToInt32(value);
		}
		catch
		{
			return 0;
		}
	}

	public static bool IsNumber(this string value)
	{
		// True when no character falls outside 0-9, so an empty string also counts as a number,
		// while signs and decimal points do not.
		return !System.Text.RegularExpressions.Regex.IsMatch(value, @"[^0-9]");
	}

	public static string MD5(this byte[] value)
	{
		MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
		byte[] bytes = md5Provider.ComputeHash(value);
		md5Provider.Dispose();

		string returnValue = string.Empty;
		for (int i = 0; i < bytes.Length; i++)
		{
			// Each digest byte becomes two uppercase hex digits, so 0x0A gives "0A" and the
			// 16-byte MD5 hash gives 32 characters.
			returnValue += Convert.ToString(bytes[i], 16).ToUpper().PadLeft(2, '0');
		}

		return returnValue.PadLeft(32, '0');
	}

	public static string ToText(this byte[] value)
	{
		return Encoding.Unicode.GetString(value);
	}

	public static string ToDefaultText(this byte[] value)
	{
		return Encoding.Default.GetString(value);
	}

	public static string WithColor(this string context, Color clr)
	{
		return string.Format("[{0}]{1}[-]", clr.ToHex(), context);
	}

	public static string ToHex(this Color clr)
	{
		// Channels are scaled to 0-255, capped at 255 and truncated by the byte cast: 0.5 gives
		// 127.5, then 127, written as "7f".
		byte r = (byte)Math.Min((clr.r * 255), 255);
		byte g = (byte)Math.Min((clr.g * 255), 255);
		byte b = (byte)Math.Min((clr.b * 255), 255);
		return string.Format("{0:x2}{1:x2}{2:x2}", r, g, b);
	}
	#endregion
}
