/*
 * Returns the two-letter ISO region code of the current Windows region. defaultRegion, or "ISO"
 * when defaultRegion is blank, is returned only if reading RegionInfo.CurrentRegion throws.
 * Otherwise the current-region assignment runs last and overwrites both.
 */
using System.Globalization;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class RegionUtilities
    {
        public static string GetRegionName(string defaultRegion = "")
        {
            string regionString = "ISO";
            try
            {
                if (!string.IsNullOrWhiteSpace(defaultRegion))
                {
                    regionString = defaultRegion;
                }
                regionString = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }
            catch
            {
            }
            return regionString;
        }
    }
}
