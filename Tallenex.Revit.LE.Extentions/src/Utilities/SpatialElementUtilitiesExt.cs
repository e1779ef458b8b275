using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Sizes of rooms and spaces.
    /// </summary>
    public static class SpatialElementUtilitiesExt
    {
        /// <summary>
        /// The height the room or space is bounded to (its box's height); -1 when it has no box.
        /// </summary>
        public static double GetBoundedSpatialElementHeight(SpatialElement spatialElement)
        {
            BoundingBoxXYZ box = spatialElement?.get_BoundingBox(null);
            return box == null ? -1 : box.Max.Z - box.Min.Z;
        }
    }
}
