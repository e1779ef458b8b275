using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    /// <summary>
    /// Returns null instead of throwing for any failure, so callers must check the result for null.
    /// </summary>
    public class BoundingBoxUtils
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

    }
}
