// Stand-in for the CAD host's API type GroupType.
namespace Autodesk.Revit.DB
{
    /// <summary>The type of groups.</summary>
    public class GroupType : ElementType
    {
        /// <summary>Stand-in only: makes the type inside the document.</summary>
        public GroupType(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
