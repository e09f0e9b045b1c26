using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The storage format of the Lua scripts: AES (CBC, PKCS7) with a key and IV derived from the
/// project's settings.
/// </summary>
public static class CryptUtils
{
	private static Aes Create(string key, string iv)
	{
		Aes aes = Aes.Create();
		aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
		aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(iv));
		return aes;
	}

	public static byte[] EnCrypt(byte[] data, string key, string iv)
	{
		using (Aes aes = Create(key, iv))
		{
			return aes.EncryptCbc(data, aes.IV);
		}
	}

	public static byte[] DeCrypt(byte[] data, string key, string iv)
	{
		using (Aes aes = Create(key, iv))
		{
			return aes.DecryptCbc(data, aes.IV);
		}
	}
}
