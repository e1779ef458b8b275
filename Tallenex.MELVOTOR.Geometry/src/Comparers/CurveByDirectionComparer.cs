using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry.Comparers
{
    /// <summary>
    /// Orders curves by how far their middle points lie along the direction, the least far first
    /// (the farthest first when descending).
    /// </summary>
    public class CurveByDirectionComparer : IComparer<Curve>
    {
        private readonly XYZ _direction;
        private readonly bool _descending;

        public CurveByDirectionComparer(XYZ direction, bool descending)
        {
            _direction = direction;
            _descending = descending;
        }

        public int Compare(Curve x, Curve y)
        {
            int result = x.GetMiddlePointOfCurve().DotProduct(_direction).CompareTo(y.GetMiddlePointOfCurve().DotProduct(_direction));
            return _descending ? -result : result;
        }
    }
}
