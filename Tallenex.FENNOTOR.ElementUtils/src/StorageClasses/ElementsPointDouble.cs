/*
 * Groups a list of elements with a point and a numeric value that can be read back through a unit
 * conversion.
 */
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class ElementsPointDouble
    {
        public List<Element> Elements;
        public XYZ Point;
        public double Value;

        public ElementsPointDouble()
        {
        }

        public ElementsPointDouble(XYZ point, List<Element> elements, double value)
        {
            this.Point = point;
            this.Elements = elements;
            this.Value = value;
        }

        /// <summary>
        /// Scales Value by 0.01 before the kilonewton conversion, so a Value of 250 is passed on as
        /// 2.5.
        /// </summary>
        public double GetWeight()
        {
            return MyUnit.ConvertToInternalUnitsKilonewtons(Value * 0.01);
        }
    }
}
