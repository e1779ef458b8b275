// Stand-in for the CAD host's API type LinearArray.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Copies of elements in a row. Lines drawn in a view and detail or model curves are
    /// copied here (moved along the translation); other elements are not copied.</summary>
    public static class LinearArray
    {
        public static ICollection<ElementId> ArrayElementWithoutAssociation(Document document, View view, ElementId elementId, int count, XYZ translation, ArrayAnchorMember anchorMember)
            => ArrayElementsWithoutAssociation(document, view, new List<ElementId> { elementId }, count, translation, anchorMember);

        /// <summary>count members in all, the originals first; with Last the translation reaches the
        /// last member, else each next member.</summary>
        public static ICollection<ElementId> ArrayElementsWithoutAssociation(Document document, View view, ICollection<ElementId> elementIds, int count, XYZ translation, ArrayAnchorMember anchorMember)
        {
            List<ElementId> copies = new List<ElementId>();
            for (int k = 1; k < count; k++)
            {
                XYZ move = anchorMember == ArrayAnchorMember.Last ? translation * ((double)k / (count - 1)) : translation * k;
                foreach (CurveElement original in elementIds.Select(document.GetElement).OfType<CurveElement>())
                {
                    Curve curve = original.GeometryCurve.CreateTransformed(Transform.CreateTranslation(move));
                    CurveElement copy = original is DetailCurve ? new DetailCurve(document, curve) : original is ModelCurve ? (CurveElement)new ModelCurve(document, curve) : new CurveElement(document, curve, (BuiltInCategory)original.Category.Id.IntegerValue);
                    copy.OwnerViewId = original.OwnerViewId;
                    copies.Add(copy.Id);
                }
            }
            return copies;
        }
    }
}
