// Stand-in for the CAD host's API type TrussType.
namespace Autodesk.Revit.DB.Structure
{
    public class TrussType : FamilySymbol
    {
        /// <summary>Stand-in only: makes the truss type of the family inside its document.</summary>
        public TrussType(Family family, string name) : base(family, name) { }
    }
}
