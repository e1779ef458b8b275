/*
 * Sets the Culture of three resource holders from Localization.Language and turns literal
 * backslash-n markers into line breaks.
 */
using System.Globalization;

using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Resources.ML
{
    public class ML
    {
        public static void Init_Ifc()
        {
            // Each Init_ call reads Localization.Language only when it runs, so it takes effect
            // only after that language is set.
            Ifc.Culture = new CultureInfo(Localization.Language);
        }

        public static void Init_AreasCalculator()
        {
            AreasCalculator.Culture = new CultureInfo(Localization.Language);
        }

        public static void Init_HangersManager()
        {
            HangersManager.Culture = new CultureInfo(Localization.Language);
        }

        /// <summary>
        /// Example: the text A\nB becomes A, Environment.NewLine, B; a null defaultValue throws.
        /// </summary>
        public static string GetString(string defaultValue)
        {
            // Replace special Controls that user can use in the ML file:

            return defaultValue.Replace(@"\n", System.Environment.NewLine);
        }
    }
}
