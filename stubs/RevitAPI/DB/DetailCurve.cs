// Stand-in for the CAD host's API type DetailCurve.
namespace Autodesk.Revit.DB
{
    public class DetailCurve : CurveElement
    {
        /// <summary>Stand-in only: makes the detail curve inside the document.</summary>
        public DetailCurve(Document document, Curve curve) : base(document, curve, BuiltInCategory.OST_Lines) { }
    }
}
