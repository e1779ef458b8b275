// Stand-in for the CAD host's API type ElementTransformUtils.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Moves and rotates elements by their location point or curve (and box); copies are
    /// not made here, so none is returned.</summary>
    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementId, XYZ translation) => Apply(document.GetElement(elementId), Transform.CreateTranslation(translation));

        public static void MoveElements(Document document, ICollection<ElementId> elementIds, XYZ translation)
        {
            foreach (ElementId id in elementIds)
                MoveElement(document, id, translation);
        }

        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            Element element = document.GetElement(elementId);
            Apply(element, Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
            if (element.Location is LocationPoint point && axis.Direction.CrossProduct(XYZ.BasisZ).IsZeroLength())
                point.Rotation += axis.Direction.Z > 0 ? angle : -angle;
        }

        /// <summary>
        /// The host's method places a copy moved by the translation and returns the new elements'
        /// ids; here the translation is ignored and the list is always empty.
        /// </summary>
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementId, XYZ translation) => new List<ElementId>();

        /// <summary>Mirroring makes a mirrored copy, and copies are not made here (as CopyElement).</summary>
        public static void MirrorElement(Document document, ElementId elementToMirror, Plane plane) { }

        private static void Apply(Element element, Transform transform)
        {
            if (element.Location is LocationPoint point)
                point.Point = transform.OfPoint(point.Point);
            else if (element.Location is LocationCurve curve)
                curve.Curve = curve.Curve.CreateTransformed(transform);
            BoundingBoxXYZ box = element.BoxGiven ? element.get_BoundingBox(null) : null;
            if (box != null)
            {
                XYZ a = transform.OfPoint(box.Min), b = transform.OfPoint(box.Max);
                element.SetBoundingBox(new BoundingBoxXYZ
                {
                    Min = new XYZ(System.Math.Min(a.X, b.X), System.Math.Min(a.Y, b.Y), System.Math.Min(a.Z, b.Z)),
                    Max = new XYZ(System.Math.Max(a.X, b.X), System.Math.Max(a.Y, b.Y), System.Math.Max(a.Z, b.Z)),
                });
            }
        }
    }
}
