using System.Diagnostics;

namespace Tallenex.Gui.Controls
{
    /// <summary>
    /// Opens a web or mail link with the program the system has for it.
    /// </summary>
    public static class HttpLinkLauncher
    {
        public static void OpenLink(string link)
        {
            Process.Start(link);
        }
    }
}
