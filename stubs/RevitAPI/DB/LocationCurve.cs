// Stand-in for the CAD host's API type LocationCurve.
namespace Autodesk.Revit.DB
{
    public class LocationCurve : Location
    {
        /// <summary>Joins are not tracked here: no element is joined at either end.</summary>
        public ElementArray get_ElementsAtJoin(int end) => new ElementArray();

        /// <summary>Stand-in only: a placement along the curve.</summary>
        public LocationCurve(Curve curve) { Curve = curve; }

        public Curve Curve { get; set; }
    }
}
