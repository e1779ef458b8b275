/*
 * Holds parameter name strings as static fields, the Revit built-in parameter for a zone heating
 * set point, and a bit-valued enum; there is no logic here.
 */
using Autodesk.Revit.DB;
namespace Tallenex.Revit.LE.Extentions.Common
{
    public class EnergyParametersConstants
    {
        /// <summary>
        /// These public static fields are not readonly, so any code can reassign a name for the
        /// whole process.
        /// </summary>
        public static string MechaninisVedinimas_ParameterName = "Mechaninis vėdinimas";
        public static string IsPagalbine_ParameterName = "Pagalbinė patalpa";
        private static string BuildingFunctionParamName = "Pastato paskirtis";
        public static string RoomTypeParamName = "Patalpos Tipas";
        public static string Rekuperacija_ParameterName = "Rekuperacija";
        public static string IsHeated1_ParameterName = "Šildoma Patalpa";
        public static string IsHeated_ParameterName = "Šilta patalpa";

        private static string internalTemperatureWinter = "Teta_i_w";
        public static string Teta_it_ParameterName = "θit";
        public static BuiltInParameter Teta_itBuiltInParameter = BuiltInParameter.ZONE_HEATING_SET_POINT;
        private string _buildingType = string.Empty;

        /// <summary>
        /// Values are distinct powers of two so they can be OR-ed, e.g. Area | Length = 5; without
        /// a Flags attribute such a combination prints as 5.
        /// </summary>
        public enum ConductivityType2
        {
            Area = 1,
            Perimeter = 2,
            Length = 4,
            Height = 8
        }
    }
}
