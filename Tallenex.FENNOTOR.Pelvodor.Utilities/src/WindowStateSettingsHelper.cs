using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities
{
    public static class WindowStateSettingsHelper
    {
        /// <summary>
        /// Centres the window on the cursor, kept inside the working area of the screen under the
        /// cursor (the left and top edges win when the window is larger).
        /// </summary>
        public static void SetFormLocationByMouse(Window window)
        {
            System.Drawing.Point mouse = Control.MousePosition;
            Rectangle workArea = Screen.FromPoint(mouse).WorkingArea;
            double left = mouse.X - window.ActualWidth / 2;
            double top = mouse.Y - window.ActualHeight / 2;
            left = System.Math.Max(workArea.Left, System.Math.Min(left, workArea.Right - window.ActualWidth));
            top = System.Math.Max(workArea.Top, System.Math.Min(top, workArea.Bottom - window.ActualHeight));
            window.Left = left;
            window.Top = top;
        }
    }
}
