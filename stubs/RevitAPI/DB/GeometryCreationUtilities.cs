// Stand-in for the CAD host's API type GeometryCreationUtilities.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class GeometryCreationUtilities
    {
        /// <summary>The profile swept along the direction by the distance: its volume and centre are
        /// computed, and for a profile of one loop of lines its flat faces are made.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            List<XYZ> points = profileLoops[0].Select(c => c.GetEndPoint(0)).ToList();
            XYZ centre = points.Aggregate(XYZ.Zero, (s, p) => s + p) / points.Count;
            Solid solid = new Solid(IFC.ExporterIFCUtils.ComputeAreaOfCurveLoops(profileLoops) * extrusionDist, centre + extrusionDir.Normalize() * (extrusionDist / 2));
            if (profileLoops.Count == 1 && profileLoops[0].All(c => c is Line))
            {
                // The loop is turned counter-clockwise about the direction; the base then faces
                // back, the top forward and each side outward.
                XYZ d = extrusionDir.Normalize() * extrusionDist, newell = XYZ.Zero;
                for (int i = 0; i < points.Count; i++)
                    newell += points[i].CrossProduct(points[(i + 1) % points.Count]);
                if (newell.DotProduct(d) < 0)
                    points.Reverse();
                List<List<XYZ>> faces = new List<List<XYZ>> { Enumerable.Reverse(points).ToList(), points.Select(p => p + d).ToList() };
                for (int i = 0; i < points.Count; i++)
                    faces.Add(new List<XYZ> { points[i], points[(i + 1) % points.Count], points[(i + 1) % points.Count] + d, points[i] + d });
                solid.AddFaces(faces);
            }
            return solid;
        }
            /// <summary>The profile (its outer loop) turned about the frame's Z axis from the start to the
        /// end angle: its volume (by Pappus' rule) and centre are computed, and the turned profile's
        /// outline is kept as edges (every 45 degrees and at the end), so its extent is known.</summary>
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle)
        {
            XYZ o = coordinateFrame.Origin, z = coordinateFrame.BasisZ.Normalize();
            List<XYZ> points = profileLoops[0].SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList();
            double area = 0;
            XYZ centre = XYZ.Zero, normal = XYZ.Zero;
            for (int i = 1; i + 1 < points.Count; i++)
                normal += (points[i] - points[0]).CrossProduct(points[i + 1] - points[0]);
            for (int i = 1; i + 1 < points.Count; i++)
            {
                double a = (points[i] - points[0]).CrossProduct(points[i + 1] - points[0]).DotProduct(normal.Normalize()) / 2;
                area += a;
                centre += (points[0] + points[i] + points[i + 1]) * (a / 3);
            }
            centre = centre / area;
            XYZ Turn(XYZ p, double angle)
            {
                XYZ v = p - o, along = z * v.DotProduct(z), across = v - along;
                return o + along + across * System.Math.Cos(angle) + z.CrossProduct(across) * System.Math.Sin(angle);
            }
            XYZ radial = centre - o - z * (centre - o).DotProduct(z);
            double sweep = endAngle - startAngle, mid = (startAngle + endAngle) / 2;
            double shrink = System.Math.Abs(sweep) < 1e-12 ? 1 : System.Math.Sin(sweep / 2) / (sweep / 2);
            Solid solid = new Solid(System.Math.Abs(area) * radial.GetLength() * System.Math.Abs(sweep), Turn(centre - radial + radial * shrink, mid));
            int steps = System.Math.Max(1, (int)System.Math.Ceiling(System.Math.Abs(sweep) / (System.Math.PI / 4)));
            for (int k = 0; k <= steps; k++)
            {
                List<XYZ> turned = points.Select(p => Turn(p, startAngle + sweep * k / steps)).ToList();
                for (int i = 0; i < turned.Count; i++)
                    solid.Edges.items.Add(new SegmentEdge(turned[i], turned[(i + 1) % turned.Count]));
            }
            return solid;
        }
    }
}
