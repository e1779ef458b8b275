// Stand-in for the CAD host's API type FamilyInstanceFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>Passes the instances of one family type.</summary>
    public class FamilyInstanceFilter : ElementFilter
    {
        private readonly ElementId symbolId;

        public FamilyInstanceFilter(Document document, ElementId familySymbolId) { symbolId = familySymbolId; }

        internal override bool Passes(Element element) => element is FamilyInstance instance && instance.Symbol != null && instance.Symbol.Id.IntegerValue == symbolId.IntegerValue;
    }
}
