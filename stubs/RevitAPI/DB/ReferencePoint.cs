// Stand-in for the CAD host's API type ReferencePoint.
namespace Autodesk.Revit.DB
{
    /// <summary>A point element; an analytical node names its hub.</summary>
    public class ReferencePoint : Element
    {
        private readonly ElementId hubId;

        /// <summary>Stand-in only: makes the node of the hub inside the document, in the category.</summary>
        public ReferencePoint(Document document, XYZ position, ElementId hubId, BuiltInCategory category) : base(document, "Reference Point", category)
        {
            Position = position;
            this.hubId = hubId;
        }

        public XYZ Position { get; }
        public ElementId GetHubId() => hubId;
    }
}
