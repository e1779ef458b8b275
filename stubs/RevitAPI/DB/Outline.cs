// Stand-in for the CAD host's API type Outline.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>An axis-aligned box from its minimum to its maximum point.</summary>
    public class Outline
    {
        /// <summary>Whether the boxes meet, or come within the tolerance of each other.</summary>
        public bool Intersects(Outline outline, double tolerance)
            => MinimumPoint.X <= outline.MaximumPoint.X + tolerance && outline.MinimumPoint.X <= MaximumPoint.X + tolerance
            && MinimumPoint.Y <= outline.MaximumPoint.Y + tolerance && outline.MinimumPoint.Y <= MaximumPoint.Y + tolerance
            && MinimumPoint.Z <= outline.MaximumPoint.Z + tolerance && outline.MinimumPoint.Z <= MaximumPoint.Z + tolerance;

        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }

        /// <summary>Whether the box is empty (its minimum beyond its maximum on some axis).</summary>
        public bool Contains(XYZ point, double tolerance)
            => point.X >= MinimumPoint.X - tolerance && point.X <= MaximumPoint.X + tolerance && point.Y >= MinimumPoint.Y - tolerance
            && point.Y <= MaximumPoint.Y + tolerance && point.Z >= MinimumPoint.Z - tolerance && point.Z <= MaximumPoint.Z + tolerance;

        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;

        /// <summary>Grows the box to take in the point.</summary>
        public void AddPoint(XYZ point)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, point.X), Math.Min(MinimumPoint.Y, point.Y), Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, point.X), Math.Max(MaximumPoint.Y, point.Y), Math.Max(MaximumPoint.Z, point.Z));
        }
    }
}
