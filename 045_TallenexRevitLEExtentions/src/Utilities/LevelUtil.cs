using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// The levels of a model by elevation, and the level of an element.
    /// </summary>
    public static class LevelUtil
    {
        /// <summary>
        /// The level at the elevation: the highest level at or below it (the nearest one when
        /// below is not asked, or when nothing is below and nearestIfNoneBelow).
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool below, Document document, bool nearestIfNoneBelow = true)
        {
            Level[] levels = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToArray();
            if (levels.Length == 0)
                return null;
            if (below)
            {
                Level level = levels.LastOrDefault(l => l.Elevation <= elevation + 1e-9);
                if (level != null || !nearestIfNoneBelow)
                    return level;
            }
            return levels.OrderBy(l => Math.Abs(l.Elevation - elevation)).First();
        }

        /// <summary>
        /// The name of the element's level, or null.
        /// </summary>
        public static string GetLevelName(Element element)
        {
            return Common.ElementInfoCS.GetLevel(element)?.Name;
        }
    }
}
