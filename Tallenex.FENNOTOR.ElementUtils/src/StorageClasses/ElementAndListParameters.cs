/*
 * Holds an element together with a list of parameter entries, where each entry keeps a Parameter,
 * its name and a value of any type.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class ParameterAndValue
    {
        public Parameter Param { get; set; }
        public string ParamName { get; set; }

        public object Value { get; set; }
    }

    public class ElementAndParameters
    {
        public Element Element;
        public List<ParameterAndValue> Parameters;

        public ElementAndParameters()
        {
        }

        /// <summary>
        /// Starts with an empty list so entries can be added at once, while the parameterless
        /// constructor leaves Parameters null.
        /// </summary>
        public ElementAndParameters(Element element)
        {
            this.Element = element;
            Parameters = new List<ParameterAndValue>();            
        }

        public ElementAndParameters(Element element, List<ParameterAndValue> elementParametersWithValues)
        {
            this.Element = element;
            this.Parameters = elementParametersWithValues;            
        }
    }
}
