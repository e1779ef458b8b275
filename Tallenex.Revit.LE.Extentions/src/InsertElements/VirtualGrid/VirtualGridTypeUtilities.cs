/*
 * Decides whether a placement-grid family symbol is a supply, return or sprinkler grid by
 * comparing its text parameters with fixed values, which GlobalParametersVG holds along with other
 * parameter names. GetGridType tries its checks in a fixed order and falls back to Return. A
 * symbol lacking both parameters is therefore treated as a return grid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using System;
using System.Windows.Forms;
namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    public static class VirtualGridTypeUtilities
    {
        /// <summary>
        /// Get type of VirtualGrid
        /// </summary>
        /// <param name="gridFs">FamilySymbol of grid</param>
        /// <returns>VirtualGridType</returns>
        public static VirtualGridType GetGridType(FamilySymbol gridFs)
        {
            // A null symbol skips every check and yields Return.
            if (gridFs != null)
            {
                // Each check has its own try block, so an exception, such as one from a missing
                // parameter, skips only that check. The string comparisons are ordinal and
                // case-sensitive.
                try
                {
                    String classificationType = gridFs.get_Parameter(GlobalParametersVG.VirtualGridClassificationTypeParameter).AsString();
                    if (classificationType == GlobalParametersVG.VirtualGridSubComponentParameterValueSupply)
                    {
                        return VirtualGridType.Supply;
                    }
                }
                catch { }
                try
                {
                    String classificationType = gridFs.get_Parameter(GlobalParametersVG.VirtualGridClassificationTypeParameter).AsString();

                    if (classificationType == GlobalParametersVG.VirtualGridSubComponentParameterValueReturn)
                    {
                        return VirtualGridType.Return;
                    }
                }
                catch { }

                // Runs only after both classification checks, so a symbol classified as Supply is
                // reported as Supply even if its sub-component value is Sprinkler.
                try
                {
                    String name = gridFs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString();

                    if (name == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                    {
                        return VirtualGridType.Sprinkler;
                    }
                }
                catch { }
            }
            // Reached by a null symbol and by any symbol matching none of the three values.
            return VirtualGridType.Return;

        }





    }
    /// <summary>
    /// Global parmeters and strings for VirtualGrid
    /// </summary>
    public static class GlobalParametersVG
    {
        public const string schemaGroupingGUID = "AC2D1A6E-012E-487D-A751-B81D63F92ADC";
        public const string schemaGroupingName = "GroupingSchemaV01";
        public const string VirtualGridSchemaName = "PalcementGrid";
        public const string VirtualGridSchemaGuid = "580F22B8-8B8D-4C39-B7D4-88547D14CA57";
        /// <summary>
        /// Name of the text parameter whose value GetGridType compares with the Sprinkler value.
        /// </summary>
        public static string VirtualGridSubComponentParameter = "T4R_Placement_Object_Category";
        public static string VirtualGridSubComponentParameterValue = "Diffuser";
        public static int VirtualGridMaxXYCount = 15;

        public static string VirtualGridSubComponentParameterValueSprinkler = "Sprinkler";

        public static string VirtualGridSubComponentParameterValueReturn = "Return";

        public static string VirtualGridSubComponentParameterValueSupply = "Supply";

        public static string VirtualGridThrowParameter = "T4R_Placement_Object_Outter_Radius_Parameter";

        public static string VirtualGridThrowParameterDisplayName = "T4R_Placement_Object_Outter_Radius_Parameter_Name";

        public static string VirtualGridCalculatedThrowParameter = "T4R_Placement_Object_Inner_Radius_Parameter";

        public static string VirtualGridCalculatedThrowParameterDisplayName = "T4R_Placement_Object_Inner_Radius_Parameter_Name";


        /// <summary>
        /// Name of the text parameter whose value GetGridType compares with the Supply and Return
        /// values.
        /// </summary>
        public static string VirtualGridClassificationTypeParameter = "T4R_Placement_Object_System_Classification";

    }
}
