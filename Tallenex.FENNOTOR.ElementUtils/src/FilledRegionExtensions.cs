/*
 * Extension setters that assign the background and foreground fill pattern ids and colours on a
 * FilledRegionType. Each writes one property directly, so a caller must run them inside an open
 * Revit transaction.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public static class FilledRegionExtensions
    {
        public static void SetColor(this FilledRegionType frt, Color color)
        {
            frt.BackgroundPatternColor = color;
        }

        public static void SetFillPatternId(this FilledRegionType frt, ElementId id)
        {
            frt.BackgroundPatternId = id;
        }

        /// <summary>
        /// The foreground setters mirror the background ones above.
        /// </summary>
        public static void SetForegroundColor(this FilledRegionType frtForegroundPatternColor, Color color)
        {
            frtForegroundPatternColor.ForegroundPatternColor = color;
        }

        public static void SetForegroundFillPatternId(this FilledRegionType frtForegroundPatternId, ElementId id)
        {
            frtForegroundPatternId.ForegroundPatternId = id;
        }


    }
}
