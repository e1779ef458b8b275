/*
 * Encrypts a UTF-8 string with TripleDES in ECB mode with PKCS7 padding, using a key read from a
 * project resource, and returns Base64. Padding rounds the input up to a whole 8-byte block, so 5
 * bytes become 8 (12 Base64 characters) and 20 become 24 (32 characters). A null input throws.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Tallenex.Revit.SmartBrowser.XMLDataSellClases
{
    public class CryptEncrypt
    {
      
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

            string key = Tallenex.Revit.SmartBrowser.Properties.Resources.Crypto;

            // If hashing use get hashcode regards to your key
            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                // MD5 always yields 16 bytes, a valid two-key TripleDES key. Without hashing, the
                // raw resource bytes must be 16 or 24 long or assigning Key throws.
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
            {
                keyArray = UTF8Encoding.UTF8.GetBytes(key);
            }

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }
    }

}
