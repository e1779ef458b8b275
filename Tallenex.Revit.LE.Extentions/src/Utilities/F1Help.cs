/*
 * Matches the Windows Forms HelpEventHandler signature, so implementations can handle
 * HelpRequested events.
 */
using System.Windows.Forms;
namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public interface F1Help
    {
        void OpenHelp(object sender, HelpEventArgs hlpevent);
    }
}
