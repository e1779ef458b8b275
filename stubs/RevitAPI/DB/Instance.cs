// Stand-in for the CAD host's API type Instance.
namespace Autodesk.Revit.DB
{
    /// <summary>A placed instance, such as a link; here every instance sits at the origin.</summary>
    public class Instance : Element
    {
        /// <summary>Stand-in only: makes the instance inside the document, in the category.</summary>
        public Instance(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        public Transform GetTransform() => Transform.Identity;
    }
}
