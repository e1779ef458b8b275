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
    }
}
