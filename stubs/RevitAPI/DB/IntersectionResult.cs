// Stand-in for the CAD host's API type IntersectionResult.
namespace Autodesk.Revit.DB
{
    /// <summary>A point found on a curve or face, with its parameter and its distance from the
    /// point asked about.</summary>
    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
        public UV UVPoint { get; internal set; }
    }
}
