// Stand-in for the CAD host's API type Line.
namespace Autodesk.Revit.DB
{
    /// <summary>A straight segment; its raw parameter runs along its length.</summary>
    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        private Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            XYZ direction = end - start;
            return start + (normalized ? direction * parameter : direction.Normalize() * parameter);
        }
    }
}
