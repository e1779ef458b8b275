// Stand-in for the CAD host's API type IndependentTag.
namespace Autodesk.Revit.DB
{
    /// <summary>A tag of an element, placed in a view.</summary>
    public class IndependentTag : Element
    {
        private IndependentTag(Document document) : base(document, "Tag", BuiltInCategory.INVALID) { }

        public ElementId TaggedLocalElementId { get; private set; }
        public XYZ TagHeadPosition { get; private set; }
        public bool HasLeader { get; private set; }
        public TagOrientation TagOrientation { get; private set; }

        /// <summary>The tag of the referenced element in the view, with its head at the point; the
        /// view must be in the document.</summary>
        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            if (!(document.GetElement(ownerDBViewId) is View))
                throw new Exceptions.ArgumentException("The view is not in the document.");
            return new IndependentTag(document) { OwnerViewId = ownerDBViewId, TaggedLocalElementId = referenceToTag.ElementId, TagHeadPosition = pnt, HasLeader = addLeader, TagOrientation = tagOrientation };
        }
    }
}
