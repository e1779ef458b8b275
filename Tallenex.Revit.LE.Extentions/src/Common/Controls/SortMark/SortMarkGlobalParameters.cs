/*
 * Holds the shared parameter group name "SortMark" in a mutable static field.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark
{
    public static class SortMarkGlobalParameters
    {
        public static string SortMarkSharedParameterGroup = "SortMark";
    }
}
