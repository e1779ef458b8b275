using Tallenex.FENNOTOR.ElementUtils.StorageClasses;

namespace Tallenex.FENNOTOR.ElementUtils.Comparers
{
    /// <summary>
    /// Orders edge points along a direction: the point least far along it first.
    /// </summary>
    public class PointAndEdgeDirectionComaparer : IComparer<PointAndItem>
    {
        private readonly XYZ _direction;

        public PointAndEdgeDirectionComaparer(XYZ direction)
        {
            _direction = direction;
        }

        /// <summary>
        /// The document is not needed to compare.
        /// </summary>
        public PointAndEdgeDirectionComaparer(XYZ direction, Document doc) : this(direction)
        {
        }

        public int Compare(PointAndItem x, PointAndItem y)
        {
            return x.Point.DotProduct(_direction).CompareTo(y.Point.DotProduct(_direction));
        }
    }
}
