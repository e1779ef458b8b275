/*
 * Compares Revit lines via LineUtils.AreLinesEqual and hashes each by its two endpoints' text, for
 * hash-based collections.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace Tallenex.FENNOTOR.Geometry;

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
            return (CurveUtils.GetEndPoint(obj, 0).ToString() +
                    CurveUtils.GetEndPoint(obj, 1)).GetHashCode();
        }
        catch
        {
            // ignored
        }

        // Reached only if reading an endpoint throws; uses the Line object's own hash instead.
        return obj.GetHashCode();
    }
}
