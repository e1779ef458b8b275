// Stand-in for the CAD host's API type SketchPlane.
namespace Autodesk.Revit.DB
{
    public class SketchPlane : Element
    {
        internal SketchPlane(Document document, Plane plane) : base(document, "Sketch Plane", BuiltInCategory.INVALID) { Plane = plane; }

        /// <summary>Older API: the plane.</summary>
        public Plane Plane { get; }
        public Plane GetPlane() => Plane;
    }
}
