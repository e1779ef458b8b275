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

        /// <summary>Older API: the group the parameter is shown in, and its type (from its spec when
        /// it has one, else from how its value is stored).</summary>
        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.INVALID;
        internal ParameterType parameterType;
        public ParameterType ParameterType => dataType == SpecTypeId.Length ? ParameterType.Length : dataType == SpecTypeId.Number ? ParameterType.Number : dataType == SpecTypeId.Area ? ParameterType.Area : parameterType;

        /// <summary>Parameters here belong to no group.</summary>
        public ForgeTypeId GetGroupTypeId() => new ForgeTypeId();
    }
}
