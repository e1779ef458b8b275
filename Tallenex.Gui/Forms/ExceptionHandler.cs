using System;
using System.Windows.Forms;

namespace Tallenex.Gui.Forms
{
    /// <summary>
    /// Tells the user of an exception that was caught: a message box with its full text.
    /// </summary>
    public static class ExceptionHandler
    {
        public static void Show(Exception exception)
        {
            MessageBox.Show(exception.ToString(), exception.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
