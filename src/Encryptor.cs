using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// AES text encoding with Base64 output. Save files are keyed with the SHA-256 of this device's
	/// identifier, so they read back only on the device that wrote them.
	/// </summary>
	public class Encryptor
	{
		/// <summary>
		/// Aes.Create makes a new random IV, which is written in front of the cipher text.
		/// </summary>
		public static string Encrypt(string text)
		{
			using (Aes aes = Aes.Create ()) {
				aes.Key = hash (SystemInfo.deviceUniqueIdentifier);
				byte[] plain = Encoding.UTF8.GetBytes (text);
				byte[] cipher = aes.CreateEncryptor ().TransformFinalBlock (plain, 0, plain.Length);
				byte[] result = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo (result, 0);
				cipher.CopyTo (result, aes.IV.Length);
				return Convert.ToBase64String (result);
			}
		}

		/// <summary>
		/// Throws when the text was not written by Encrypt on this device.
		/// </summary>
		public static string Decrypt(string text)
		{
			byte[] data = Convert.FromBase64String (text);
			using (Aes aes = Aes.Create ()) {
				aes.Key = hash (SystemInfo.deviceUniqueIdentifier);
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy (data, iv, iv.Length);
				aes.IV = iv;
				byte[] plain = aes.CreateDecryptor ().TransformFinalBlock (data, iv.Length, data.Length - iv.Length);
				return Encoding.UTF8.GetString (plain);
			}
		}

		/// <summary>
		/// Encrypts text with the given key and IV, hashed to AES sizes (SHA-256, and its first 16
		/// bytes for the IV). Returns Base64.
		/// </summary>
		public static string d(string text, string key, string iv)
		{
			using (Aes aes = Aes.Create ()) {
				aes.Key = hash (key);
				byte[] ivHash = hash (iv);
				Array.Resize (ref ivHash, aes.BlockSize / 8);
				aes.IV = ivHash;
				byte[] plain = Encoding.UTF8.GetBytes (text);
				return Convert.ToBase64String (aes.CreateEncryptor ().TransformFinalBlock (plain, 0, plain.Length));
			}
		}

		private static byte[] hash(string text)
		{
			using (SHA256 sha = SHA256.Create ()) {
				return sha.ComputeHash (Encoding.UTF8.GetBytes (text));
			}
		}
	}
}
