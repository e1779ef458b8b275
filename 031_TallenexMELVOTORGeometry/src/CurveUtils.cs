using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public class CurveUtils
    {
        /// <summary>
        /// Any failure, or a null curve, yields null.
        /// </summary>
        public static XYZ GetMiddlePointOfCurve(Curve curve)
        {
            try
            {
                if (curve != null)
                {
                    // True makes 0.5 normalized, so this is halfway along the curve.
                    return curve.Evaluate(0.5, true);
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }
    }
}
