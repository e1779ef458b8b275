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

        /// <summary>Its volume: that of its box (0 without one).</summary>
        public double Volume
        {
            get
            {
                BoundingBoxXYZ box = get_BoundingBox(null);
                return box == null ? 0 : (box.Max.X - box.Min.X) * (box.Max.Y - box.Min.Y) * (box.Max.Z - box.Min.Z);
            }
        }

        /// <summary>Whether the point is in its box.</summary>
        public bool IsPointInRoom(XYZ point) => Holds(point);
    }
}
