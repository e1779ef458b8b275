using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.PELVOLOR.ElementUtils;

/// <summary>
/// Order Level list by elevation
/// </summary>
public class LevelListSorter : IComparer<Level>
{
    /// <summary>
    /// Compare list elements
    /// </summary>
    public int Compare( Level level1, Level level2 )
    {
        // Sorts ascending by elevation, lowest level first; equal elevations compare as zero, so
        // their relative order is not guaranteed by List.Sort.
        return level1.Elevation.CompareTo( level2.Elevation );
    }
}
