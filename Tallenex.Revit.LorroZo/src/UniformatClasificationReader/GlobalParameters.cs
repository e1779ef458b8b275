/*
 * Holds shared names for the classification reader: library folder names, classification file
 * names and column captions. Captions that come from Localization.GetString or
 * LabelUtils.GetLabelFor follow the current language and are fixed once the static fields
 * initialize before first use. The other values are literals, and every field is public and
 * writable.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;

namespace Tallenex.Revit.LorroZo.UniformatClasificationReader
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
        /// Resolved once through Localization, so a later language change does not update the
        /// caption.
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
        /// LabelUtils returns Revit's display name for the built-in parameter in the session
        /// language, not a fixed string.
        /// </summary>
        public static string Column_Category = LabelUtils.GetLabelFor(BuiltInParameter.ELEM_CATEGORY_PARAM);
        public static string Column_Code = Localization.GetString("columnNameCode");
        public static string Column_Title = LabelUtils.GetLabelFor(BuiltInParameter.UNIFORMAT_DESCRIPTION);
        public static string All_CategoryName = Localization.GetString("globalCaptionAll");

        /// <summary>
        /// Puts the number's text into the {0} placeholder, e.g. "Level {0}" with 2 gives "Level
        /// 2"; a title without a placeholder comes back unchanged.
        /// </summary>
        public static string GetLevelNameTitle(string levelTitle, int i)
        {
            return string.Format(levelTitle, i.ToString());
        }
    }
}
