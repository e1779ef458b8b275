/*
 * Holds the names of parameters used in balancing. They are public static fields, not const or
 * readonly, so any code can read them or reassign them at run time.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.MEP.CompleteSystemElementsWalker
{
    public class BalancingGlobalParameters
    {
        public static string PressureDropB_ParameterName = "Pressure Drop B";
        public static string Balanced_ParameterName = "Balanced";
        public static string CenterRadius_ParameterName = "Center Radius";
        public static string NominalDiameter_ParameterName = "Nominal Diameter";
        public static string PressureDrop_ParameterName = "Pressure Drop";
    }
}
