using System.Windows.Forms;

namespace Tallenex.Gui.Forms.Utils
{
    /// <summary>
    /// Turns off compatible text rendering on the controls that have it, across a whole form or
    /// user control tree.
    /// </summary>
    public static class TextRendering
    {
        public static void Set(Control control)
        {
            if (control is ButtonBase)
                ((ButtonBase)control).UseCompatibleTextRendering = false;
            else if (control is Label)
                ((Label)control).UseCompatibleTextRendering = false;
            else if (control is GroupBox)
                ((GroupBox)control).UseCompatibleTextRendering = false;
            else if (control is CheckedListBox)
                ((CheckedListBox)control).UseCompatibleTextRendering = false;
            else if (control is PropertyGrid)
                ((PropertyGrid)control).UseCompatibleTextRendering = false;

            foreach (Control child in control.Controls)
                Set(child);
        }
    }
}
