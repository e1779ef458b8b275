/*
 * Orders Revit levels from lowest to highest elevation, so lists of levels can be sorted with it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ElmeVik.ElementUtils
{
    public class LevelListSorter : IComparer<Level>
    {
        public int Compare(Level level1, Level level2)
        {
            return level1.Elevation.CompareTo(level2.Elevation);
        }
    }
}
