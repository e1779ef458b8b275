// Stand-in for the CAD host's API type View3D.
namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        private BoundingBoxXYZ sectionBox;

        /// <summary>Stand-in only: makes the 3D view inside the document.</summary>
        public View3D(Document document, string name) : base(document, name) { }

        public BoundingBoxXYZ GetSectionBox() => sectionBox;
        public void SetSectionBox(BoundingBoxXYZ box) => sectionBox = box;
    }
}
