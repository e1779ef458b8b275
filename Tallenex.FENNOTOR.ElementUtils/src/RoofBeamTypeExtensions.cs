/*
 * Gives each RoofBeamType value a caption string through an extension method on the enum.
 */
namespace Tallenex.FENNOTOR.ElementUtils
{
    public static class RoofBeamTypeExtensions
    {
        public static string GetCaption(this RoofBeamType enu)
        {
            switch(enu)
            {
                case RoofBeamType.Rafter: return "Rafter";
                case RoofBeamType.Hip: return "Hip";
                case RoofBeamType.Valley: return "Valley";
                case RoofBeamType.Ridge: return "Ridge";
                case RoofBeamType.Trimer: return "Trimer";
                case RoofBeamType.Girder: return "Girder";
                case RoofBeamType.Sleeper: return "Sleeper";
                // Any value without its own case gets its enum member name from ToString, so the
                // method never returns null.
                default: return enu.ToString();
            }
        }
    }
}
