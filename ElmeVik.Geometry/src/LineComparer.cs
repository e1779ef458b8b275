/*
 * Compares Revit lines with LineUtils.AreLinesEqual and hashes each by the text of its two end
 * points.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Tallenex.MELVOTOR.Geometry;

namespace ElmeVik.Geometry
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
            catch
            {

            }
            // If reading either end point throws, the line's own hash code is used instead.
            return obj.GetHashCode();
        }
    }
}
