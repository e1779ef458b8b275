// Stand-in for the CAD host's API type MEPCurveType.
namespace Autodesk.Revit.DB
{
    public class MEPCurveType : ElementType
    {
        /// <summary>Stand-in only: makes the type inside the document, in the category.</summary>
        public MEPCurveType(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        public RoutingPreferenceManager RoutingPreferenceManager { get; } = new RoutingPreferenceManager();
    }
}
