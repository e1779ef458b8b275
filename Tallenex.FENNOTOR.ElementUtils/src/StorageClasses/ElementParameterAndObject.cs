/*
 * Bundles an element, a parameter and a value of any type, and the parameterless constructor
 * leaves all three fields null.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class ElementParameterAndObject
    {
        public Element Element;
        public Parameter Param;
        public object Value;

        public ElementParameterAndObject()
        {
        }

        public ElementParameterAndObject(Element element, Parameter param, object value)
        {
            this.Element = element;
            this.Param = param;
            this.Value = value;
        }
    }
}
