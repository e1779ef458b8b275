/*
 * Public static names of element parameters, plus the integer value for Balanced, kept in one
 * place so other code can look them up by name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Tallenex.Gui;

namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
    public class BalancingGlobalParameters
    {
        public static string PressureDropB_ParameterName = "Pressure Drop B";
        public static string Balanced_ParameterName = "Balanced";
        /// <summary>
        /// Balanced is compared as an integer, with 1 standing for true.
        /// </summary>
        public static int Balanced_ParameterTrue = 1;
        public static string CenterRadius_ParameterName = "Center Radius";
        public static string NominalDiameter_ParameterName = "Nominal Diameter";
        public static string PressureDrop_ParameterName = "Pressure Drop";
    }
}
