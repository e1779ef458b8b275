/*
 * Holds names of Revit parameters used in energy data as static strings, and a bit-valued enum.
 */
namespace Tallenex.Revit.LorroZo.Common
{
    public class EnergyParametersConstants
    {
        private string _buildingType = string.Empty;

        public EnergyParametersConstants()
        {
        }

        /// <summary>
        /// The values are distinct powers of two, so they can be combined bitwise. For example,
        /// Area | Height is 9.
        /// </summary>
        public enum ConductivityType2
        {
            Area = 1,
            Perimeter = 2,
            Length = 4,
            Height = 8
        }



        public static string MechaninisVedinimas_ParameterName = "Mechaninis vėdinimas";
        public static string IsPagalbine_ParameterName = "Pagalbinė patalpa";

        private static string BuildingFunctionParamName = "Pastato paskirtis";

        public static string RoomTypeParamName = "Patalpos Tipas";

        public static string Rekuperacija_ParameterName = "Rekuperacija";
        public static string IsHeated1_ParameterName = "Šildoma Patalpa";
        public static string IsHeated_ParameterName = "Šilta patalpa";

        private static string internalTemperatureWinter = "Teta_i_w";
        public static string Teta_it_ParameterName = "θit";
    }
}
