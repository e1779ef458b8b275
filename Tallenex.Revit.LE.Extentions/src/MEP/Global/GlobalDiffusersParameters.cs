/*
 * Exposes the chart reader configuration name as one writable static string.
 */
namespace Tallenex.Revit.LE.Extentions.MEP.Global
{
    public static class GlobalDiffusersParameters
    {
        public static string chartReaderConfiguration = "T4R_ChartReaderConfiguration";

    }
}
