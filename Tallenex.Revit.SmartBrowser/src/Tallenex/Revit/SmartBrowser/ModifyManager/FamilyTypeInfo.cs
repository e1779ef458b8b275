using System.Collections.Generic;
using LoadFamily;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>A row of the family grid: the family and type it shows, and the type's parameters as they are now.</summary>
    public class FamilyTypeInfo
    {
        public string familyName;
        public string filePath;
        public string typeName;
        public List<ParameterData> typeParamsCurrent;
        /// <summary>Whether the family or the type was renamed in the grid (its name is coloured).</summary>
        public bool renamedFamily;
        public bool renamedType;

        public override string ToString()
        {
            return familyName + " : " + typeName;
        }
    }
}
