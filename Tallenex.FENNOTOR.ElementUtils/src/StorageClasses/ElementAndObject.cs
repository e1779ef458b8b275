/*
 * Pairs a Revit element with one value of any type, and the parameterless constructor leaves both
 * fields null.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class ElementAndObject
    {
        public Element Element;
        public object Value;

        public ElementAndObject()
        {
        }

        public ElementAndObject(Element element, object value)
        {
            Element = element;
            Value = value;
        }
    }
}
