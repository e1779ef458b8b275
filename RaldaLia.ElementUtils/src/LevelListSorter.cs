using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RaldaLia.ElementUtils
{
	/// <summary>
	/// Helper class to sort levels collection.
	/// </summary>
	public class LevelListSorter : IComparer<Level>
	{
		/// <summary>
		/// Orders levels by ascending elevation; levels with equal elevation compare as equal.
		/// </summary>
		public int Compare(Level level1, Level level2)
		{
			return level1.Elevation.CompareTo(level2.Elevation);
		}
	}
}
