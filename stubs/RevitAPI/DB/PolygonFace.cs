// Stand-in only: a flat face bounded by one loop of straight edges, as the solids made here have.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    internal class PolygonFace : PlanarFace
    {
        private readonly List<XYZ> vertices;
        private readonly EdgeArrayArray edgeLoops = new EdgeArrayArray();
        private readonly Reference reference;

        /// <summary>The face on the points in order, counter-clockwise seen from outside.</summary>
        internal PolygonFace(List<XYZ> vertices)
        {
            this.vertices = vertices;
            XYZ newell = XYZ.Zero;
            for (int i = 0; i < vertices.Count; i++)
                newell += vertices[i].CrossProduct(vertices[(i + 1) % vertices.Count]);
            Area = newell.GetLength() / 2;
            Normal = newell.Normalize();
            XVector = (vertices[1] - vertices[0]).Normalize();
            YVector = Normal.CrossProduct(XVector);
            edgeLoops.items.Add(new EdgeArray());
            reference = new Reference(this);
        }

        internal IList<XYZ> Vertices => vertices;
        internal void AddEdge(Edge edge) => edgeLoops.items[0].items.Add(edge);

        public override XYZ Normal { get; }
        public override XYZ Origin => vertices[0];
        public override XYZ XVector { get; }
        public override XYZ YVector { get; }
        public override double Area { get; }
        public override EdgeArrayArray EdgeLoops => edgeLoops;
        internal ElementId materialId = ElementId.InvalidElementId;
        public override ElementId MaterialElementId => materialId;
        public override Reference Reference => reference;

        /// <summary>Whether a point of the face's plane lies inside its loop (or on it).</summary>
        private bool Holds(XYZ p)
        {
            double sign = 0;
            for (int i = 0; i < vertices.Count; i++)
            {
                XYZ a = vertices[i], b = vertices[(i + 1) % vertices.Count];
                double side = (b - a).CrossProduct(p - a).DotProduct(Normal);
                if (Math.Abs(side) < 1e-9 * Math.Max(1, (b - a).GetLength()))
                {
                    if ((p - a).DotProduct(p - b) <= 1e-9)
                        return true;
                    continue;
                }
                if (sign != 0 && Math.Sign(side) != Math.Sign(sign))
                    return WindingHolds(p);
                sign = side;
            }
            return true;
        }

        /// <summary>The even-odd rule, for loops that are not convex.</summary>
        private bool WindingHolds(XYZ p)
        {
            bool inside = false;
            for (int i = 0, j = vertices.Count - 1; i < vertices.Count; j = i++)
            {
                double xi = (vertices[i] - p).DotProduct(XVector), yi = (vertices[i] - p).DotProduct(YVector);
                double xj = (vertices[j] - p).DotProduct(XVector), yj = (vertices[j] - p).DotProduct(YVector);
                if ((yi > 0) != (yj > 0) && 0 < (xj - xi) * (0 - yi) / (yj - yi) + xi)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>The points where the curve (as its polyline) passes through the face.</summary>
        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            IList<XYZ> p = curve.Tessellate();
            for (int i = 1; i < p.Count; i++)
            {
                double a = (p[i - 1] - Origin).DotProduct(Normal), b = (p[i] - Origin).DotProduct(Normal);
                if (a * b > 0 || a == b)
                    continue;
                XYZ hit = p[i - 1] + (p[i] - p[i - 1]) * (a / (a - b));
                if (Holds(hit) && !results.items.Any(r => r.XYZPoint.IsAlmostEqualTo(hit)))
                    results.items.Add(new IntersectionResult { XYZPoint = hit, Parameter = curve.Project(hit).Parameter });
            }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        /// <summary>The face's point nearest the point.</summary>
        public override IntersectionResult Project(XYZ point)
        {
            XYZ onPlane = point - Normal * (point - Origin).DotProduct(Normal);
            XYZ nearest = onPlane;
            // When the point's projection onto the plane falls outside the loop, this stub moves
            // it to the nearest point on an edge and still returns a result, whereas the host's
            // Face.Project returns null when the nearest point lies outside the face.
            if (!Holds(onPlane))
                nearest = edgeLoops.items[0].items.Select(e => e.AsCurve().Project(onPlane).XYZPoint).OrderBy(q => q.DistanceTo(onPlane)).First();
            return new IntersectionResult { XYZPoint = nearest, Distance = nearest.DistanceTo(point), UVPoint = new UV((nearest - Origin).DotProduct(XVector), (nearest - Origin).DotProduct(YVector)) };
        }

        public override Mesh Triangulate() => new PolygonMesh(vertices);
    }
}
