/*
 * Encrypts strings with DES and returns Base64 text; Decrypt reverses each step. Text is encoded
 * as UTF-16, streamed through a CryptoStream into memory, and Base64-encoded. The key string is
 * encoded the same way, and its bytes serve as both key and IV. Both methods must therefore derive
 * them identically, and DES needs exactly 8 of them.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

//DES加密（数据加密标准，速度较快，适用于加密大量数据的场合）

public class Encryption
{
		/// <summary>
		/// 注意：密钥必须为8位。
		/// </summary>
		private static string encryptKey = "KEY_";   //定义密钥
	
		#region DES加密
		/// <summary>
		/// DES加密数据
		/// </summary>
		/// <param name="str">要加密的数据</param>
		/// <returns>加密后的字符串</returns>
		public static string Encrypt (string str)
	{
				byte[] btKey = Encoding.Unicode.GetBytes (encryptKey);
				DESCryptoServiceProvider DES = new DESCryptoServiceProvider ();
				byte[] inputByteArray = Encoding.Unicode.GetBytes (str);
				using (MemoryStream ms = new MemoryStream()) {
						using (CryptoStream cs = new CryptoStream (ms, DES.CreateEncryptor (btKey, btKey), CryptoStreamMode.Write)) {
								cs.Write (inputByteArray, 0, inputByteArray.Length);
								// FlushFinalBlock writes the padded last block before the buffer
								// is read; without it the output would be cut short.
								cs.FlushFinalBlock ();
								return Convert.ToBase64String (ms.ToArray ());
						}
				}
		}
		#endregion
	
		#region DES解密
		/// <summary>
		/// DES解密
		/// </summary>
		/// <param name="str">要解密的数据</param>
		/// <returns>解密后的字符串</returns>
		public static string Decrypt (string str)
	{
				byte[] btKey = Encoding.Unicode.GetBytes (encryptKey);
				DESCryptoServiceProvider DES = new DESCryptoServiceProvider ();
				// Input that is not Base64 throws here, before any decryption.
				byte[] inputByteArray = Convert.FromBase64String (str);
				using (MemoryStream ms = new MemoryStream()) {
						using (CryptoStream cs = new CryptoStream (ms, DES.CreateDecryptor (btKey, btKey), CryptoStreamMode.Write)) {
								cs.Write (inputByteArray, 0, inputByteArray.Length);
								cs.FlushFinalBlock ();
								return Encoding.Unicode.GetString (ms.ToArray ());
						}
				}
		}
		#endregion
}
