// Stand-in for the CAD host's API type View3D.
namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        /// <summary>Stand-in only: makes the 3D view inside the document.</summary>
        public View3D(Document document, string name) : base(document, name) { }
    }
}
