/*
 * Equality comparer for Revit lines, so sets and dictionaries can use it: equality comes from
 * LineUtils.AreLinesEqual, and each hash joins the text of both end points.
 */
using Autodesk.Revit.DB;
using Tallenex.PELVOLOR.Pelvodor.Utilities;
using System.Collections.Generic;

namespace Tallenex.PELVOLOR.Geometry
{
    public class LineComparer : IEqualityComparer<Line>
    {
        public bool Equals(Line x, Line y)
        {
            return LineUtils.AreLinesEqual(x, y); 
        }

        public int GetHashCode(Line obj)
        {
            try
            {
                return (CurveUtils.GetEndPoint(obj, 0).ToString() + CurveUtils.GetEndPoint(obj, 1).ToString()).GetHashCode();
            }
            catch { }
            // Reached only when reading or formatting an end point throws; the hash then falls
            // back to the line object's own hash.
            return obj.GetHashCode();
        }
    }

}
