// Stand-in for the CAD host's API type WallUtils.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Whether walls may join others at their ends (0 the start, 1 the end).</summary>
    public static class WallUtils
    {
        private static readonly HashSet<(ElementId, int)> disallowed = new HashSet<(ElementId, int)>();

        public static void DisallowWallJoinAtEnd(Wall wall, int end) => disallowed.Add((wall.Id, End(end)));
        public static void AllowWallJoinAtEnd(Wall wall, int end) => disallowed.Remove((wall.Id, End(end)));
        public static bool IsWallJoinAllowedAtEnd(Wall wall, int end) => !disallowed.Contains((wall.Id, End(end)));

        private static int End(int end) => end == 0 || end == 1 ? end : throw new Exceptions.ArgumentOutOfRangeException("end");
    }
}
