/*
 * Pairs one point with a list of Revit elements and an untyped extra value; the list exists only
 * when requested or when created from a single element.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.Common.StorageClasses
{
    public class PointAndElements
    {
        public XYZ Point;
        public List<Element> Elements;
        public object AdditionalData;

        public PointAndElements(XYZ point = null, bool initElements = false)
        {
            // Without initElements the list stays null, so callers must check it before adding.
            if (initElements)
                this.Elements = new List<Element>();

            if (point != null)
                this.Point = point;
        }


        public PointAndElements(XYZ point, Element element)
        {
            this.Point = point;
            if (Elements == null)
                Elements = new List<Element>();

            this.Elements.Add(element);
        }
    }
}
