// Stand-in for the CAD host's API type WallType.
namespace Autodesk.Revit.DB
{
    public class WallType : HostObjAttributes
    {
        /// <summary>Stand-in only: makes the wall type inside the document.</summary>
        public WallType(Document document, string name) : base(document, name, BuiltInCategory.OST_Walls) { }
    }
}
