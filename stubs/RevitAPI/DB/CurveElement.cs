// Stand-in for the CAD host's API type CurveElement.
namespace Autodesk.Revit.DB
{
    /// <summary>An element drawn along a curve.</summary>
    public class CurveElement : Element
    {
        /// <summary>Stand-in only: makes the curve element inside the document, in the category.</summary>
        public CurveElement(Document document, Curve curve, BuiltInCategory category) : base(document, "Line", category)
        {
            GeometryCurve = curve;
            Location = new LocationCurve(curve);
        }

        public Curve GeometryCurve { get; }
    }
}
