using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Solids made to search the model with.
    /// </summary>
    public static class SolidUtilities
    {
        /// <summary>
        /// An upright cylinder (a 16-sided prism) of the radius and height, its axis through the
        /// point's plan position, its base at the elevation; moved by the transform when given.
        /// </summary>
        public static Solid CreateCylinder(Document document, XYZ point, double radius, double baseElevation, double height, Transform transform)
        {
            XYZ centre = new XYZ(point.X, point.Y, baseElevation);
            XYZ up = XYZ.BasisZ;
            if (transform != null)
            {
                centre = transform.OfPoint(centre);
                up = transform.OfVector(up);
            }
            XYZ x = Math.Abs(up.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(up).Normalize() : XYZ.BasisX;
            XYZ y = up.CrossProduct(x).Normalize();
            List<XYZ> corners = new List<XYZ>();
            for (int i = 0; i < 16; i++)
                corners.Add(centre + x * (radius * Math.Cos(i * Math.PI / 8)) + y * (radius * Math.Sin(i * Math.PI / 8)));
            CurveLoop loop = new CurveLoop();
            for (int i = 0; i < corners.Count; i++)
                loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % corners.Count]));
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, up, height);
        }
    }
}
