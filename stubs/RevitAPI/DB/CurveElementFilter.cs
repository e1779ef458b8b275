// Stand-in for the CAD host's API type CurveElementFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>Curve elements of the kind (model curves, or detail curves drawn in a view).</summary>
    public class CurveElementFilter : ElementFilter
    {
        private readonly CurveElementType curveElementType;

        public CurveElementFilter(CurveElementType curveElementType) { this.curveElementType = curveElementType; }

        internal override bool Passes(Element element)
            => curveElementType == CurveElementType.ModelCurve ? element is ModelCurve : curveElementType == CurveElementType.DetailCurve && element is DetailCurve;
    }
}
