/*
 * Maps a wall decomposition configuration value to its localized caption, using the current
 * localization strings for the two opening-placement options.
 */
namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    using System.Text;

    using Tallenex.Mui;

    public static class DecomposeWallConfigurationTypeUtilities
    {
        public static string GetEnumName(DecomposeWallConfigurationType confType)
        {
            switch (confType)
            {
                case DecomposeWallConfigurationType.PutOpeningsToStructuralLayer:
                    return Localization.GetString("globalCaptionOpeningsToStructuralLayer");
                case DecomposeWallConfigurationType.PutOpeningsToExternalLayer:
                    return Localization.GetString("globalCaptionOpeningsToExternalLayer");
                // Any other value, including an integer cast to the enum, yields an empty caption
                // instead of throwing.
                default:
                    return "";
            }
        }
    }
}
