// Stand-in for the CAD host's API type ElementOwnerViewFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>Elements drawn only in the view; there are none such here.</summary>
    public class ElementOwnerViewFilter : ElementFilter
    {
        public ElementOwnerViewFilter(ElementId viewId) { }

        internal override bool Passes(Element element) => false;
    }
}
