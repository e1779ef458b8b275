using System.IO;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities
{
    public class InputOutputUtilities
    {
        /// <summary>
        /// Errors are swallowed, so a missing or locked file never reaches the caller.
        /// </summary>
        public static void DeleteFile(string fullFileName)
        {
            try
            {
                File.Delete(fullFileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true when the directory exists afterwards, also when it already existed.
        /// </summary>
        public static bool CreateDirectory(string fullpath)
        {
            try
            {
                Directory.CreateDirectory(fullpath);
                return true;
            }
            catch
            {
            }
            return false;
        }

        public static bool DirectoryExists(string fullpath)
        {
            return Directory.Exists(fullpath);
        }
    }
}
