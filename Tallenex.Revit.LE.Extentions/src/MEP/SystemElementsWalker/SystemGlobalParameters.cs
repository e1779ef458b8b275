/*
 * Holds names shared by system traversal and balancing code: captions and parameter names looked
 * up through Localization, fixed parameter names and a data file name. A helper writes a
 * design-point value to an element's Yes/No parameter found by its localized name.
 */
namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
    using Autodesk.Revit.DB;

    using Tallenex.Mui;

    public class SystemGlobalParameters
    {
        /// <summary>
        /// Static initializers run once, on first use of the class, so these values follow the
        /// localization active then; the fields are public and not readonly, so any caller can
        /// reassign them.
        /// </summary>
        public static string treeParentNodeName = Localization.GetString("globalCaptionBalancing");
        public static string supplyDirection = Localization.GetString("globalCaptionSupply");
        public static string returnDirection = Localization.GetString("globalCaptionReturn");
        public static string ZALTEZAElementHid_ParameterName = "AGAElementHid";
        public static string ZALTEZAElementHIDParameters_ParameterName = "AGAElementHIDParameters";
        public static string Mark_ParameterName = Localization.GetString("globalCaptionMark");
        public static string SelectedParametersRadiatorsDataFile = "SM_SP.xml";
        public static string Balanced_ParameterName = Localization.GetString("globalCaptionBalanced");
        public static string PressureDropB_ParameterName = Localization.GetString("parameterNamePressureDropB");
        public static string PressureDropR_ParameterName = Localization.GetString("parameterNamePressureDropR");
        public static string PressureDropV_ParameterName = Localization.GetString("parameterNamePressureDropV");
        public static string PressureDrop_ParameterName = Localization.GetString("parameterNamePressureDrop");
        public static string CenterRadius_ParameterName = Localization.GetString("parameterNameCenterRadius");
        public static string NominalDiameter_ParameterName = Localization.GetString("parameterNameNominalDiameter");
        public static string DesignPoint_ParameterName = Localization.GetString("DesignPoint_ParameterName");

        /// <summary>
        /// Returns true only after setting a parameter that exists, is Yes/No and is writable; a
        /// missing, wrongly typed or read-only parameter, or any exception, gives false.
        /// </summary>
        public static bool SetDesignParameterForElement(Element e, int value)
        {
            try
            {
                Parameter parameter = e.get_Parameter(DesignPoint_ParameterName);
                if (parameter != null && parameter.Definition.ParameterType == ParameterType.YesNo && !parameter.IsReadOnly)
                {
                    // Yes/No parameters store integers, so value is expected as 0 for no or 1 for
                    // yes. Revit throws if no transaction is open, and that case falls to the
                    // catch.
                    parameter.Set(value);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
