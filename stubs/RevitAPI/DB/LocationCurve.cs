// Stand-in for the CAD host's API type LocationCurve.
namespace Autodesk.Revit.DB
{
    public class LocationCurve : Location
    {
        /// <summary>Stand-in only: a placement along the curve.</summary>
        public LocationCurve(Curve curve) { Curve = curve; }

        public Curve Curve { get; set; }
    }
}
