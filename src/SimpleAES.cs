using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The save files' format: AES-256 (CBC, PKCS7 padding) with the project's key. An encrypted text
/// is base64 of a fresh 16-byte IV followed by the cipher text of the UTF-8 input.
/// </summary>
public class SimpleAES
{
	#region Variables (Private)
	private static readonly byte[] Key =
	{
		0x24, 0x9E, 0x12, 0x0E, 0x51, 0xB1, 0x85, 0x7E, 0x17, 0x9C, 0x9E, 0x4D, 0xF9, 0x1E, 0xE2, 0x41,
		0x66, 0x95, 0xA8, 0x2E, 0x09, 0x52, 0x49, 0xE4, 0x9B, 0xA1, 0x00, 0xA1, 0xA6, 0x53, 0xF9, 0xB4
	};
	private const int IV_LENGTH = 16;
	#endregion

	#region Functions (Public)
	public string EncryptToString(string text)
	{
		string retValue = null;
		using (Aes aes = CreateAes())
		{
			aes.GenerateIV();
			using (MemoryStream stream = new MemoryStream())
			{
				stream.Write(aes.IV, 0, aes.IV.Length);
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				using (CryptoStream cryptoStream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
				{
					byte[] plain = Encoding.UTF8.GetBytes(text);
					cryptoStream.Write(plain, 0, plain.Length);
				}
				retValue = Convert.ToBase64String(stream.ToArray());
			}
		}
		return (retValue);
	}

	/// <summary>
	/// Throws on text that is not base64 or not encrypted with this key.
	/// </summary>
	public string DecryptString(string encrypted)
	{
		string retValue = null;
		byte[] data = Convert.FromBase64String(encrypted);
		using (Aes aes = CreateAes())
		{
			byte[] iv = new byte[IV_LENGTH];
			Array.Copy(data, iv, IV_LENGTH);
			aes.IV = iv;
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] plain = decryptor.TransformFinalBlock(data, IV_LENGTH, data.Length - IV_LENGTH);
				retValue = Encoding.UTF8.GetString(plain);
			}
		}
		return (retValue);
	}
	#endregion

	#region Internal
	private static Aes CreateAes()
	{
		Aes retValue = Aes.Create();
		retValue.Mode = CipherMode.CBC;
		retValue.Padding = PaddingMode.PKCS7;
		retValue.Key = Key;
		return (retValue);
	}
	#endregion
}
