/*
 * Encrypts a UTF-8 string with Rijndael in ECB mode, keyed by the UTF-8 bytes of strKey, and
 * returns the ciphertext as Base64.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace NorlaLio
{
	public class Decrypt
	{
		public string EncryptAes128ECB64(string clearText, string strKey, string strIv)
		{
			byte[] plainText = System.Text.Encoding.UTF8.GetBytes(clearText);
			// The key's UTF-8 byte count must be a size Rijndael accepts, such as 16, 24 or 32, or
			// CreateEncryptor throws.
			byte[] key = Encoding.UTF8.GetBytes(strKey);
			byte[] iv = Encoding.UTF8.GetBytes(strIv);

			RijndaelManaged rijndaelCipher = new RijndaelManaged();
			rijndaelCipher.Mode = CipherMode.ECB;
			
			ICryptoTransform transform = rijndaelCipher.CreateEncryptor(key, iv);            		

			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(plainText, 0, plainText.Length);
			// FlushFinalBlock applies the default PKCS7 padding, so 5 bytes of text become one
			// 16-byte block.
			cryptoStream.FlushFinalBlock();

			byte[] cipherMessageArray = memoryStream.ToArray();
			memoryStream.Close();
			cryptoStream.Close();

			return Convert.ToBase64String(cipherMessageArray);
		}
	}
}
