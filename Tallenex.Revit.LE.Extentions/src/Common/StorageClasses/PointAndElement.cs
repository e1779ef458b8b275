/*
 * Pairs a Revit point with an element and an optional untyped payload, as one mutable record with
 * public fields.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    public class PointAndElement
    {
        public XYZ Point;
        public Element Element;
        public object AdditionalData;

        /// <summary>
        /// Leaves all three fields null; the two-argument constructor leaves only AdditionalData
        /// null.
        /// </summary>
        public PointAndElement()
        {
        }

        public PointAndElement(XYZ point, Element element)
        {
            Point = point;
            Element = element;
        }

        public PointAndElement(XYZ point, Element element, object additionalData)
        {
            Point = point;
            Element = element;
            AdditionalData = additionalData;
        }
    }
}
