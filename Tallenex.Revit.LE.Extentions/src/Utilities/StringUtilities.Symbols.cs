/*
 * Passes the naming helpers through under this class's names. It also adds a step to the next
 * suffix: numbers add one, and letter runs move to the next rank and are written back in the same
 * case.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.FENNOTOR.ElementUtils;
using Tallenex.FENNOTOR.Pelvodor.Utilities;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// The suffixes of family type names ("Window-a", "Window-b", ...).
    /// </summary>
    public partial class StringUtilities
    {
        public static bool isValidSymbol(string separator, string symbolToCheck, Family fam) => ElementNamingUtils.isValidSymbol(separator, symbolToCheck, fam);

        public static List<string> findFamilyTypesHavingSeparator(string separator, Family family) => ElementNamingUtils.findFamilyTypesHavingSeparator(separator, family);

        public static string getEarliestSymbol(string separator, Family family) => ElementNamingUtils.getEarliestSymbol(separator, family);

        public static string getSymbolsAfterSeparator(string name, string separator) => StringUtils.getSymbolsAfterSeparator(name, separator);

        public static bool IsLower(string text) => StringUtils.IsLower(text);

        public static bool IsUpper(string text) => StringUtils.IsUpper(text);

        public static int LetterToNumber(string letters) => StringUtils.LetterToNumber(letters);

        public static int LetterToNumberLower(string letters) => StringUtils.LetterToNumberLower(letters);

        /// <summary>
        /// The suffix after the one given: "7" gives "8", "b" gives "c", "z" gives "aa", "AZ"
        /// gives "BA"; any other text gets "a" added.
        /// </summary>
        public static string getNextSymbolFromSymbol(string symbol)
        {
            int number;
            // Numbers are tested before letters, so "9" gives "10".
            if (int.TryParse(symbol, out number))
                return (number + 1).ToString();
            bool lower = IsLower(symbol);
            // Text that is neither IsLower nor IsUpper is not stepped.
            if (!lower && !IsUpper(symbol))
                return symbol + "a";
            // Uppercased so both cases rank alike; the next suffix is one rank past
            // LetterToNumber's result.
            int rank = LetterToNumber(symbol.ToUpperInvariant()) + 1;
            string letters = "";
            // Bijective base 26, A to Z as 1 to 26: subtracting 1 before each % and / keeps Z from
            // becoming a zero digit. For rank 53: (52 % 26) gives 'A', then rank 2 gives 'B', so
            // the result is "BA".
            for (; rank > 0; rank = (rank - 1) / 26)
                letters = (char)('A' + (rank - 1) % 26) + letters;
            return lower ? letters.ToLowerInvariant() : letters;
        }
    }
}
