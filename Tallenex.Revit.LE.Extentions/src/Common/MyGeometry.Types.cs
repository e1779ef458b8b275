/*
 * Nested MyGeometry types: enums whose first value, Undefined, is what a default-initialised field
 * holds, and ProceedLinesDataItem, which pairs a Revit Line with a Proceeded flag that starts
 * false.
 */
using Autodesk.Revit.DB;

using Line = Autodesk.Revit.DB.Line;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MyGeometry
    {
        public enum ElementGeometryType
        { 
            Undefined,
            Solid,
            Instance
        }

        public enum VectorDirection
        {
            Undefined,
            Right,
            Left
        }

        public partial class ProceedLinesData
        {
        }

        public class ProceedLinesDataItem
        {
            public Line Line;
            public bool Proceeded;
            public ProceedLinesDataItem(Line Line)
            {
                this.Line = Line;
                Proceeded = false;
            }
        }
    }
}
