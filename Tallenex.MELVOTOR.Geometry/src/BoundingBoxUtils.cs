using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    /// <summary>
    /// Returns null instead of throwing for any failure, so callers must check the result for null.
    /// </summary>
    public static class BoundingBoxUtils
    {
        public static XYZ GetBoundingBoxMidPoint(BoundingBoxXYZ oBoundingBoxXYZ)
        {
            try
            {
                if (oBoundingBoxXYZ == null)
                {
                    return null;
                }
                // Averages the corners, e.g. Min (0,0,0) and Max (4,2,6) give (2,1,3).
                return (oBoundingBoxXYZ.Min + oBoundingBoxXYZ.Max) / 2;

            }
            catch (System.Exception)
            {
            }
            return null;
        }

        public static XYZ GetBoundingBoxMidPoint(Element element)
        {
            try
            {
                // Null view asks for the model bounding box.
                return GetBoundingBoxMidPoint(element.get_BoundingBox(null));
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        public static BoundingBoxXYZ GetBoundingBox(Element element, View view)
        {
            return element.get_BoundingBox(view);
        }

        public static Outline GetOutline(this BoundingBoxXYZ box)
        {
            return new Outline(box.Min, box.Max);
        }

        /// <summary>
        /// The box from the point up by the distance.
        /// </summary>
        public static Outline GetOutline(XYZ point, double distanceUp)
        {
            return new Outline(point, point + XYZ.BasisZ * distanceUp);
        }

        /// <summary>
        /// The box with the two points as opposite corners.
        /// </summary>
        public static Outline GetOutline(Document document, XYZ point0, XYZ point1)
        {
            return new Outline(PointUtils.GetXYZMin(point0, point1), PointUtils.GetXYZMax(point0, point1));
        }

        /// <summary>
        /// The lowest and highest corners of the box the two points span.
        /// </summary>
        public static void ArrangePoints4Outline(Autodesk.Revit.ApplicationServices.Application application, XYZ point0, XYZ point1, out XYZ min, out XYZ max)
        {
            min = PointUtils.GetXYZMin(point0, point1);
            max = PointUtils.GetXYZMax(point0, point1);
        }

        /// <summary>
        /// Makes min the lowest and max the highest corner of the box they span.
        /// </summary>
        public static void FixBBoxMinMax(ref XYZ min, ref XYZ max)
        {
            XYZ low = PointUtils.GetXYZMin(min, max);
            max = PointUtils.GetXYZMax(min, max);
            min = low;
        }

        /// <summary>
        /// Grows the box by the distance on every side.
        /// </summary>
        public static void Expand3(this BoundingBoxXYZ box, double distance)
        {
            XYZ grow = new XYZ(distance, distance, distance);
            box.Min -= grow;
            box.Max += grow;
        }
    }
}
