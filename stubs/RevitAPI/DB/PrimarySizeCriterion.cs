// Stand-in for the CAD host's API type PrimarySizeCriterion.
namespace Autodesk.Revit.DB
{
    /// <summary>The sizes a routing rule applies to.</summary>
    public class PrimarySizeCriterion
    {
        public PrimarySizeCriterion(double minimumSize, double maximumSize)
        {
            MinimumSize = minimumSize;
            MaximumSize = maximumSize;
        }

        public double MinimumSize { get; set; }
        public double MaximumSize { get; set; }
    }
}
