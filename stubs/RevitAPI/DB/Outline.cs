// Stand-in for the CAD host's API type Outline.
namespace Autodesk.Revit.DB
{
    /// <summary>An axis-aligned box from its minimum to its maximum point.</summary>
    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
    }
}
