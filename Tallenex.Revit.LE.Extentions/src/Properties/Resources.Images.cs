using System.Drawing;

namespace Tallenex.Revit.LE.Extentions.Properties
{
    /// <summary>
    /// The part's images; the repo has none, so each is a blank placeholder of its size.
    /// </summary>
    internal static partial class Resources
    {
        internal static Bitmap _Blank128 => new Bitmap(128, 128);
    }
}
