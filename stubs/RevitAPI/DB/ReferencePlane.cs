// Stand-in for the CAD host's API type ReferencePlane.
namespace Autodesk.Revit.DB
{
    public class ReferencePlane : Element
    {
        private readonly Plane plane;

        /// <summary>Stand-in only: makes the reference plane inside the document.</summary>
        public ReferencePlane(Document document, string name, Plane plane) : base(document, name, BuiltInCategory.OST_CLines)
        {
            this.plane = plane;
        }

        public Plane GetPlane() => plane;

        /// <summary>Stand-in only: settable, the plane's two ends as drawn.</summary>
        public XYZ BubbleEnd { get; set; }
        public XYZ FreeEnd { get; set; }
    }
}
