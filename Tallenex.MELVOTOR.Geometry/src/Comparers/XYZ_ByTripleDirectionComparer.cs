using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry.Comparers
{
    /// <summary>
    /// Orders points along the first direction, those level along it (within 0.0001) along the
    /// second, then along the third.
    /// </summary>
    public class XYZ_ByTripleDirectionComparer : IComparer<XYZ>
    {
        private readonly XYZ[] _directions;

        public XYZ_ByTripleDirectionComparer(XYZ first, XYZ second, XYZ third)
        {
            _directions = new[] { first, second, third };
        }

        public int Compare(XYZ x, XYZ y)
        {
            foreach (XYZ direction in _directions)
            {
                double difference = x.DotProduct(direction) - y.DotProduct(direction);
                if (Math.Abs(difference) >= CurveUtils.Tolerance)
                {
                    return Math.Sign(difference);
                }
            }
            return 0;
        }
    }
}
