/*
 * Holds a fixed Rijndael key and IV and uses them to encrypt a string to base64 and to decrypt raw
 * cipher bytes back to a string. The encrypt side returns base64 while the decrypt side takes
 * bytes, so a caller must run the encrypted result through Convert.FromBase64String before
 * decrypting it.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System;

namespace UnityExtensions
{
	internal class AesEncryption
	{
    	private byte[] Key;
   		private byte[] IV;
		
		public AesEncryption(byte[] p_Key , byte[] p_IV)
		{
			Key = p_Key;
			IV = p_IV;	
		}

   		 public string EncryptStringToBase64_Aes(string plainText)
    	{
			string encrypted = null;
			
			RijndaelManaged rijAlg = new RijndaelManaged();
            // Set key and IV
            rijAlg.Key = Key;
            rijAlg.IV = IV;
			rijAlg.Mode = CipherMode.CBC;

			Debug.LogError(rijAlg.BlockSize);
			
			// Create the streams used for encryption. 
			try
			{
				using (MemoryStream msEncrypt = new MemoryStream())
				{
					using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, rijAlg.CreateEncryptor(Key, IV), CryptoStreamMode.Write))
					{
						using(StreamWriter swEncrypt = new StreamWriter(csEncrypt))
						{
							//Write all data to the stream.
							swEncrypt.Write(plainText);
							// Closing the writer and the crypto stream flushes the final padded
							// block into msEncrypt; calling ToArray before this would return
							// truncated ciphertext.
							swEncrypt.Close();
						}
						
						csEncrypt.Close();
					}
					
					byte[] inArray = msEncrypt.ToArray();
	    			encrypted = Convert.ToBase64String(inArray);
					msEncrypt.Close();
				}
			}
			catch (CryptographicException e) 
			{
				Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
				return null;
			}
			catch (UnauthorizedAccessException e)
			{
				Console.WriteLine("A file error occurred: {0}", e.Message);
				return null;
			}
			catch(Exception e)
			{
				// Other exceptions are only logged, and the method then returns encrypted, which
				// is still null unless the base64 step finished.
				Console.WriteLine("An error occurred: {0}", e.Message);
			}
			finally
			{
				//Clear the RijndaelManaged object.
				rijAlg.Clear();
			}

			return encrypted;
    	}
		
    	public string DecryptStringFromBytes_Aes(byte[] cipherText) 
    	{  
        	string plaintext = null;  
			
        	using (RijndaelManaged rijAlg = new RijndaelManaged())  
        	{    
            	rijAlg.Key = Key;
            	rijAlg.IV = IV;
				// Mode is not set here; the RijndaelManaged default is CBC with PKCS7 padding,
				// which matches the encrypt side. Exceptions from a wrong key or corrupt data are
				// not caught.
				Debug.LogError(""+rijAlg.Mode);

            	// Create a decrytor to perform the stream transform.    
            	ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);     
				
            	// Create the streams used for decryption.     
            	using (MemoryStream msDecrypt = new MemoryStream(cipherText))      
            	{      
                	using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))      
                	{      
                    	using (StreamReader srDecrypt = new StreamReader(csDecrypt))      
                    	{        
							// Read the decrypted bytes from the decrypting stream       
							// and place them in a string       
							plaintext = srDecrypt.ReadToEnd();
						}  
                	}
				}
			}
			return plaintext;  
		} 
	}
}
