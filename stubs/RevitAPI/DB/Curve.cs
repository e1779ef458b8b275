// Stand-in for the CAD host's API type Curve.
namespace Autodesk.Revit.DB
{
    /// <summary>A bounded curve from end point 0 to end point 1.</summary>
    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);

        /// <summary>The point at the parameter; normalized, 0 is the start and 1 the end.</summary>
        public abstract XYZ Evaluate(double parameter, bool normalized);
    }
}
