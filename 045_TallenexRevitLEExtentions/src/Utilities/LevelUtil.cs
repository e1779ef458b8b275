using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Finds levels by height.
    /// </summary>
    public static class LevelUtil
    {
        /// <summary>
        /// The level at the elevation; else one made there (when asked to create), else the
        /// highest level below it (when asked for the nearest below); else null.
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool nearestBelow, Document document, bool createIfMissing = false)
        {
            Level[] levels = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToArray();
            Level level = levels.FirstOrDefault(l => Math.Abs(l.Elevation - elevation) < 1e-6);
            if (level == null && createIfMissing)
                level = Level.Create(document, elevation);
            if (level == null && nearestBelow)
                level = levels.LastOrDefault(l => l.Elevation < elevation);
            return level;
        }
    }
}
