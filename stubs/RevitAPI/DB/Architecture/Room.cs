// Stand-in for the CAD host's API type Room.
namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        /// <summary>Stand-in only: makes the room inside the document.</summary>
        public Room(Document document, string name) : base(document, name, BuiltInCategory.OST_Rooms) { }

        /// <summary>Stand-in only: settable (computed in the real API), the level of its top and the
        /// offsets of its top and bottom.</summary>
        public Level UpperLimit { get; set; }
        public double LimitOffset { get; set; }
        public double BaseOffset { get; set; }

        /// <summary>Whether the point is in its box.</summary>
        public bool IsPointInRoom(XYZ point) => Holds(point);
    }
}
