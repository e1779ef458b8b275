/*
 * Holds shared names for the classification reader: library folder names, classification file
 * names, column and parameter names, and captions. The localized captions and the Revit parameter
 * labels are computed in static initializers. They are therefore read once, when the class is
 * first used, and keep those values afterwards.
 */
using System.Text;
using Tallenex.Mui;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions;

namespace Tallenex.Revit.LE.Extentions.UniformatClasificationReader
{
    public class GlobalParameters
    {
        public static string directory_MetricLibrary = "Metric Library";
        public static string directory_ImperialLibrary = "Imperial Library";
        public static string File_uniformatClassification = "UniformatClassifications.txt";
        public static string File_omniClassClassification = "OmniClassTaxonomy.txt";
        public static string File_CunecoClassificationFileName = "CunecoCssClassifications.xml";
        public static string File_CunecoClassificationFileNameTMP = "tmpCunecoCssClassifications.xml";
        public static string File_CCSSpaceFunctionClassification = "CCSSpaceFunctionClassification.xml";
        /// <summary>
        /// Resolved through Localization at type initialization, so a later change of UI language
        /// does not update this value.
        /// </summary>
        public static string column_ID = Localization.GetString("globalCaptionId");
        public static string column_MakeVisibleParamStartingString = "CCS";
        public static string column_CCSSpaceClassCode = "CCSSpaceClassCode";
        public static string column_CCSSpaceClassDescription = "CCSSpaceClassDescription";
        public static string column_CCSMainClassCode = "CCSMainClassCode";
        public static string column_CCSSpaceMainClassDescription = "CCSSpaceMainClassDescription";
        public static string column_CCSClassCodeAndDescription = "CCSClassCodeAndDescription";
        public static string column_CCSSubClassCodeAndDescription = "CCSSubClassCodeAndDescription";
        public static string column_GUID = "AGAGUID";
        /// <summary>
        /// LabelUtils returns the display label Revit uses for the category parameter, so the
        /// column name follows the language Revit is running in.
        /// </summary>
        public static string Column_Category = LabelUtils.GetLabelFor(BuiltInParameter.ELEM_CATEGORY_PARAM);
        public static string Column_Code = Localization.GetString("columnNameCode");
        /// <summary>
        /// Takes its label from a built-in parameter given by its raw numeric value rather than by
        /// enum name.
        /// </summary>
        public static string Column_Title = LabelUtils.GetLabelFor((BuiltInParameter)(-1005325));
        public static string All_CategoryName = Localization.GetString("globalCaptionAll");

        /// <summary>
        /// Substitutes the level number into placeholder {0} of levelTitle, so "Level {0}" with 2
        /// gives "Level 2". A title without a placeholder comes back unchanged, and a malformed
        /// format string makes string.Format throw.
        /// </summary>
        public static string GetLevelNameTitle(string levelTitle, int i)
        {
            return string.Format(levelTitle, i.ToString());
        }

    }
}
