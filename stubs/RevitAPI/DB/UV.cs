// Stand-in for the CAD host's API type UV.
namespace Autodesk.Revit.DB
{
    /// <summary>A point or vector in 2D (surface parameters).</summary>
    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }

        public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);
        public static UV operator -(UV a, UV b) => new UV(a.U - b.U, a.V - b.V);
    }
}
