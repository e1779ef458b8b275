// Stand-in for the CAD host's API type FamilyParameter.
namespace Autodesk.Revit.DB
{
    /// <summary>A parameter of a family document; each family type holds its own value.</summary>
    public class FamilyParameter
    {
        private readonly Document document;

        internal FamilyParameter(Document document, string name, ForgeTypeId spec, bool isInstance)
        {
            this.document = document;
            Definition = new InternalDefinition(name, BuiltInParameter.INVALID, spec);
            IsInstance = isInstance;
        }

        public Definition Definition { get; }
        public bool IsInstance { get; }
        public string Formula { get; internal set; }
        public bool IsDeterminedByFormula => !string.IsNullOrEmpty(Formula);
        /// <summary>How its values are kept: as the last value set keeps them (numbers until one is set).</summary>
        public StorageType StorageType { get; internal set; } = StorageType.Double;

        /// <summary>The unit the family document shows the parameter's spec in.</summary>
        public ForgeTypeId GetUnitTypeId() => document.GetUnits().GetFormatOptions(Definition.GetDataType()).GetUnitTypeId();
    }
}
