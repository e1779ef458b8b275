// Stand-in for the CAD host's API type FamilySymbol.
namespace Autodesk.Revit.DB
{
    /// <summary>A type of a family.</summary>
    public class FamilySymbol : ElementType
    {
        /// <summary>Stand-in only: makes the type of the family inside its document.</summary>
        public FamilySymbol(Family family, string name) : base(family.Document, name, family.FamilyCategoryId)
        {
            Family = family;
        }

        public Family Family { get; }
    }
}
