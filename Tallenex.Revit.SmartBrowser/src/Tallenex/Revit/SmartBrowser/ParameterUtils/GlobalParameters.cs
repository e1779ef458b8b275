using System;
using System.IO;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>
    /// Names shared by the catalogue and its search. The search types and conditions are the
    /// localized texts the browser puts in its search boxes (CommonFunctions.PopulateSearchFields),
    /// so a choice made there is recognized here in any language. The template copy's path is the
    /// older ReadParameters' one: in the user's application data folder.
    /// </summary>
    public static class GlobalParameters
    {
        public static string FamilyName => Localization.GetString("comboBoxItemSearchFamilyName");
        public static string FamilyType => Localization.GetString("comboBoxItemSearchFamilyType");
        public static string ParameterName => Localization.GetString("comboBoxItemSearchParameterName");
        public static string ElementPrice => Localization.GetString("comboBoxItemSearchPrice");
        public static string VersionValue => Localization.GetString("columnHeaderVersion");

        public static string equals => Localization.GetString("comboBoxItemSearchEquals");
        public static string doesNotEqual => Localization.GetString("comboBoxItemSearchDoesNotEqual");
        public static string isGreaterThan => Localization.GetString("comboBoxItemSearchIsGreaterThan");
        public static string isGreaterThanOrEqualsTo => Localization.GetString("comboBoxItemSearchIsGreaterThanOrEqualsTo");
        public static string isLessThan => Localization.GetString("comboBoxItemSearchIsLessThan");
        public static string isLessThanOrEqualsTo => Localization.GetString("comboBoxItemSearchIsLessThanOrEqualsTo");
        public static string contains => Localization.GetString("comboBoxItemSearchContains");
        public static string doesNotContain => Localization.GetString("comboBoxItemSearchDoesNotContain");
        public static string beginsWith => Localization.GetString("comboBoxItemSearchBeginsWith");
        public static string doesNotBeginWith => Localization.GetString("comboBoxItemSearchDoesNotBeginWith");
        public static string endsWith => Localization.GetString("comboBoxItemSearchEndsWith");
        public static string doesNotEndWith => Localization.GetString("comboBoxItemSearchDoesNotEndWith");

        public static string templateName = "tmpForLoading.rvt";
        public static string fullPathTemplateToCopy = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), templateName);

        /// <summary>The project document the families are loaded through, shipped beside the add-in.</summary>
        public static string rfaTemplatePath = Path.Combine(Path.GetDirectoryName(typeof(GlobalParameters).Assembly.Location), templateName);
        /// <summary>The log of reading family parameters.</summary>
        public static string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LOGreadParameter.txt");

        /// <summary>The root node of the library tree.</summary>
        public static string treeRootFamilies = "Families";

        /// <summary>The parameters that stamp an updated family.</summary>
        public static string Version_ParameterName = "Version";
        public static string Version_ParameterValue = "1";
        public static string UpdateDate_ParameterName = "UpdateDate";

        /// <summary>The product groups of the product tabs.</summary>
        public static string AllCategories = "All categories";
        public static string SmartModelling = "Smart Modelling";
        public static string FastDocumentation = "Fast Documentation";
        public static string BimTreeManager = "BIM Tree Manager";
        public static string MEPEngineeringPro = "MEP Engineering Pro";
        public static string SmartBrowserPro = "Smart Browser Pro";
        public static string CutOpeningPro = "Cut Opening Pro";
        public static string SustainableDesign = "Sustainable Design";
        public static string WoodFraming = "Wood Framing";

        /// <summary>The columns of a subcategory table file (its header line names them, each
        /// written as name##caption).</summary>
        public static string txtCategoryName = "CategoryName";
        public static string txtSubCategoryName = "SubCategoryName";
        public static string txtLineWeight = "LineWeight";
        public static string txtIsCuttable = "IsCuttable";
        public static string txtLineWeightForCut = "LineWeightForCut";
        public static string txtLineColor = "LineColor";
        public static string txtMaterial = "Material";
        public static string txtSelected = "Selected";
        public static string Selected_ColumnHeaderName = txtSelected;

        private const string GlobalCaptionPrefix = "globalCaption";

        /// <summary>The plain name of a column (the part before "##").</summary>
        public static string GetColumnName(string columnName)
        {
            int i = columnName.IndexOf("##", StringComparison.Ordinal);
            return i < 0 ? columnName : columnName.Substring(0, i);
        }

        /// <summary>The caption text code of a column: "globalCaption" and its plain name.</summary>
        public static string GetGlobalCaptionName(string columnName)
        {
            return GlobalCaptionPrefix + GetColumnName(columnName);
        }

        /// <summary>The column name of a caption text code ("globalCaptionSelected" gives "Selected").</summary>
        public static string GettxtName(string mlCode)
        {
            return mlCode.StartsWith(GlobalCaptionPrefix, StringComparison.Ordinal) ? mlCode.Substring(GlobalCaptionPrefix.Length) : mlCode;
        }
    }
}
