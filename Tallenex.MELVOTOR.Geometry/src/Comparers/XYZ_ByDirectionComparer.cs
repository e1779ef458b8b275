using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry.Comparers
{
    /// <summary>
    /// Orders points along the direction: the point least far along it first.
    /// </summary>
    public class XYZ_ByDirectionComparer : IComparer<XYZ>
    {
        private readonly XYZ _direction;

        public XYZ_ByDirectionComparer(XYZ direction)
        {
            _direction = direction;
        }

        public int Compare(XYZ x, XYZ y)
        {
            return x.DotProduct(_direction).CompareTo(y.DotProduct(_direction));
        }
    }
}
