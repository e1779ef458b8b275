// Stand-in for the CAD host's API type StructuralFramingUtils.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>Whether framing may join others at its ends (0 the start, 1 the end).</summary>
    public static class StructuralFramingUtils
    {
        private static readonly HashSet<(ElementId, int)> disallowed = new HashSet<(ElementId, int)>();

        public static bool IsJoinAllowedAtEnd(FamilyInstance familyInstance, int end) => !disallowed.Contains((familyInstance.Id, end));
        public static void DisallowJoinAtEnd(FamilyInstance familyInstance, int end) => disallowed.Add((familyInstance.Id, end));
        public static void AllowJoinAtEnd(FamilyInstance familyInstance, int end) => disallowed.Remove((familyInstance.Id, end));
    }
}
