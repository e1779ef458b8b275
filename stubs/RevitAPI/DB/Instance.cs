// Stand-in for the CAD host's API type Instance.
namespace Autodesk.Revit.DB
{
    /// <summary>A placed instance, such as a link; it sits at the origin unless placed.</summary>
    public class Instance : Element
    {
        /// <summary>Stand-in only: makes the instance inside the document, in the category.</summary>
        public Instance(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        private Transform transform;

        public Transform GetTransform() => transform ?? Transform.Identity;

        /// <summary>Stand-in only: places the instance (such as a linked model in this one).</summary>
        public void SetTransform(Transform placement) => transform = placement;
    }
}
