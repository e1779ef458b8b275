/*
 * Places a WinForms form centred on the mouse pointer, then moves it so it stays inside the
 * working area of the screen under the pointer.
 */
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.ModifyManager;

namespace Tallenex.Revit.SmartBrowser.Common
{
    public class FormLocation
    {
        public static void SetFormLocationByMouse(Form form)
        {
            Point center = Control.MousePosition;
            Size size = form.Size;
            Point location = CalcUpperCornerFromCenterPoint(center, size);
            Screen scr = Screen.FromPoint(Control.MousePosition);
            Rectangle workArea = scr.WorkingArea;

            if (location.X < workArea.Left)
            {
                location = new Point(workArea.Left, location.Y);
            }
            else if (location.X + form.Width > workArea.Right)
            {
                // Math.Max keeps the left edge on screen when the form is wider than the working
                // area, so the left side wins over the right.
                location = new Point(System.Math.Max(workArea.Left, workArea.Right - form.Width), location.Y);
            }

            if (location.Y < workArea.Top)
            {
                location = new Point(location.X, workArea.Top);
            }
            else if (location.Y + form.Height > workArea.Bottom)
            {
                // The same rule applies vertically: if the form is taller than the working area,
                // its top edge is kept visible.
                location = new Point(location.X, System.Math.Max(workArea.Top, workArea.Bottom - form.Height));
            }

            form.Location = location;
        }

        public static Point CalcUpperCornerFromCenterPoint(Point center, Size size)
        {
            // Integer division rounds down, so a 301x201 form centred at (500,400) gets its corner
            // at (350,300).
            return new Point(center.X - size.Width / 2, center.Y - size.Height / 2);
        }
    }
}
