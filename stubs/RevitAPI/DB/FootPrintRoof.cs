// Stand-in for the CAD host's API type FootPrintRoof.
namespace Autodesk.Revit.DB
{
    /// <summary>A roof drawn from its footprint; the footprint's lines are model curves that
    /// depend on it.</summary>
    public class FootPrintRoof : RoofBase
    {
        private readonly ModelCurveArrArray profiles = new ModelCurveArrArray();

        /// <summary>Stand-in only: makes the roof of the footprint inside the document.</summary>
        public FootPrintRoof(Document document, string name, ModelCurveArray footPrint) : base(document, name)
        {
            profiles.Append(footPrint);
        }

        public ModelCurveArrArray GetProfiles() => profiles;
    }
}
