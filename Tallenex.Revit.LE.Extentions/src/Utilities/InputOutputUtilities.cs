/*
 * Thin wrappers over the file system and Windows Explorer. Most of them catch exceptions and
 * either log them through DebugUtilities or return false instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class InputOutputUtilities
    {
        public const string explorer = @"explorer.exe";

        /// <summary>
        /// The /select switch opens the containing folder with the file highlighted, and the quotes
        /// keep paths with spaces as one argument. Exceptions from Process.Start are not caught.
        /// </summary>
        public static void GotoLocationAndSelectFile(string fullPath)
        {
            string argument = @"/select, " + "\"" + fullPath + "\"";
            Process.Start(explorer, argument);
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, and other failures are only logged.
        /// </summary>
        public static void DeleteFile(string fullFileName)
        {
            try
            {
                System.IO.File.Delete(fullFileName);
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteFile(string fullFileName)  ", ex);
            }
        }

        /// <summary>
        /// An existing destination is overwritten only when the copy succeeds, and a failed copy
        /// is only logged.
        /// </summary>
        public static void CopyFile(string sourceFileName, string destFileName)
        {
            try
            {

                System.IO.File.Copy(sourceFileName, destFileName, true);
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteFile(string fullFileName)  ", ex);
            }
        }

        /// <summary>
        /// Returns true when the file is already writable or its read-only flag was cleared.
        /// Returns false for a null or empty path, a missing file, or a flag that could not be
        /// cleared.
        /// </summary>
        public static bool RemoveReadOnlyAtribute(string filePath)
        {
            FileInfo fileInfo = null;
            if (!string.IsNullOrEmpty(filePath))
            {
                if (File.Exists(filePath))
                {
                    fileInfo = new FileInfo(filePath);
                    if (fileInfo.IsReadOnly)
                    {
                        try
                        {
                            fileInfo.IsReadOnly = false;
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            if (fileInfo != null)
            {
                // FileInfo caches attributes, so without Refresh IsReadOnly would still report the
                // value read before the change.
                fileInfo.Refresh();
                if (fileInfo.IsReadOnly == false)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Only file-name characters are checked, so a name containing a directory separator fails
        /// on Windows. A null name throws, is logged, and returns false.
        /// </summary>
        public static bool ValidateFileName(string fileName)
        {
            try
            {
                char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
                if (fileName.IndexOfAny(invalidChars) != -1)
                    return false;
                else
                    return true;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Directory.CreateDirectory also succeeds when the directory already exists, so that case
        /// returns true too.
        /// </summary>
        public static bool CreateDirectory(String fullpath)
        {
            try
            {
                System.IO.Directory.CreateDirectory(fullpath);
                return true;
            }
            catch
            {
            }
            return false;
        }
    }

}
