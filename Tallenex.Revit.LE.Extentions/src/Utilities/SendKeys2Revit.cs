using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Runs a host command by typing its keyboard shortcut into the active window.
    /// </summary>
    public static class SendKeys2Revit
    {
        public static void Keys(string keys)
        {
            SendKeys.SendWait(keys);
        }
    }
}
