// Stand-in for the CAD host's API type LocationPoint.
namespace Autodesk.Revit.DB
{
    public class LocationPoint : Location
    {
        /// <summary>Stand-in only: a placement at the point.</summary>
        public LocationPoint(XYZ point) { Point = point; }

        public XYZ Point { get; set; }
    }
}
