// Stand-in for the CAD host's API type Space.
namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
        /// <summary>Stand-in only: makes the space inside the document.</summary>
        public Space(Document document, string name) : base(document, name, BuiltInCategory.OST_MEPSpaces) { }

        /// <summary>Whether the point is in its box; its room is the one holding its location point.</summary>
        public bool IsPointInSpace(XYZ point) => Holds(point);
        public Architecture.Room Room => (Location as LocationPoint) == null ? null : Document.GetRoomAtPoint(((LocationPoint)Location).Point);

        /// <summary>Stand-in only: settable, the zone the space is in.</summary>
        public Zone Zone { get; set; }
    }
}
