// Stand-in for the CAD host's API type LinearArray.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Copies of elements in a row; copies are not made here, so none is returned.</summary>
    public static class LinearArray
    {
        public static ICollection<ElementId> ArrayElementWithoutAssociation(Document document, View view, ElementId elementId, int count, XYZ translation, ArrayAnchorMember anchorMember) => new List<ElementId>();
        public static ICollection<ElementId> ArrayElementsWithoutAssociation(Document document, View view, ICollection<ElementId> elementIds, int count, XYZ translation, ArrayAnchorMember anchorMember) => new List<ElementId>();
    }
}
