// Stand-in for the CAD host's API type AnalyticalElement.
namespace Autodesk.Revit.DB.Structure
{
    /// <summary>An element of the analytical model.</summary>
    public class AnalyticalElement : Element
    {
        /// <summary>Stand-in only: makes the analytical element inside the document.</summary>
        public AnalyticalElement(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
