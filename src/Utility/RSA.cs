/*
 * Stores an RSA key pair as static Base64 strings of UTF-8 XML key text and exposes byte and XML
 * views of each through chained properties. GenarateKey overwrites both stored keys with a new
 * pair and returns their Base64 forms. RSAEncrypt and RSADecrypt load the public or private XML
 * into a fresh provider on each call.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Utility
{
	public class RSA 
	{
		public static string Base64PublicKey = @"PFJTQUtleVZhbHVlPjxNb2R1bHVzPmxFUmF5Y0U3QWlURjhsdEE3SUJkNFBSUGJ3NGVkMEJ3VHF0TEgvSS8xTWgwNm9nRFhxdmdweGpNaFdTTXdHdDFnRnBoN2MyYmZCNHlTd2dDZGRKSVduOTFQdWxZZDlveDFuaFJ4WW96MlA5L3RXWENDMXltZUFTa29leERrWnFEbzcwaXFCaHJ5dlRINGlYazFzTVZIODBydGF2VWZBN09JOTlyMW9YM2htTT08L01vZHVsdXM+PEV4cG9uZW50PkVRPT08L0V4cG9uZW50PjwvUlNBS2V5VmFsdWU+";
		public static string Base64PrivateKey = @"<RSA_PRIVATE_KEY_BASE64>";

		public static byte[] publicKey
		{
			get { return System.Convert.FromBase64String(Base64PublicKey); }
			set { Base64PublicKey = System.Convert.ToBase64String(value); }
		}
		
		/// <summary>
		/// Reading decodes Base64 and then UTF-8; setting encodes UTF-8 and then Base64, passing
		/// through publicKey into Base64PublicKey.
		/// </summary>
		public static string UTF8PublicKey
		{
			get { return System.Text.Encoding.UTF8.GetString(publicKey); }
			set { publicKey = System.Text.Encoding.UTF8.GetBytes(value); }
		}
		
		public static byte[] privateKey
		{
			get { return System.Convert.FromBase64String(Base64PrivateKey); }
			set { Base64PrivateKey = System.Convert.ToBase64String(value); }
		}
		
		public static string UTF8PrivateKey
		{
			get { return System.Text.Encoding.UTF8.GetString(privateKey); }
			set { privateKey = System.Text.Encoding.UTF8.GetBytes(value); }
		}


		//---------------------------
		//	Generate Key Pair
		//---------------------------

		public static bool GenarateKey( out string outPublicKey, out string outPrivateKey )
		{
			outPublicKey = null;
			outPrivateKey = null;

			using(	RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()	)
			{
				// ToXmlString(true) includes the private parameters and false omits them; the
				// setters store each as Base64 of its UTF-8 XML, and that Base64 is what the out
				// values receive.
				UTF8PrivateKey	= rsa.ToXmlString(true);
				UTF8PublicKey	= rsa.ToXmlString(false);

				outPublicKey	= Base64PublicKey;
				outPrivateKey	= Base64PrivateKey;
			}

			if( outPublicKey == null || outPrivateKey == null )
			{
				return false;
			}
			
			return true;
		}








		/// <summary>
		/// Round-trips a fixed string through the stored keys with PKCS#1 v1.5 padding; only
		/// ArgumentNullException is caught, so a CryptographicException leaves the method.
		/// </summary>
		static void Sample()
		{
			try
			{
				UnicodeEncoding ByteConverter = new UnicodeEncoding();
				// UnicodeEncoding is UTF-16, two bytes per character, so these 15 characters
				// become 30 bytes.
				byte[] dataToEncrypt = ByteConverter.GetBytes("Data to Encrypt");
				byte[] encryptedData;
				byte[] decryptedData;
				using(RSACryptoServiceProvider RSA = new RSACryptoServiceProvider()) // System.Security.Cryptography에 있는
				{
					//Encrypt the data.
					encryptedData = RSAEncrypt(dataToEncrypt, false);
		            
		            //Decrypt the data.
		            decryptedData = RSADecrypt(encryptedData, false);
		            
		            //Display the decrypted plaintext to the console. 
		            Console.WriteLine("Decrypted plaintext: {0}", ByteConverter.GetString(decryptedData));
		        }
			}
		    catch(ArgumentNullException)
		    {
		        //Catch this exception in case the encryption did
		        //not succeed.
		        Console.WriteLine("Encryption failed.");
		    }
		}

		//참조 ( http://support.microsoft.com/kb/301070/ja )

		public static byte[] RSAEncrypt(byte[] DataToEncrypt, bool DoOAEPPadding)
		{
			byte[] encryptedData;
			// With OAEP off, Encrypt accepts at most the key length in bytes minus 11, e.g. 117
			// bytes for a 1024-bit key.
			using(RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
			{
				RSA.FromXmlString(UTF8PublicKey);
				encryptedData = RSA.Encrypt(DataToEncrypt, DoOAEPPadding);
			}
			return encryptedData;
		}

		public static byte[] RSADecrypt(byte[] DataToDecrypt, bool DoOAEPPadding)
		{
			byte[] decryptedData;
			using(RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
			{
				// Decrypt needs the private parameters and the same padding choice used to
				// encrypt, or it throws CryptographicException.
				RSA.FromXmlString(UTF8PrivateKey);
				decryptedData = RSA.Decrypt(DataToDecrypt, DoOAEPPadding);
			}
			return decryptedData;
		}
	}
}
