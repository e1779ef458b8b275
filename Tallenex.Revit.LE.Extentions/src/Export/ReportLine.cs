namespace Tallenex.Revit.LE.Extentions.Export
{
    /// <summary>
    /// The total amount of one keynote's job in the cost report.
    /// </summary>
    public class ReportLine
    {
        public string Keynote;
        public double Amount;
    }
}
