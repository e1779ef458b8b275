/*
 * Lets Revit lines serve as keys in hashed collections, deciding equality with
 * LineUtils.AreLinesEqual and hashing on the text of both endpoints.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RaldaLia.Geometry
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
            // Reached only when reading an endpoint throws; the line's own hash is used instead.
            return obj.GetHashCode();
        }
    }
}
