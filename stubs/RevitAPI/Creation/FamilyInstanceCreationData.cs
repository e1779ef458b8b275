// Stand-in for the CAD host's API type FamilyInstanceCreationData.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    /// <summary>What is needed to place one family instance in a batch.</summary>
    public class FamilyInstanceCreationData
    {
        public FamilyInstanceCreationData(XYZ location, FamilySymbol symbol, DB.Structure.StructuralType structuralType)
        {
            Location = location;
            Symbol = symbol;
            StructuralType = structuralType;
        }

        internal XYZ Location { get; }
        internal FamilySymbol Symbol { get; }
        internal DB.Structure.StructuralType StructuralType { get; }
    }
}
