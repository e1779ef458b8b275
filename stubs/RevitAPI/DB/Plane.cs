// Stand-in for the CAD host's API type Plane.
namespace Autodesk.Revit.DB
{
    /// <summary>An infinite plane through its origin, spanned by XVec and YVec.</summary>
    public class Plane : GeometryObject
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec)
        {
            Origin = origin;
            XVec = xVec.Normalize();
            YVec = yVec.Normalize();
            Normal = XVec.CrossProduct(YVec).Normalize();
        }

        /// <summary>Older API: the plane through the origin with the normal.</summary>
        public Plane(XYZ normal, XYZ origin)
        {
            Plane plane = CreateByNormalAndOrigin(normal, origin);
            Origin = plane.Origin;
            XVec = plane.XVec;
            YVec = plane.YVec;
            Normal = plane.Normal;
        }

        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
        public XYZ Normal { get; }

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) => new Plane(origin, basisX, basisY);

        /// <summary>The in-plane axes are any two perpendicular to the normal.</summary>
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ x = System.Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n) : XYZ.BasisX.CrossProduct(n);
            return new Plane(origin, x, n.CrossProduct(x.Normalize()));
        }

        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3)
        {
            XYZ x = point2 - point1;
            XYZ n = x.CrossProduct(point3 - point1);
            return new Plane(point1, x, n.CrossProduct(x));
        }
    }
}
