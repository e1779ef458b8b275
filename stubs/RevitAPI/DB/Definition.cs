// Stand-in for the CAD host's API type Definition.
namespace Autodesk.Revit.DB
{
    public class Definition
    {
        internal Definition(string name) { Name = name; }

        public string Name { get; }

        /// <summary>The spec of the value; empty when none was given.</summary>
        internal ForgeTypeId dataType;

        public ForgeTypeId GetDataType() => dataType ?? new ForgeTypeId();

        /// <summary>Parameters here belong to no group.</summary>
        public ForgeTypeId GetGroupTypeId() => new ForgeTypeId();
    }
}
