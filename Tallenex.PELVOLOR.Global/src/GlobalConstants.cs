namespace Tallenex.PELVOLOR.Global
{
    /// <summary>
    /// These are const, so their values are copied into each calling assembly; changing one means
    /// rebuilding those assemblies too.
    /// </summary>
    public class GlobalConstants
    {
        //PELVOLOR 스타일 바에 표시될 C#과 Revit 파라미터 이름 초기화
        public const string ParameterName_Slope = "Slope";
        /// <summary>
        /// Parameters are looked up by these strings, so keep spelling and spacing exactly as
        /// written.
        /// </summary>
        public const string ParameterName_FM_SortMark = "FM SortMark";
        public const string ParameterName_FM_SC_Height_Parameter_Name = "FM SC Height Parameter Name";
        public const string ParameterName_FM_SC_Width_Parameter_Name = "FM SC Width Parameter Name";

        //Param Fetch: PELVOLOR 스타일 바에서 조회조정에 사용 되는 리비트 파라미터 이름 초기화 
        public const string FACE_OFFSET = "Face Offset";

    }
}
