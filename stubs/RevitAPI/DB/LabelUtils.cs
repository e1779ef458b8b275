// Stand-in for the CAD host's API type LabelUtils.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class LabelUtils
    {
        /// <summary>Built-in parameters are labelled with the name they were made with here.</summary>
        internal static readonly Dictionary<BuiltInParameter, string> labels = new Dictionary<BuiltInParameter, string>();

        public static string GetLabelFor(BuiltInParameter parameterId) => labels.TryGetValue(parameterId, out string label) ? label : parameterId.ToString();

        /// <summary>Older API: a parameter group is shown by its name here.</summary>
        public static string GetLabelFor(BuiltInParameterGroup parameterGroup) => parameterGroup.ToString();

        /// <summary>Older API: the names of parameter types and display units.</summary>
        public static string GetLabelFor(ParameterType parameterType) => parameterType.ToString();
        public static string GetLabelFor(DisplayUnitType displayUnitType) => displayUnitType.ToString();
        public static string GetLabelFor(UnitType unitType) => unitType.ToString();

        /// <summary>Parameters here have no group, which the host shows as "Other".</summary>
        public static string GetLabelForGroup(ForgeTypeId groupTypeId) => string.IsNullOrEmpty(groupTypeId.TypeId) ? "Other" : groupTypeId.TypeId;
    }
}
