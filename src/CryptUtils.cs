using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The storage format of the Lua scripts: AES (CBC, PKCS7) with a key and IV derived from the
/// project's settings.
/// </summary>
public static class CryptUtils
{
	private static RijndaelManaged Create(string key, string iv)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes(key));
		aes.IV = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(iv));
		return aes;
	}

	public static byte[] EnCrypt(byte[] data, string key, string iv)
	{
		using (RijndaelManaged aes = Create(key, iv))
		{
			return aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
		}
	}

	public static byte[] DeCrypt(byte[] data, string key, string iv)
	{
		using (RijndaelManaged aes = Create(key, iv))
		{
			return aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
		}
	}
}
