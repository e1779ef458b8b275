// Stand-in for the CAD host's API type Room.
namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        /// <summary>Stand-in only: makes the room inside the document.</summary>
        public Room(Document document, string name) : base(document, name, BuiltInCategory.OST_Rooms) { }
    }
}
