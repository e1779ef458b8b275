/*
 * Holds one mutable pair of double coordinates whose public fields can be changed after
 * construction.
 */
namespace Tallenex.Revit.LE.Extentions.Regression
{
    public class RegressionPoint
    {
        public double X;
        public double Y;

        public RegressionPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Leaves X and Y at 0.0.
        /// </summary>
        public RegressionPoint()
        {
        }
    }
}
