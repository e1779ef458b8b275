// Stand-in for the CAD host's API type ViewSection.
namespace Autodesk.Revit.DB
{
    public class ViewSection : View
    {
        public ViewSection(Document document, string name) : base(document, name) { }
    }
}
