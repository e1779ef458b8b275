// Stand-in for the CAD host's API type BoundingBoxXYZ.
namespace Autodesk.Revit.DB
{
    /// <summary>An axis-aligned box from its lowest to its highest corner.</summary>
    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;

        /// <summary>Whether the point is inside the box or on its faces.</summary>
        internal bool Contains(XYZ p) => p.X >= Min.X && p.Y >= Min.Y && p.Z >= Min.Z && p.X <= Max.X && p.Y <= Max.Y && p.Z <= Max.Z;
    }
}
