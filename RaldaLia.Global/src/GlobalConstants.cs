/*
 * Defines public string constants holding parameter names: slope, sort mark, height and width
 * parameter names, and face offset.
 */
namespace RaldaLia.Global
{
    public class GlobalConstants 
    {
        /// <summary>
        /// Being const, each value is baked into calling assemblies at compile time, so changing
        /// one needs those assemblies rebuilt.
        /// </summary>
        public const string ParameterName_Slope = "Slope";
        public const string ParameterName_FM_SortMark = "FM SortMark";
        public const string ParameterName_FM_SC_Height_Parameter_Name = "FM SC Height Parameter Name";
        public const string ParameterName_FM_SC_Width_Parameter_Name = "FM SC Width Parameter Name";
        public const string FACE_OFFSET = "Face Offset";
    }
}
