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

        /// <summary>
        /// The text after the last separator; empty when the name has none.
        /// </summary>
        public static string getSymbolsAfterSeparator(string name, string separator)
        {
            int index = name.LastIndexOf(separator, System.StringComparison.Ordinal);
            return index < 0 ? string.Empty : name.Substring(index + separator.Length);
        }

        public static bool CompareByLeft(string text, string start)
        {
            return text.StartsWith(start, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Letters only, all lower case ("ab"); IsUpper likewise for upper case.
        /// </summary>
        public static bool IsLower(string text)
        {
            return text.Length > 0 && System.Linq.Enumerable.All(text, c => c >= 'a' && c <= 'z');
        }

        public static bool IsUpper(string text)
        {
            return text.Length > 0 && System.Linq.Enumerable.All(text, c => c >= 'A' && c <= 'Z');
        }

        /// <summary>
        /// The rank of upper-case letters counted like column names: "A" is 1, "Z" 26, "AA" 27.
        /// </summary>
        public static int LetterToNumber(string letters)
        {
            int number = 0;
            foreach (char c in letters)
            {
                number = number * 26 + (c - 'A' + 1);
            }
            return number;
        }

        public static int LetterToNumberLower(string letters)
        {
            return LetterToNumber(letters.ToUpperInvariant());
        }
    }
}
