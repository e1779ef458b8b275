// Stand-in for the CAD host's API type ModelCurve.
namespace Autodesk.Revit.DB
{
    public class ModelCurve : CurveElement
    {
        /// <summary>Stand-in only: makes the model curve inside the document.</summary>
        public ModelCurve(Document document, Curve curve) : base(document, curve, BuiltInCategory.OST_Lines) { }
    }
}
