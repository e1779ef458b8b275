// Stand-in for the CAD host's API type FamilyTypeSet.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>The types of a family document.</summary>
    public class FamilyTypeSet : List<FamilyType>
    {
        internal FamilyTypeSet(IEnumerable<FamilyType> types) : base(types) { }

        public int Size => Count;
        public bool IsEmpty => Count == 0;
    }
}
