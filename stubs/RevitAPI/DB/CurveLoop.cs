// Stand-in for the CAD host's API type CurveLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Curves joined end to end.</summary>
    public class CurveLoop : IEnumerable<Curve>
    {
        /// <summary>The closed band of the width round a line: its two sides at width/2 from it
        /// (square to the line and the normal), joined at the ends.</summary>
        public static CurveLoop CreateViaThicken(Curve pCurve, double thickness, XYZ normal)
        {
            if (!(pCurve is Line line))
                throw new Exceptions.ArgumentException("Only lines are thickened here.");
            XYZ side = line.Direction.CrossProduct(normal).Normalize() * (thickness / 2);
            XYZ a = line.GetEndPoint(0), b = line.GetEndPoint(1);
            return Create(new List<Curve> { Line.CreateBound(a + side, b + side), Line.CreateBound(b + side, b - side), Line.CreateBound(b - side, a - side), Line.CreateBound(a - side, a + side) });
        }

        private readonly List<Curve> curves = new List<Curve>();

        public CurveLoop() { }

        public static CurveLoop Create(IList<Curve> curves)
        {
            CurveLoop loop = new CurveLoop();
            loop.curves.AddRange(curves);
            return loop;
        }

        public void Append(Curve curve) => curves.Add(curve);
        public int NumberOfCurves() => curves.Count;

        /// <summary>The plane of a planar loop: through its first point, spanned by its first two
        /// directions that are not parallel.</summary>
        public Plane GetPlane()
        {
            XYZ p0 = curves[0].GetEndPoint(0);
            XYZ d1 = curves[0].GetEndPoint(1) - p0;
            foreach (Curve c in curves)
            {
                XYZ d2 = c.GetEndPoint(1) - p0;
                if (!d1.CrossProduct(d2).IsZeroLength())
                    return Plane.CreateByThreePoints(p0, p0 + d1, p0 + d2);
            }
            return null;
        }

        /// <summary>Whether the loop is a rectangle in the plane: four lines in it, each starting
        /// where the one before ends, each square to the next.</summary>
        public bool IsRectangular(Plane plane)
        {
            if (curves.Count != 4)
                return false;
            for (int i = 0; i < 4; i++)
            {
                if (!(curves[i] is Line line) || !(curves[(i + 1) % 4] is Line next))
                    return false;
                if (!line.GetEndPoint(1).IsAlmostEqualTo(next.GetEndPoint(0))
                    || Math.Abs(line.Direction.DotProduct(next.Direction)) > 1.0e-9
                    || Math.Abs(line.Direction.DotProduct(plane.Normal)) > 1.0e-9)
                    return false;
            }
            return true;
        }
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
