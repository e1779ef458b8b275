namespace Tallenex.Revit.LE.Extentions.IFC
{
    /// <summary>
    /// The Model values (separated by ';') of the pipe and duct types that take the imported
    /// objects of each cross-section; by default the names of the host's system families.
    /// </summary>
    public class IfcShapeNames
    {
        public static string RectangularDuct = "Rectangular Duct";
        public static string RoundDuct = "Round Duct";
        public static string OvalDuct = "Oval Duct";
        public static string PipeTypes = "Pipe Types";
    }
}
