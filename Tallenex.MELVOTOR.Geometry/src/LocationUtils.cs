/*
 * Finds a single point for a Revit element, returning null instead of throwing. Point-located
 * elements go to GetLocationPointPoint, curve-located ones get the middle of their location curve,
 * and rebar with another location type gets the middle of its first centreline curve.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using System.Linq;

namespace Tallenex.MELVOTOR.Geometry
{
    public static partial class LocationUtils
    {
        public static Curve GetLocationCurveCurve(this Element element)
        {
            if (element != null)
            {
                if (element.Location is LocationCurve curve)
                {
                    // The type pattern also rejects a LocationCurve whose Curve is null.
                    if (curve.Curve is Curve crv)
                    {
                        return crv;
                    }
                }
            }

            return null;
        }
        public static XYZ GetMiddlePointOfElementLocationCurve(Element el)
        {
            try
            {
                // A null curve from GetLocationCurveCurve turns into null inside
                // GetMiddlePointOfCurve.
                return CurveUtils.GetMiddlePointOfCurve(GetLocationCurveCurve(el));
            }
            catch (System.Exception)
            {
            }
            return null;
        }
        public static XYZ GelLocationMiddlePoint(this Element element)
        {
            try
            {
                if (element != null)
                {
                    if (element.Location != null)
                    {
                        if (element.Location is LocationPoint)
                        {
                            return GetLocationPointPoint(element);
                        }
                        else if (element.Location is LocationCurve)
                        {
                            return GetMiddlePointOfElementLocationCurve(element);
                        }
                        else if (element is Rebar riBS)
                        {
                            // FirstOrDefault gives null when there are no centreline curves, and
                            // GetMiddlePointOfCurve turns that into null.
                            return CurveUtils.GetMiddlePointOfCurve(riBS.GetCenterlineCurves(false, false, false, MultiplanarOption.IncludeOnlyPlanarCurves, 0).FirstOrDefault());
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Reached for a null element or location, any other location type, or an exception.
            return null;
        }
    }
}
