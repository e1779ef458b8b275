using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Finds levels by height.
    /// </summary>
    public class LevelUtil
    {
        /// <summary>
        /// The level an element at the elevation belongs to: the highest level at or below it
        /// (when below is set; else the lowest at or above it), or, when there is none, the
        /// nearest level if asked (null otherwise).
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool below, Document document, bool nearestIfNone = false)
        {
            var levels = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
            Level level = below ? levels.LastOrDefault(l => l.Elevation <= elevation + 1e-9) : levels.FirstOrDefault(l => l.Elevation >= elevation - 1e-9);
            return level ?? (nearestIfNone ? levels.OrderBy(l => System.Math.Abs(l.Elevation - elevation)).FirstOrDefault() : null);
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
