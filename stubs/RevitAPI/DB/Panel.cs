// Stand-in for the CAD host's API type Panel.
namespace Autodesk.Revit.DB
{
    /// <summary>A panel of a curtain system.</summary>
    public class Panel : FamilyInstance
    {
        /// <summary>Stand-in only: makes the panel inside the document.</summary>
        public Panel(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
