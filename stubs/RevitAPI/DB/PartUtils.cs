// Stand-in for the CAD host's API type PartUtils.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Parts are cut from an element's geometry, which only the host does: none are made
    /// here.</summary>
    public static class PartUtils
    {
        public static void CreateParts(Document document, ICollection<ElementId> elementIds) { }
        public static PartMaker GetAssociatedPartMaker(Document document, ElementId elementId) => new PartMaker(new List<ElementId> { elementId });
        public static ICollection<ElementId> GetAssociatedParts(Document document, ElementId elementId, bool includePartsWithAssociatedParts, bool includeAllChildren) => new List<ElementId>();
        public static PartMaker DivideParts(Document document, ICollection<ElementId> elementIdsToDivide, ICollection<ElementId> intersectingReferenceIds, IList<Curve> curveArray, ElementId sketchPlaneId)
            => new PartMaker(elementIdsToDivide);
    }
}
