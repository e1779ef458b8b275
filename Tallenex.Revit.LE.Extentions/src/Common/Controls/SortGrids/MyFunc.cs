/*
 * Static helpers that share no state, so they can be called in any order. They convert between
 * positive integers and spreadsheet-style letter labels (1 → a, 26 → z, 27 → aa) in lower or upper
 * case, or over another run of code points. They also test string prefixes and suffixes, switch
 * the thread culture to '.' decimals, find a minimum and clean a file name. Number-to-letter
 * methods recurse on (number - 1) / base and append the remainder letter. Letter-to-number methods
 * scan right to left and weight each letter by a power of the base.
 */
using System;
using System.Threading;
using System.Globalization;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortGrids
{
    internal class MyFunc
    {
        public const double DOUBLE_MIN_VALUE = -1e18;
        public const double DOUBLE_MAX_VALUE = 1e18;

        #region Converters
        /// <summary>
        /// TEXT. AA. is 27 
        /// </summary>
        public static string NumberToLetterLower(int number)
        {
            // Zero returns an empty string and ends the recursion; the output stays within a–z
            // only for number ≥ 1.
            if (number == 0) return "";
            // Bijective base 26: subtracting 1 before dividing lets 26 map to 'z' without a carry.
            // For 27, 26 / 26 = 1 gives the prefix "a" and 26 % 26 = 0 gives 'a', so "aa"; 52
            // gives "az".
            return NumberToLetterLower((number - 1) / 26) + ((char)(97 + ((number - 1) % 26)));
        }
        /// <summary>
        /// TEXT. AA. is 27
        /// </summary>
        public static string NumberToLetterLower(int number, int startingIndex, int numberOfLetters)
        {
            if (number == 0)
                return "";
            // Same scheme with a caller-chosen first code point and alphabet size. With 0x0430 and
            // 32 letters, 33 gives two letters both at 0x0430. A numberOfLetters of zero throws
            // DivideByZeroException for any nonzero number.
            return NumberToLetterLower((number - 1) / numberOfLetters, startingIndex, numberOfLetters) +
                ((char)(startingIndex + ((number - 1) % numberOfLetters)));
        }
        /// <summary>
        /// TEXT. AA. return 27 
        /// </summary>
        public static int LetterToNumberLower(string letters)
        {
            // det total number of letters in the string
            int n = letters.Length - 1;

            // set starting value
            int start = 0x61;
            int ret = 0, n2 = 0;

            // Scans from the last letter leftwards. An empty string skips the loop and returns 0,
            // the same result as for any character outside a–z, so 0 means the text is not a
            // label.
            for (int i = n; i >= 0; i--)
            {
                // check symbol validity
                if (letters[i] < 'a' || letters[i] > 'z') return 0;

                if (i == n)
                {
                    ret += letters[i] - start + 1;
                }
                else
                {
                    n2++;
                    // Each letter further left is weighted by 26^n2. For "ab", 'b' gives 2, then
                    // 'a' adds 26 · 1, for 28.
                    ret += ((int)Math.Pow(26, n2)) * (letters[i] - start + 1);
                }
            }
            return ret;
        }
        /// <summary>
        /// TEXT. AA. return 27 
        /// </summary>
        public static int LetterToNumberLower(string letters, 
                                              ref int startChar, ref int numberOfLetters)
        {
            // det total number of letters in the string
            int n = letters.Length - 1;
            // Only the first character chooses the alphabet. If it lies in 0x0430–0x044F, start
            // and size switch to that 32-letter block; otherwise the caller's values are used and
            // passed back unchanged. An empty string throws here, because letters[0] is read
            // before the loop.
            if (letters[0] >= 0x0430 && letters[0] <= 0x044F)
            {
                startChar = 0x0430;
                numberOfLetters = 0x044F - 0x0430 + 1;
            }
            
            int ret = 0, n2 = 0;

            for (int i = n; i >= 0; i--)
            {
                // check symbol validity
                if (letters[i] < 'a' || letters[i] > 'z') 
                {
                    // A character passes if it is in a–z or in 0x0430–0x044F, whichever alphabet
                    // was chosen; anything else makes the result 0.
                    if (letters[i] < 0x0430 || letters[i] > 0x044F) return 0;
                }

                if (i == n)
                {
                    ret += letters[i] - startChar + 1;
                }
                else
                {
                    n2++;
                    // With the 32-letter block, two letters at 0x0430 give 32 · 1 + 1 = 33, the
                    // inverse of the matching NumberToLetterLower call.
                    ret += ((int)Math.Pow(numberOfLetters, n2)) * (letters[i] - startChar + 1);

                }
            }
            return ret;
        }

        /// <summary>
        /// TEXT. AA. is 27
        /// </summary>
        public static string NumberToLetter(int number)
        {
            if (number == 0) return "";
            // Same as the lower-case version but starting at 'A' (65): 27 gives "AA", 28 gives
            // "AB".
            return NumberToLetter((number - 1) / 26) + ((char)(65 + ((number - 1) % 26)));
        }

        public static string NumberToLetter(int number, int startingIndex, int numberOfLetters)
        {
            if (number == 0)
                return "";
            return NumberToLetter((number - 1) / numberOfLetters, startingIndex, numberOfLetters) +
                ((char)(startingIndex + ((number - 1) % numberOfLetters)));
        }

        /// <summary>
        /// TEXT. AA. return 27 
        /// </summary>
        public static int LetterToNumber(string letters)
        {
            // det total number of letters in the string
            int n = letters.Length - 1;

            // set starting value
            int start = 0x41;
            int ret = 0, n2 = 0;

            for (int i = n; i >= 0; i--)
            {
                // check symbol validity
                if (letters[i] < 'A' || letters[i] > 'Z') return 0;

                if (i == n)
                {
                    ret += letters[i] - start + 1;
                }
                else
                {
                    n2++;
                    ret += ((int)Math.Pow(26, n2)) * (letters[i] - start + 1);
                }
            }
            return ret;
        }

        public static int LetterToNumber(string letters, ref int startChar, ref int numberOfLetters)
        {
            // det total number of letters in the string
            int n = letters.Length - 1;
            // Only a first character in 0x0410–0x042F switches to that 32-letter block. The check
            // below lets characters up to 0x044F through, and they are then measured from
            // startChar.
            if (letters[0] >= 0x0410  && letters[0] <= 0x042F)     
            {                                                         
                startChar = 0x0410;
                numberOfLetters = 0x042F - 0x0410 + 1;
            }

            int ret = 0, n2 = 0;

            for (int i = n; i >= 0; i--)
            {
                // check symbol validity
                if (letters[i] < 'A' || letters[i] > 'Z')
                {
                    if (letters[i] < 0x0410 || letters[i] > 0x044F) return 0;
                }

                if (i == n)
                {
                    ret += letters[i] - startChar + 1;
                }
                else
                {
                    n2++;
                    ret += ((int)Math.Pow(numberOfLetters, n2)) * (letters[i] - startChar + 1);

                }
            }
            return ret;
        }
        #endregion

        #region Compare-Strings
        /// <summary>
        /// Compares two strings
        /// </summary>
        /// <param name="text">The string which first letters will be compared</param>
        /// <param name="leftPart">The string's first letters</param>
        /// <returns></returns>
        public static bool CompareByLeft(string text, string leftPart)
        {
            // Returns false when either argument is null or text is shorter than the prefix. The
            // comparison is ordinal and case-sensitive, and an empty leftPart matches any non-null
            // text.
            if (text == null | leftPart == null) return false;
            if (text.Length < leftPart.Length) return false;
            return text.Substring(0, leftPart.Length) == leftPart;
        }

        /// <summary>
        /// Compares two strings
        /// </summary>
        /// <param name="text">The string which last letters will be compared</param>
        /// <param name="rightPart">The string's last letters</param>
        /// <returns></returns>
        public static bool CompareByRight(string text, string rightPart)
        {
            if (text == null | rightPart == null) return false;
            if (text.Length < rightPart.Length) return false;
            // Takes the last rightPart.Length characters: for "A-12" and "12", Substring(2) is
            // "12", so the result is true.
            return text.Substring(text.Length - rightPart.Length) == rightPart;
        }
        #endregion

        #region .NET culture
        /// <summary>
        /// Replaces the calling thread's culture with a copy whose numbers, currency and percents
        /// use '.' for decimals and ',' for groups. A new NumberFormatInfo starts from
        /// culture-independent defaults, so other number settings also lose the culture's values.
        /// Only the current thread changes, so call it on the thread that later parses or formats.
        /// </summary>
        public static void FixDecimalSymbols()
        {
            //Get the current culture
            CultureInfo ci = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);

            //Change the decimal symbol
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.CurrencyDecimalSeparator = ".";
            numberFormatInfo.CurrencyGroupSeparator = ",";
            numberFormatInfo.NumberDecimalSeparator = ".";
            numberFormatInfo.NumberGroupSeparator = ",";
            numberFormatInfo.PercentDecimalSeparator = ".";
            numberFormatInfo.PercentGroupSeparator = ",";
            ci.NumberFormat = numberFormatInfo;

            //Set this culture as the thread's current culture
            Thread.CurrentThread.CurrentCulture = ci;
        }
        #endregion

        #region Other functions
        public static double GetMin(double[] DoubleCollection)
        {
            // An empty array returns Double.MaxValue. NaN entries never compare less, so they are
            // skipped, and a null array throws.
            double min = Double.MaxValue;

            foreach (double value in DoubleCollection)
            {
                if (value < min) min = value;
            }
            return min;
        }
        /// <summary>
        /// Fixes name to save
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string PrepareFileName(string fileName)
        {
            // Only '<' and '>' are removed; other characters pass through unchanged, and a null
            // fileName throws at Replace.
            string result = fileName;
            //saving doesn't work with '<' and '>'
            result = result.Replace("<", "");
            result = result.Replace(">", "");
            return result;
        }

        #endregion

    }
}
