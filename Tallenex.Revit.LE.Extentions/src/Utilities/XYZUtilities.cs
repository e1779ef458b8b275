/*
 * Static helpers for Revit XYZ point lists: removal within a tolerance, and copying a point to a
 * chosen height.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities {
    public static class XYZUtilities
    {
        public static void RemoveFromList( ref List<XYZ> points, List<XYZ> pointsToRemove) {
            foreach (var pToRemove in pointsToRemove) {
                // IsAlmostEqualTo uses Revit's default tolerance, so near-duplicates of each point
                // are removed too.
                points.RemoveAll(x => x.IsAlmostEqualTo(pToRemove));
            }
        }

        public static XYZ GetPointWithZ(XYZ p, double z = 0d) {
            if (p != null)
                return new XYZ(p.X, p.Y, z);
            return p;
        }
    }
}
