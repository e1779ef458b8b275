using System;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities
{
    public static class DoubleUtilities
    {
        /// <summary>
        /// Equal within an absolute tolerance of 0.0001 (in whatever units the values carry).
        /// </summary>
        public static bool IsDoublesEqual(this double d1, double d2)
        {
            return Math.Abs(d1 - d2) < 0.0001;
        }

        public static bool IsDoublesEqual(double d1, double d2, double tolerance)
        {
            return Math.Abs(d1 - d2) < tolerance;
        }

        public static bool IsZero(double value)
        {
            return IsDoublesEqual(value, 0.0);
        }
    }
}
