// Stand-in for the CAD host's API type ProjectInfo.
namespace Autodesk.Revit.DB
{
    /// <summary>The element holding the project's information (one per document).</summary>
    public class ProjectInfo : Element
    {
        internal ProjectInfo(Document document) : base(document, "Project Information", BuiltInCategory.OST_ProjectInformation) { }
    }
}
