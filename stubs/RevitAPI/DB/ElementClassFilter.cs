// Stand-in for the CAD host's API type ElementClassFilter.
using System;

namespace Autodesk.Revit.DB
{
    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;

        public ElementClassFilter(Type type) { this.type = type; }

        internal override bool Passes(Element element) => type.IsInstanceOfType(element);
    }
}
