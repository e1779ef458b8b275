using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry.Extensions
{
    public static class XYZExtensions
    {
        /// <summary>
        /// The plane through the point with the normal.
        /// </summary>
        public static Plane NewPlane(this XYZ origin, XYZ normal)
        {
            return PlaneUtils.NewPlane(normal, origin);
        }
    }
}
