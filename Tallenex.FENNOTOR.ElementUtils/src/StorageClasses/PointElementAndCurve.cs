/*
 * Holds a point together with the curve and element it relates to, plus a separate
 * RecalulatedPoint field that both constructors leave null. ConvertToList wraps bare points as
 * records.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class PointElementAndCurve
    {
        public XYZ Point;
        public Curve oCurve;
        public Element Element;

        public XYZ RecalulatedPoint;

        public PointElementAndCurve() { }

        public PointElementAndCurve(XYZ point, Curve curve, Element element)
        {
            Point    = point;
            oCurve   = curve;
            Element  = element;            
        }

        /// <summary>
        /// Returns null, not an empty list, for a null or empty input or any exception. Each record
        /// it builds has a null curve and a null element.
        /// </summary>
        public static List<PointElementAndCurve> ConvertToList(List<XYZ> points)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(points))
                {
                    List<PointElementAndCurve> pointsAndElement = new List<PointElementAndCurve>();
                    points.ForEach(p => { pointsAndElement.Add(new PointElementAndCurve(p, null, null)); });
                    return pointsAndElement;
                }
            }
            catch { }
            return null;
        }
    }
}
