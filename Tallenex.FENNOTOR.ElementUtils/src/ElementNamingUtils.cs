/*
 * Works with the suffixes that follow a separator in a family's type names. It collects them,
 * tests whether a candidate suffix is already taken, and picks the lowest-ranked one by number or
 * letter. The suffix methods all draw on ElementInfoUtils.Symbols and
 * StringUtils.getSymbolsAfterSeparator, so they agree on what counts as a suffix. The file also
 * reads casework width and height as display strings, using the instance's values unless its width
 * is zero, in which case it uses the type's.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Autodesk.Revit.DB;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public class ElementNamingUtils
    {
        /// <summary>
        /// Returns false when the candidate's all-lower-case or all-upper-case form is already a
        /// suffix. For suffixes "A" and "b", the candidate "a" fails because "A" is found. A
        /// mixed-case candidate such as "Ab" is compared only as "ab" and "AB".
        /// </summary>
        public static bool isValidSymbol(string separator, string symbolToCheck, Family fam)
        {
            List<string> symbols = findFamilyTypesHavingSeparator(separator, fam);
            bool isValid = true;

            if (symbols.Contains(symbolToCheck.ToLower()))
            {
                isValid = false;
            }

            if (symbols.Contains(symbolToCheck.ToUpper()))
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Returns one entry for each type whose name yields a non-empty suffix, in the order the
        /// types are listed. Duplicates are kept. A null or empty type list gives an empty result.
        /// </summary>
        public static List<string> findFamilyTypesHavingSeparator(string separator, Family _family)
        {
            List<string> symbols = new List<string>();
            string symbol = "";
            var list = ElementInfoUtils.Symbols(_family);

            if (!CollectionUtils.IsNullOrEmptyIList(list))
            {
                foreach (var sym in list)
                {
                    symbol = StringUtils.getSymbolsAfterSeparator(sym.Name, separator);
                    if (symbol != string.Empty)
                    {
                        symbols.Add(symbol);
                    }
                    symbol = string.Empty;
                }
            }

            return symbols;
        }

        /// <summary>
        /// Ranks each suffix and returns the one with the smallest rank. It returns an empty string
        /// when the separator is empty or no suffix is found. Numeric suffixes rank by their value,
        /// and lower-case or upper-case suffixes rank through the StringUtils letter conversions,
        /// so numbers and letters compete on one scale.
        /// </summary>
        public static string getEarliestSymbol(string separator, Family _family)
        {
            List<string> symbols = new List<string>();
            int idx = 0;

            if (separator != "")
            {
                string symbol = "";
                var list = ElementInfoUtils.Symbols(_family);

                if (!CollectionUtils.IsNullOrEmptyIList(list))
                {
                    foreach (var sym in list)
                    {
                        symbol = StringUtils.getSymbolsAfterSeparator(sym.Name, separator);
                        if (symbol != string.Empty)
                        {
                            symbols.Add(symbol);
                        }
                        symbol = string.Empty;
                    }
                }

                // Only ranks below 1000 can be chosen; if none qualifies, idx stays 0 and the
                // first suffix is returned. For suffixes "12", "4", "7" the minimum becomes 12,
                // then 4 at index 1, so "4" is returned.
                int minNumber = 1000;
                int num = 0;
                foreach (string sym in symbols)
                {
                    bool isNumber = false; ;
                    int number = 0;
                    try
                    {
                        // A non-numeric suffix throws FormatException here. The exception is
                        // swallowed so the letter checks below still run.
                        number = Convert.ToInt32(sym);
                        isNumber = true;
                    }
                    catch (FormatException)
                    {
                    }
                    if (isNumber == true)
                    {
                        num = number;
                        if (num < minNumber)
                        {
                            // IndexOf finds the first occurrence, so duplicate suffixes resolve to
                            // the earliest position. Because the comparison is strict, the first
                            // of two equal ranks wins.
                            idx = symbols.IndexOf(sym);
                            minNumber = num;
                            // A numeric suffix that beats the current minimum skips the letter
                            // checks. One that does not beat it falls through to them.
                            continue;
                        }
                    }
                    if (StringUtils.IsLower(sym))
                    {
                        num = StringUtils.LetterToNumberLower(sym);
                        if (num < minNumber)
                        {
                            idx = symbols.IndexOf(sym);
                            minNumber = num;
                        }
                        continue;
                    }
                    if (StringUtils.IsUpper(sym))
                    {
                        num = StringUtils.LetterToNumber(sym);
                        if (num < minNumber)
                        {
                            idx = symbols.IndexOf(sym);
                            minNumber = num;
                        }
                        continue;
                    }
                }
                // This is checked after the loop, so an empty list returns before symbols[idx] is
                // read.
                if (symbols.Count == 0)
                {
                    return "";
                }
            }
            else
            {
                return "";
            }

            return symbols[idx];
        }

        /// <summary>
        /// Fills stringWidth and stringHeight with the formatted casework width and height, and
        /// returns the length unit symbol, or an empty string when no unit is read. In the family
        /// branches a missing parameter yields "0".
        /// </summary>
        public static string GetNameDimensions(Element? element, ref string stringWidth, ref string stringHeight)
        {
            string unitSymbol = "";

            // For a type, symbol is the element itself, so both sources below read the same
            // parameters. For an instance, symbol is its type.
            FamilySymbol? symbol = null;
            if (element is FamilySymbol)
            {
                symbol = element as FamilySymbol;
            }
            if (element is FamilyInstance)
            {
                symbol = (element as FamilyInstance).Symbol;
            }
            if (symbol != null)
            {
                var param2 = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_WIDTH);
                var paramT2 = ParameterUtilsAc.GetParameter(symbol, BuiltInParameter.CASEWORK_WIDTH);
                // A missing or zero instance width means the type carries the size, so width,
                // height and unit all come from the type. For example, an instance width of 0 with
                // a type width of 2 takes the type's strings.
                if (DoubleUtilities.IsDoublesEqual(param2?.AsDouble() ?? 0, 0))
                {
                    if (paramT2 != null) unitSymbol = MyUnit.GetLenghtUnitsSymbol(paramT2.GetUnitTypeId());
                    stringWidth = paramT2?.AsValueString() ?? "0";
                    stringHeight = ParameterUtilsAc.GetParameter(symbol, BuiltInParameter.CASEWORK_HEIGHT)?.AsValueString() ?? "0";
                }
                else
                {
                    unitSymbol = MyUnit.GetLenghtUnitsSymbol(param2.GetUnitTypeId());
                    stringWidth = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_WIDTH)?.AsValueString() ?? "0";
                    stringHeight = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_HEIGHT)?.AsValueString() ?? "0";
                }
            }
            else
            {
                // Elements that are neither types nor instances are read directly. Here there is
                // no "0" fallback and no unit symbol is set.
                stringWidth = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_WIDTH).AsValueString();
                stringHeight = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_HEIGHT).AsValueString();
            }
            return unitSymbol;
        }

        /// <summary>
        /// Makes the same choice as GetNameDimensions without returning a unit symbol. The choice
        /// rests on the formatted width string rather than its numeric value.
        /// </summary>
        public static void GetNameDimensions1(Element? element, ref string stringWidth, ref string stringHeight)
        {

            FamilySymbol? symbol = null;
            if (element is FamilySymbol)
            {
                symbol = element as FamilySymbol;
            }
            if (element is FamilyInstance)
            {
                symbol = (element as FamilyInstance).Symbol;
            }
            if (symbol != null)
            {
                var paramW = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_WIDTH)?.AsDouble();
                var paramH = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_HEIGHT)?.AsDouble();
                var paramTW = ParameterUtilsAc.GetParameter(symbol, BuiltInParameter.CASEWORK_WIDTH)?.AsDouble();
                var paramTH = ParameterUtilsAc.GetParameter(symbol, BuiltInParameter.CASEWORK_HEIGHT)?.AsDouble();

                string sh = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_WIDTH)?.AsValueString() ?? "0";
                string sH = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_HEIGHT)?.AsValueString() ?? "0";
                string tsh = ParameterUtilsAc.GetParameter(symbol, BuiltInParameter.CASEWORK_WIDTH)?.AsValueString() ?? "0";
                string tsH = ParameterUtilsAc.GetParameter(symbol, BuiltInParameter.CASEWORK_HEIGHT)?.AsValueString() ?? "0";

                // The literal forms cover both dot and comma decimal separators. An instance width
                // shown as "0,0" or "0" selects the type's strings, while anything else, such as
                // "600", keeps the instance's. Height always follows the source chosen for width,
                // even when that height is zero.
                if ((sh != "0.0" && sh != "0,0" && sh != "0"))
                {
                    stringWidth = sh;
                    stringHeight = sH;
                }
                else
                {
                    stringWidth = tsh;
                    stringHeight = tsH;   
                }
            }
            else
            {
                stringWidth = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_WIDTH).AsValueString();
                stringHeight = ParameterUtilsAc.GetParameter(element, BuiltInParameter.CASEWORK_HEIGHT).AsValueString();
            }
        }     
    }
}
