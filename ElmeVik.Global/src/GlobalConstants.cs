/*
 * Holds parameter name strings as const fields; C# copies these values into each referencing
 * assembly, so changes need those assemblies rebuilt.
 */
namespace ElmeVik.Global
{
    public class GlobalConstants
    {
        public const string ParameterName_Slope = "Slope";

        public const string ParameterName_FM_SortMark = "FM SortMark";

        public const string ParameterName_FM_SC_Height_Parameter_Name = "FM SC Height Parameter Name";
        public const string ParameterName_FM_SC_Width_Parameter_Name = "FM SC Width Parameter Name";

        public const string FACE_OFFSET = "Face Offset";
    }
}
