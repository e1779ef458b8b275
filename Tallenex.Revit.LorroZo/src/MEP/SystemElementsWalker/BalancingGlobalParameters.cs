/*
 * Gathers parameter names as public static strings so other code shares one spelling for each.
 */
namespace Tallenex.Revit.LorroZo.MEP.SystemElementsWalker
{
    public class BalancingGlobalParameters
    {
        /// <summary>
        /// Static and writable rather than const, so reassigning one changes it for all later
        /// readers.
        /// </summary>
        public static string PressureDropB_ParameterName = "Pressure Drop B";
        public static string Balanced_ParameterName = "Balanced";
        public static string CenterRadius_ParameterName = "Center Radius";
        public static string NominalDiameter_ParameterName = "Nominal Diameter";
        public static string PressureDrop_ParameterName = "Pressure Drop";

        public BalancingGlobalParameters()
        {
        }
    }
}
