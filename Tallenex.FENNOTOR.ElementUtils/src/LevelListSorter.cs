/*
 * Orders levels from lowest to highest elevation.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils;

public class LevelListSorter : IComparer<Level>
{
    public int Compare(Level? level1, Level? level2)
    {
        // Null levels throw, so callers must pass only non-null items.
        return level1!.Elevation.CompareTo(level2!.Elevation);
    }
}
