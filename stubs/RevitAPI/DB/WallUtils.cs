// Stand-in for the CAD host's API type WallUtils.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Whether walls may join others at their ends (0 the start, 1 the end).</summary>
    public static class WallUtils
    {
        private static readonly HashSet<(Wall, int)> disallowed = new HashSet<(Wall, int)>();

        public static void DisallowWallJoinAtEnd(Wall wall, int end) => disallowed.Add((wall, End(end)));
        public static void AllowWallJoinAtEnd(Wall wall, int end) => disallowed.Remove((wall, End(end)));
        public static bool IsWallJoinAllowedAtEnd(Wall wall, int end) => !disallowed.Contains((wall, End(end)));

        private static int End(int end) => end == 0 || end == 1 ? end : throw new Exceptions.ArgumentOutOfRangeException("end");
    }
}
