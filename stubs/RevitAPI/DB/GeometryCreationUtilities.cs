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
    }
}
