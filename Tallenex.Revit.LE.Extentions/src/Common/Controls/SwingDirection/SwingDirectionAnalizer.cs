using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Controls.SwingDirection.Config;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SwingDirection
{
    /// <summary>
    /// A door's or window's opening side: its hand is left until flipped, and facing the other way
    /// (flipped facing) turns the side over; the configuration can inverse the result.
    /// </summary>
    public static class SwingDirectionAnalizer
    {
        public static string GetMark(FamilyInstance instance, SDConfig config)
        {
            if (instance == null)
                return null;
            bool right = instance.HandFlipped ^ instance.FacingFlipped;
            return (right ^ config.InversedSwingDirection) ? config.MarkRight : config.MarkLeft;
        }

        /// <summary>
        /// The flip of the hand alone.
        /// </summary>
        public static string GetFlip(FamilyInstance instance, SDConfig config)
        {
            if (instance == null)
                return null;
            return (instance.HandFlipped ^ config.InversedSwingDirection) ? config.MarkRight : config.MarkLeft;
        }
    }
}
