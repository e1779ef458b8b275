using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class PlaneUtils
    {
        public static Plane NewPlane(XYZ normal, XYZ origin)
        {
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }

        /// <summary>
        /// The plane through the point that holds both directions.
        /// </summary>
        public static Plane NewPlane(XYZ direction1, XYZ direction2, XYZ origin)
        {
            return Plane.CreateByNormalAndOrigin(direction1.CrossProduct(direction2), origin);
        }
    }
}
