// Stand-in for the CAD host's API type DuctType.
namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctType : MEPCurveType
    {
        /// <summary>Stand-in only: makes the duct type inside the document.</summary>
        public DuctType(Document document, string name) : base(document, name, BuiltInCategory.OST_DuctCurves) { }
    }
}
