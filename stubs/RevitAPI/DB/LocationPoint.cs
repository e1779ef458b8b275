// Stand-in for the CAD host's API type LocationPoint.
namespace Autodesk.Revit.DB
{
    public class LocationPoint : Location
    {
        /// <summary>Stand-in only: a placement at the point.</summary>
        public LocationPoint(XYZ point) { Point = point; }

        public XYZ Point { get; set; }

        /// <summary>The turn about the vertical, kept as rotations about a vertical axis add up.</summary>
        public double Rotation { get; internal set; }

        /// <summary>Stand-in: every placement here can be moved.</summary>
        public bool IsReadOnly => false;
    }
}
