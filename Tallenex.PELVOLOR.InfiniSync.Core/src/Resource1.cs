using System.Drawing;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    /// <summary>
    /// The windows' icon. The artwork is not in the repo: a blank placeholder of its size.
    /// </summary>
    internal static class Resource1
    {
        internal static Icon DorroTra_16x16 => Icon.FromHandle(new Bitmap(16, 16).GetHicon());
    }
}
