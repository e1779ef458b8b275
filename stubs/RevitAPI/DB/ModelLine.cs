// Stand-in for the CAD host's API type ModelLine.
namespace Autodesk.Revit.DB
{
    public class ModelLine : ModelCurve
    {
        /// <summary>Stand-in only: makes the model line inside the document.</summary>
        public ModelLine(Document document, Line line) : base(document, line) { }
    }
}
