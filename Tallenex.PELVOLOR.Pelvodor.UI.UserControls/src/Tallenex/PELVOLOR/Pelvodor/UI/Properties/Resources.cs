using System.Drawing;

namespace Tallenex.PELVOLOR.Pelvodor.UI.Properties
{
    /// <summary>
    /// The windows' icon. The artwork is not in the repo: a blank placeholder of its size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap DorroTra_32x32 => new Bitmap(32, 32);
    }
}
