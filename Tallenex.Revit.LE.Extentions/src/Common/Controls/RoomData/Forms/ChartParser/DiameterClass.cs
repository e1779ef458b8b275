/*
 * Holds the parameter-name strings shared by the chart-reading code, plus a data holder for one
 * diameter entry with its A and B values, diameter, family type and three points.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    /// <summary>
    /// All the names are public static fields that are not readonly, so any code can reassign them
    /// for the whole process.
    /// </summary>
    public static class GlobalParameters
    {
        public static string ALParameterName = "Al";
        public static string BLParameterName = "Bl";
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

    /// <summary>
    /// Has only public fields and an empty constructor, so every member starts at its default: zero
    /// for the numbers and null for familyType.
    /// </summary>
    public class DiameterClass
    {
        public double A, B;

        public double diameter;

        public FamilyType familyType;

        public MyPoint xyPoint;

        public MyPoint logPoint;

        public MyPoint dbPoint;

        public DiameterClass()
        {

        }
    }
}
