/*
 * Decrypts a Base64 string with Triple DES in ECB mode and PKCS7 padding, using a key string from
 * the assembly resources, and returns the plaintext as UTF-8 text.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Tallenex.Revit.SmartBrowser.Properties;

namespace Tallenex.Revit.SmartBrowser.XMLDataSellClases
{
    public class CryptDecrypt
    {
        public static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] keyArray;
            // Malformed Base64 throws FormatException before any key work.
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            string key = Properties.Resources.Crypto;

            // With hashing, the key becomes its 16-byte MD5 digest; without it, the raw UTF-8
            // bytes must be 16 or 24 long, or assigning Key throws.
            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(System.Text.UTF8Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
                keyArray = System.Text.UTF8Encoding.UTF8.GetBytes(key);

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            // A wrong key or corrupted data usually fails the padding check with
            // CryptographicException.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();

            return System.Text.UTF8Encoding.UTF8.GetString(resultArray);
        }
    }
}
