/*
 * Pairs a Revit Edge with a Curve so the two travel together, and the constructor stores both
 * exactly as given.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class EdgeAndCurve
    {
        public Edge Edge { get; set; }

        public Curve Curve { get; set; }

        public EdgeAndCurve(Edge edge, Curve curve)
        {
            this.Edge = edge;
            this.Curve = curve;
        }
    }
}
