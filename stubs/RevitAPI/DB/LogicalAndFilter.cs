// Stand-in for the CAD host's API type LogicalAndFilter.
namespace Autodesk.Revit.DB
{
    public class LogicalAndFilter : ElementFilter
    {
        private readonly ElementFilter filter1;
        private readonly ElementFilter filter2;

        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2)
        {
            this.filter1 = filter1;
            this.filter2 = filter2;
        }

        internal override bool Passes(Element element) => filter1.Passes(element) && filter2.Passes(element);
    }
}
