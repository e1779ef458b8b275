/*
 * Maps short file names to paths under the user's roaming ApplicationData folder, inside a product
 * and sub-product subfolder, and creates those folders on demand. It reads and writes objects as
 * XML through Serializer. The license variants serialize the object to an XML string, encrypt it
 * with MD5CryptoManager using the lowercased pass, and store the Base64 result as a serialized
 * string. DeserializeLicenseXml falls back to keys made from the PC name and each local MAC
 * address when the given pass does not decrypt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Revit.LE.NetworkLicense.Classes.Util;
using Serializer = Tallenex.Revit.LE.Extentions.Utilities.Serializer;
using System.Net.NetworkInformation;

namespace Tallenex.Revit.LE.NetworkLicense.ExtentionFunctions
{
    /// <summary>
    /// Інкапсулює механізм доступу до Application Data.
    /// </summary>
    public class ApplicationData
    {
        /// <summary>
        /// Визначає поведінку у разі якщо файл, що створюється існує на момент її виконання.
        /// </summary>       
        public enum FileExistsAction
        {
            /// <summary>
            /// нічого не робити.
            /// </summary>
            None,
            /// <summary>
            /// Видалити попередній файл.
            /// </summary>
            Delete,
            /// <summary>
            /// Спроба видалити попередній файл, якщо не вдасться то додати до імені цифровий суфікс.
            /// </summary>
            DeleteOrAddIndex,
            /// <summary>
            /// Додати до імені цифровий суфікс.
            /// </summary>
            AddIndex
        }

        /// <summary>
        /// GetFileName with false never deletes an existing file, though it still creates the data
        /// folders. A missing file returns null rather than throwing.
        /// </summary>
        public static object DeserializeXml(System.Type oSerializationClass, string sFileName)
        {
            string sFullFileName = GetFileName(sFileName, false);
            if (File.Exists(sFullFileName))
            {
                return Serializer.DeserializeXml(oSerializationClass, sFullFileName);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Decryption is tried first with the given pass. If that throws or yields empty text, the
        /// code tries pcName followed by each MAC address: interfaces that are up come first, then
        /// those that are down. Each candidate is lowercased, so pcName "PC1" with MAC text "ABC"
        /// gives the pass "pc1abc". A missing file returns null silently, while a file that no
        /// candidate can decrypt shows a message and returns null.
        /// </summary>
        public static object DeserializeLicenseXml(System.Type oSerializationClass, string sFileName, string pass, string pcName)
        {
            string sFullFileName = GetFileName(sFileName, false);

            if (File.Exists(sFullFileName))
            {
                string input = Serializer.DeserializeXml(typeof(string), sFullFileName) as string;

                string output = string.Empty;
                try
                {
                    output = MD5CryptoManager.Decrypt(input, true, pass.ToLower());
                }
                catch
                {
                    output = string.Empty;
                }


                if (string.IsNullOrEmpty(output))
                {
                    // Each status is queried in its own try so that a failure for one status still
                    // leaves the other's addresses; a failed query keeps the empty list.
                    List<string> allMACsUp = new List<string>();
                    try
                    {
                        allMACsUp = NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Up);
                    }
                    catch
                    {
                    }

                    List<string> allMACsDown = new List<string>();
                    try
                    {
                        allMACsDown = NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Down);
                    }
                    catch
                    {
                    }

                    List<string> allMACs = new List<string>();
                    if (allMACsUp != null && allMACsUp.Count > 0)
                    {
                        allMACs.AddRange(allMACsUp);
                    }
                    if (allMACsDown != null && allMACsDown.Count > 0)
                    {
                        allMACs.AddRange(allMACsDown);
                    }



                    if (allMACs != null && allMACs.Count > 0)
                    {
                        // The loop stops at the first MAC whose key decrypts without throwing, and
                        // that output is used.
                        foreach (string m in allMACs)
                        {
                            try
                            {
                                pass = pcName + m;
                                output = MD5CryptoManager.Decrypt(input, true, pass.ToLower());
                                break;
                            }
                            catch
                            {
                                output = string.Empty;
                            }
                        }
                    }
                }


                // Empty decrypted text counts as failure as well, so an empty result never reaches
                // the XML deserializer.
                if (!string.IsNullOrEmpty(output))
                {
                    return Serializer.DeserializeXml(output, oSerializationClass);
                }
                else
                {
                    MessageBox.Show(Tallenex.Mui.Localization.GetString("messageLicenceWasNotRetrieved"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike DeserializeLicenseXml, the path is used exactly as given, with no MAC fallback
        /// and no catch, so decryption or XML errors reach the caller; a missing file returns null.
        /// </summary>
        public static object DeserializeLicenceFromPath(System.Type oSerializationClass, string fullPath, string pass)
        {
            if (File.Exists(fullPath))
            {
                string input = Serializer.DeserializeXml(typeof(string), fullPath) as string;
                string output =  MD5CryptoManager.Decrypt(input, true, pass.ToLower());

                return Serializer.DeserializeXml(output, oSerializationClass);                                
            }

            return null;
        }

        public static void SerializeLicence(object oSerializationObject, string sFileName, string pass)
        {


            // Passing true deletes any existing file first, so the new license replaces it rather
            // than getting a numbered name.
            string sFullFileName = GetFileName(sFileName, true);

            string s = Serializer.SerializeXml(oSerializationObject);
            // The pass is lowercased here just as the readers lowercase theirs, so "Key" and "KEY"
            // produce the same encryption key.
            string output = MD5CryptoManager.Encrypt(s, true, pass.ToLower());

            Serializer.SerializeXml(output, sFullFileName);
        }

        /// <summary>
        /// Записуємо об'єкт для серіалізпції в файл. Якщо файл вже існує - він буде видалений.
        /// </summary>
        /// <param name="oSerializationObject">Об'єкт для серіалізпції.</param>
        /// <param name="sFileName">Ім'я файлу куди записати результат. Ім'я не повинно містити шлях д директорії даних програми.</param>
        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            string sFullFileName = GetFileName(sFileName, true);
            Serializer.SerializeXml(oSerializationObject, sFullFileName);
        }

        public static void SerializeXmlWithPath(object oSerializationObject, string fullPath)
        {
            // The full path is passed straight to Serializer, with no folder creation or delete
            // step in this method.
            Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        /// <summary>
        /// Counterpart of DeserializeLicenceFromPath: same encryption with the lowercased pass, but
        /// written at an explicit path instead of under ApplicationData.
        /// </summary>
        public static void SerializeLicenseXmlWithPath(object oSerializationObject, string fullPath, string pass)
        {
            string s = Serializer.SerializeXml(oSerializationObject);
            string output = MD5CryptoManager.Encrypt(s, true, pass.ToLower());

            Serializer.SerializeXml(output, fullPath);
        }

        /// <summary>
        /// Отримуємо повну назву файлу по вказаному імені.
        /// </summary>
        /// <param name="FileName">Ім'я файлу.</param>
        /// <param name="DeleteIfExist">Видаляти файл якщо існує.</param>
        /// <returns>Повну назву файлу по вказаному імені.</returns>
        public static string GetFileName(string FileName, bool DeleteIfExist)
        {
            // True maps to Delete and false to None, so this overload never produces an indexed
            // name.
            return GetFileName(FileName, DeleteIfExist
                                             ? FileExistsAction.Delete
                                             : FileExistsAction.None);
        }

        /// <summary>
        /// Отримуємо повну назву файлу по вказаному імені.
        /// </summary>
        /// <param name="FileName">Ім'я файлу.</param>
        /// <param name="fileExistsAction">Визначає поведінку у разі якщо файл існує.</param>
        /// <returns>Повну назву файлу по вказаному імені.</returns>
        public static string GetFileName(string FileName, FileExistsAction fileExistsAction)
        {
            // заміна символів, не припустимих в іменах файлів.
            FileName = Serializer.PrepareFileName(FileName);
            // With FileName "data.xml" the result is the roaming ApplicationData folder joined
            // with product, then subProduct, then "data.xml".
            string MainPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string product = Properties.Resources.ApplicationData_Product; //Сompany
            string subProduct = Properties.Resources.ApplicationData_SubProduct; //product
            string CombinedPath = Path.Combine(product, subProduct);
            string FullPath = Path.Combine(CombinedPath, FileName);
            // now create all of the directories
            string fname = Path.GetFileName(FullPath);
            // The folder is taken from the combined path, not from product and subProduct alone,
            // so any folder part left in FileName also becomes a subfolder.
            CombinedPath = Path.GetDirectoryName(FullPath);
            string path = Path.Combine(MainPath, CombinedPath);
            if (!Directory.Exists(path))
            {
                // Missing folders are created one level at a time by splitting on backslashes and
                // appending each part to the roaming root.
                string[] tarray = CombinedPath.Split('\\');
                string in_path = MainPath;
                for (int i = 0; i <= tarray.GetUpperBound(0); i++)
                {
                    in_path = in_path + "\\" + tarray[i];
                    if (!Directory.Exists(in_path))
                    {
                        Directory.CreateDirectory(in_path);
                    }
                }
            }
            string outPath = path + "\\" + fname;
            if (File.Exists(outPath))
            {
                // None returns the existing path unchanged, so callers such as DeserializeXml read
                // the current file.
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        File.Delete(outPath);
                        break;
                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            File.Delete(outPath);
                        }
                        catch (Exception)
                        {
                            // If the delete fails, the name gets a counter: "data.xml" becomes
                            // "data1.xml", then "data2.xml", up to the first name not yet taken.
                            int i = 1;
                            do
                            {
                                string newBaseFileName = Path.GetFileNameWithoutExtension(FileName) + i +
                                                         Path.GetExtension(FileName);
                                outPath = Path.Combine(path, newBaseFileName);
                                i++;
                            } while (File.Exists(outPath));
                        }
                        break;
                    case FileExistsAction.AddIndex:
                        // AddIndex never deletes; it always picks the first unused numbered name,
                        // starting at 1.
                        int j = 1;
                        do
                        {
                            string newBaseFileName = Path.GetFileNameWithoutExtension(FileName) + j +
                                                     Path.GetExtension(FileName);
                            outPath = Path.Combine(path, newBaseFileName);
                            j++;
                        } while (File.Exists(outPath));
                        break;
                }
            }

            return outPath;
        }

        /// <summary>
        /// Видаляємо файл з ApplicationData. Якщо файл вже існує - він буде видалений.
        /// </summary>
        /// <param name="sFileName">Ім'я файлу куди записати результат. Ім'я не повинно містити шлях д директорії даних програми.</param>
        public static void DeleteFile(string sFileName)
        {
            // GetFileName with true already deletes an existing file, and an exception from that
            // delete is not caught here; only the following File.Delete has its errors ignored.
            string sFullFileName = GetFileName(sFileName, true);

            try
            {
                File.Delete(sFullFileName);
            }
            catch (Exception)
            {
            }
        }
    }
}
