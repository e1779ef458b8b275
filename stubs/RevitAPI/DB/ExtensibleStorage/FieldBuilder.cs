// Stand-in for the CAD host's API type FieldBuilder.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>Describes a field being added; fields here need nothing more than their name.</summary>
    public class FieldBuilder
    {
        internal FieldBuilder() { }

        /// <summary>Units and documentation change nothing here.</summary>
        public FieldBuilder SetUnitType(UnitType unitType) => this;
        public FieldBuilder SetDocumentation(string documentation) => this;
    }
}
