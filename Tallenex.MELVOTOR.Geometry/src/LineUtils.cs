using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class LineUtils
    {
        public static XYZ GetEndPoint(Line line, int index)
        {
            return CurveUtils.GetEndPoint(line, index);
        }

        public static Line NewLineBound(XYZ start, XYZ end)
        {
            return Line.CreateBound(start, end);
        }

        public static Line NewLineUnbound(XYZ origin, XYZ direction)
        {
            return Line.CreateUnbound(origin, direction);
        }

        /// <summary>
        /// A bound line from point to end, or an unbound one from point towards end.
        /// </summary>
        public static Line NewLine(XYZ point, XYZ end, bool bound)
        {
            return bound ? NewLineBound(point, end) : NewLineUnbound(point, end - point);
        }

        public static XYZ GetLineMiddle(Line line)
        {
            return PointUtils.GetMiddlePoint(line.GetEndPoint(0), line.GetEndPoint(1));
        }

        /// <summary>
        /// The line's plan projection at the height of its start.
        /// </summary>
        public static Line GetHorizontalLineFromStartPoint(Line line)
        {
            XYZ start = line.GetEndPoint(0);
            return NewLineBound(start, line.GetEndPoint(1).GetXYZWithZ(start.Z));
        }

        /// <summary>
        /// The line made longer by the lengths beyond its start and its end (negative lengths
        /// shorten it).
        /// </summary>
        public static Line LengthenLine(Line line, double atStart, double atEnd)
        {
            XYZ start = line.GetEndPoint(0), end = line.GetEndPoint(1);
            XYZ direction = (end - start).Normalize();
            return NewLineBound(start - direction * atStart, end + direction * atEnd);
        }

        public static Line MakeLineUnbound(this Line line)
        {
            return NewLineUnbound(line.GetEndPoint(0), line.Direction);
        }

        /// <summary>
        /// The same segment, drawn either way (ends within 0.001).
        /// </summary>
        public static bool AreLinesEqual(Line line1, Line line2)
        {
            try
            {
                return CurveUtils.IsCurvesEqualAnyDirection(line1, line2, 0.001);
            }
            catch (System.Exception)
            {
            }
            return false;
        }
    }
}
