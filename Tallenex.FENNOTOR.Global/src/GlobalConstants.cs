/*
 * Keeps parameter name strings, such as slope, sort mark and face offset, as shared constants.
 */
namespace Tallenex.FENNOTOR.Global
{
    public class GlobalConstants
    {
        /// <summary>
        /// Constant values are compiled into each caller, so changing one means rebuilding the code
        /// that uses it.
        /// </summary>
        public const string ParameterName_Slope = "Slope";
        public const string ParameterName_FM_SortMark = "FM SortMark";
        public const string ParameterName_FM_SC_Height_Parameter_Name = "FM SC Height Parameter Name";
        public const string ParameterName_FM_SC_Width_Parameter_Name = "FM SC Width Parameter Name";
        public const string FACE_OFFSET = "Face Offset";
    }
}
