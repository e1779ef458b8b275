// Stand-in for the CAD host's API type Wall.
namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
        /// <summary>Stand-in only: makes the wall inside the document.</summary>
        public Wall(Document document, string name) : base(document, name, BuiltInCategory.OST_Walls) { }
    }
}
