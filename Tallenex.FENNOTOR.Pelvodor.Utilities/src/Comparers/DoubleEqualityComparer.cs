using System.Collections.Generic;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities.Comparers
{
    /// <summary>
    /// Doubles equal within DoubleUtilities' tolerance. All share one hash code, since values
    /// within the tolerance must land together; so each comparison goes through Equals.
    /// </summary>
    public class DoubleEqualityComparer : IEqualityComparer<double>
    {
        public bool Equals(double x, double y)
        {
            return x.IsDoublesEqual(y);
        }

        public int GetHashCode(double obj)
        {
            return 0;
        }
    }
}
