/*
 * Stores a line as its two end points in XYZPoint form and can rebuild a Revit Line from them.
 */
using Tallenex.MELVOTOR.Geometry;
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class LinePoints
    {
        public XYZPoint P0;
        public XYZPoint P1;

        public LinePoints()
        {
        }

        /// <summary>
        /// Reads end points 0 and 1 of the curve, so any curve type gives the straight segment
        /// between its ends.
        /// </summary>
        public LinePoints(Curve line)
            : this(CurveUtils.GetEndPoint(line, 0), CurveUtils.GetEndPoint(line, 1))
        {
        }

        public LinePoints(XYZ p0, XYZ p1)
        {
            P0 = new XYZPoint(p0);
            P1 = new XYZPoint(p1);
        }

        /// <summary>
        /// Any exception while building the line, for example from unset points, gives null.
        /// </summary>
        public Line GetGeometryLine()
        {
            try
            {
                return LineUtils.NewLine(P0.XYZ, P1.XYZ, true);
            }
            catch { }

            return null;
        }
    }
}
