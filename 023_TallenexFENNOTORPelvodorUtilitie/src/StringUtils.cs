namespace Tallenex.FENNOTOR.Pelvodor.Utilities
{
    public class StringUtils
    {
        /// <summary>
        /// Removes '&lt;' and '&gt;' from the name; every other character passes through unchanged.
        /// </summary>
        public static string PrepareFileName(string fileName)
        {
            return fileName.Replace("<", "").Replace(">", "");
        }
    }
}
