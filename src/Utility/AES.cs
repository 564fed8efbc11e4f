/*
 * Every call builds a fresh Aes through Create and disposes it together with its transform. Both
 * directions turn the key string into bytes the same way, so text decrypts correctly only with the
 * key string it was encrypted with, and a null key falls back to the default.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Utility
{
	// AES-128 (CBC, PKCS7). 글은 UTF-8, 암호문은 base64.
	// 키 문자열을 주면 그 UTF-8 바이트를 16 바이트로 자르거나 0 으로 채워 키로 쓰고, 주지 않으면 DEFAULT_KEY 를 쓴다. IV 는 늘 DEFAULT_IV.
	public static class AES
	{
		public const string DEFAULT_KEY = "kingsroad#aes128";
		public const string DEFAULT_IV = "kr!iv@0123456789";

		public static string AESEncrypt128(string InText, string InKey = DEFAULT_KEY)
		{
			using (Aes aes = Create(InKey))
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				// Null text is encrypted as empty, which still yields one full padding block.
				byte[] plain = Encoding.UTF8.GetBytes(InText ?? string.Empty);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		public static string AESDecrypt128(string InCipherText, string InKey = DEFAULT_KEY)
		{
			// Null or empty ciphertext returns empty without decrypting. Malformed base64 still
			// throws from FromBase64String.
			if (string.IsNullOrEmpty(InCipherText))
			{
				return string.Empty;
			}

			using (Aes aes = Create(InKey))
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] cipher = Convert.FromBase64String(InCipherText);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}

		private static Aes Create(string InKey)
		{
			Aes aes = Aes.Create();
			aes.KeySize = 128;
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = To16Bytes(InKey ?? DEFAULT_KEY);
			aes.IV = To16Bytes(DEFAULT_IV);
			return aes;
		}

		private static byte[] To16Bytes(string InText)
		{
			byte[] bytes = new byte[16];
			byte[] src = Encoding.UTF8.GetBytes(InText);
			// Example: a 20-byte key keeps its first 16 bytes, and a 5-byte key fills bytes 0 to 4
			// and leaves the rest zero.
			Array.Copy(src, bytes, System.Math.Min(src.Length, bytes.Length));
			return bytes;
		}
	}
}
