/*
 * String extensions that encrypt with TripleDES in CFB mode and decrypt the result, deriving the
 * key from SecurityKey plus one random byte. Encrypt packs its output as base64 of [random
 * byte][ciphertext][IV][IV length]. Decrypt reads the same layout back from both ends to rebuild
 * the key and IV. Encrypt wraps any failure in an EncryptionException, while Decrypt signals any
 * failure by returning "-1".
 */
using System;
using System.Reflection;
using System.Text;
using System.Security;
using System.Security.Cryptography;


namespace UnityExtensions
{
	/// <summary>
	/// Extension class for encryption utilities.
	/// </summary>
	public static class EncryptionExtensions
	{
		private static readonly string SecurityKey = "ENCRYPTION_KEY_PLACEHOLDER";
		/// <summary>
		/// Encrypts the current string using TripleDES.
		/// </summary>
		/// <param name="toEncrypt">String to encrypt.</param>
		/// <returns>An encrypted string.</returns>
		public static string Encrypt(this string toEncrypt)
		{
			string encryptedString = string.Empty;
			try
			{
				byte[] cipherText;
				
				byte[] plainBytes = Encoding.UTF8.GetBytes(toEncrypt);


				// Validation runs after GetBytes, so a null input fails in GetBytes first; either
				// way the error is rethrown below as EncryptionFailure.
				ValidateInput(toEncrypt);
				ValidateInput(SecurityKey);


				byte[] rndBytes = new byte[1];
				RNGCryptoServiceProvider rndNumGen = new RNGCryptoServiceProvider();
				// GetNonZeroBytes yields a value from 1 to 255, so each call may use a different
				// key. The byte is stored at the front of the output so that Decrypt can rebuild
				// the same key.
				rndNumGen.GetNonZeroBytes(rndBytes);
				
				byte[] key = Encoding.UTF8.GetBytes(SecurityKey);
				byte[] temp = new byte[key.Length + 1];
				Buffer.BlockCopy(key, 0, temp, 0, key.Length);
				temp[temp.Length - 1] = rndBytes[0];
				
				SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
				// The SHA-1 hash of the key bytes plus the random byte is 20 bytes; cutting it to
				// 16 gives a two-key TripleDES key.
				cipherText = sha.ComputeHash(temp);
				Array.Resize<byte>(ref cipherText, 16);
				sha.Clear();


				TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
				des.Key = cipherText;
				des.GenerateIV();	//Generate a random IV
				byte[] iv = des.IV;
				des.Mode = CipherMode.CFB;
				des.Padding = PaddingMode.PKCS7;			
				
				ICryptoTransform encrypt = des.CreateEncryptor();
                cipherText = encrypt.TransformFinalBlock(plainBytes, 0, plainBytes.Length);

				// For a 16-byte ciphertext and the 8-byte TripleDES IV, the buffer is 1 + 16 + 8 +
				// 1 = 26 bytes, with the IV starting at index 17 and its length in the last byte.
				byte[] buffer = new byte[1 + cipherText.Length + iv.Length + 1];
				Buffer.BlockCopy(rndBytes, 0, buffer, 0, rndBytes.Length);
				Buffer.BlockCopy(cipherText, 0, buffer, 1, cipherText.Length);
				Buffer.BlockCopy(iv, 0, buffer, cipherText.Length + 1, iv.Length);
				buffer[buffer.Length - 1] = (byte)iv.Length;

				des.Clear();
				
				encryptedString = Convert.ToBase64String(buffer, 0, buffer.Length);



			}
			catch(Exception e)
			{
				throw new EncryptionException(EncryptionException.Code.EncryptionFailure, e, MethodBase.GetCurrentMethod());
			}
			return encryptedString;
		}


		/// <summary>
		/// Decrypts the current string using TripleDES.
		/// </summary>
		/// <param name="cipherString">String to decrypt.</param>
		/// <returns>A decrypted string, or "-1" if decryption fails.</returns>
		public static string Decrypt(this string cipherString)
		{
			string decryptedString = string.Empty;
			try
			{
				byte[] plainBytes;
				
				byte[] buffer = Convert.FromBase64String(cipherString);
				
				ValidateInput(cipherString);
				ValidateInput(SecurityKey);
				
				byte rndNum = buffer[0];
				
				// Reading the 26-byte example back: ivLength is 8, the IV starts at 26 - 9 = 17,
				// and the cipher is the 26 - 1 - 8 - 1 = 16 bytes from index 1.
				byte ivLength = buffer[buffer.Length - 1];
				byte[] iv = new byte[(int)ivLength];
				int bufferLength = ivLength + 1;
				Buffer.BlockCopy(buffer, buffer.Length - bufferLength, iv, 0, (int)ivLength);
				
				
				byte[] cipher = new byte[buffer.Length - 1 - ivLength - 1];
				Buffer.BlockCopy(buffer, 1, cipher, 0, cipher.Length);

				
				byte[] key = Encoding.UTF8.GetBytes(SecurityKey);
				byte[] temp = new byte[key.Length + 1];
				Buffer.BlockCopy(key, 0, temp, 0, key.Length);
				temp[temp.Length - 1] = rndNum;
				
				SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
				plainBytes = sha.ComputeHash(temp);
				Array.Resize<byte>(ref plainBytes, 16);
				sha.Clear();
				
				TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
				des.Key = plainBytes;
				des.IV = iv;
				des.Mode = CipherMode.CFB;
				des.Padding = PaddingMode.PKCS7;
				
				ICryptoTransform decrypt = des.CreateDecryptor();
				plainBytes = decrypt.TransformFinalBlock(cipher, 0, cipher.Length);
				
				des.Clear();
				
				decryptedString = Encoding.UTF8.GetString(plainBytes);
			}
			catch(Exception)
			{
				// Any failure, such as bad base64, a buffer too short for its stated IV length, or
				// a failed padding check, returns the string "-1" instead of throwing, so callers
				// receive "-1" as ordinary output.
				return "-1"; 
			}
			return decryptedString;
		}
		
		/// <summary>
		/// Validates the input.
		/// </summary>
		/// <param name="inputValue">String input.</param>
		/// <returns>True if the string is neither null nor empty; throws otherwise.</returns>
		private static bool ValidateInput(string inputValue)
		{
			bool inputIsInvalid = string.IsNullOrEmpty(inputValue);
			if (inputIsInvalid)
			{
				// Empty strings are rejected as well as null; inside Encrypt this exception is
				// caught and wrapped again as EncryptionFailure.
				throw new EncryptionException(EncryptionException.Code.InvalidInputValues, MethodBase.GetCurrentMethod());
			}
			return (!inputIsInvalid);
		}
	}
}
