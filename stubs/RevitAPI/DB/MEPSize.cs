// Stand-in for the CAD host's API type MEPSize.
namespace Autodesk.Revit.DB
{
    /// <summary>One size of a pipe segment.</summary>
    public class MEPSize
    {
        public MEPSize(double nominalDiameter, double innerDiameter, double outerDiameter, bool usedInSizeLists, bool usedInSizing)
        {
            NominalDiameter = nominalDiameter;
            InnerDiameter = innerDiameter;
            OuterDiameter = outerDiameter;
        }

        public double NominalDiameter { get; }
        public double InnerDiameter { get; }
        public double OuterDiameter { get; }
    }
}
