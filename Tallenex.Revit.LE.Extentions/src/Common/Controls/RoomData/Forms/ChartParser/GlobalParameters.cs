/*
 * Holds parameter names as static strings in one shared class, so other code can read each name
 * from a single field instead of repeating the text.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    
    /// <summary>
    /// These fields are static but neither const nor readonly, so an assignment anywhere replaces
    /// that name for every later reader in the process.
    /// </summary>
    public static class GlobalParameters
    {
        public static string ALParameterName = "Al";
        public static string BLParameterName = "Bl";
        /// <summary>
        /// The values keep their exact case, so a and b are lowercase while Al and Bl begin with a
        /// capital.
        /// </summary>
        public static string AParameterName = "a";
        public static string BParameterName = "b";
        public static string BFormulaParameterName = "b_formula";
        public static string ductWidthParameterName = "Duct Width";
        public static string PressureHelpParameterName = "Pressure Help";
        public static string LengthHelpParameterName = "Length Help";
        public static string FlowHelpParameterName = "Flow Help";
        public static string AirFlowParameterName = "Air Flow";
        public static string AirPreassureDrop = "Air Pressure Drop";
        public static string chartInformationFamilyDocParametrName = "ChartReader_XML";
        public static string chartInformationFileName = "xmlFileName";
    }
}
