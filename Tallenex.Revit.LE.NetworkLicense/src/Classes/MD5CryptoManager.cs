/*
 * Converts strings to and from Base64 text using TripleDES in ECB mode with PKCS7 padding. The key
 * is either the MD5 hash of the UTF-8 pass or the pass bytes themselves. Encrypt and Decrypt build
 * the key the same way, so text round-trips only when both calls get the same pass and useHashing
 * flag.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Tallenex.Revit.LE.NetworkLicense.Classes
{
    public class MD5CryptoManager
    {
        public static string Encrypt(string toEncrypt, bool useHashing, string pass)
        {
            byte[] keyArray;
            byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);

            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                // MD5 yields 16 bytes, which TripleDES accepts as a key, so on this branch a pass
                // of any length works.
                keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(pass));
                hashmd5.Clear();
            }
            else
            {
                // Unhashed, the UTF-8 pass must itself be a legal TripleDES key length (16 or 24
                // bytes), or assigning Key below throws.
                keyArray = System.Text.Encoding.UTF8.GetBytes(pass);
            }

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            // PKCS7 pads to the 8-byte block. For example, 5 input bytes become 8 cipher bytes,
            // which is 12 Base64 characters, while 8 input bytes gain a whole padding block,
            // giving 16 bytes and 24 characters.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string Decrypt(string cipherString, bool useHashing, string pass)
        {
            byte[] keyArray;
            // Text that is not valid Base64 throws FormatException here, before any key is built.
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(pass));
                hashmd5.Clear();
            }
            else
                keyArray = System.Text.Encoding.UTF8.GetBytes(pass);

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            // A wrong key usually fails the padding check and throws CryptographicException;
            // DeserializeLicenseXml catches that to try its next candidate pass.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();

            return System.Text.Encoding.UTF8.GetString(resultArray);
        }
    }
}
