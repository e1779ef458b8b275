using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.Common
{
    /// <summary>
    /// Class manages location of load Smart Family Loader main form Form. <br/>
    /// Form must show inside current monitor. <br/>
    /// Origin is in upper corner. The center of the form  is on mouse pointer position. <br/>
    /// </summary>
    public class FormLocation
    {
        /// <summary>
        /// Centres the form on the mouse, then clamps it to the working area of the screen under
        /// the mouse. Example: a 300x200 form with the mouse at (100,50) gives a corner of
        /// (-50,-50), clamped to (0,0).
        /// </summary>
        public static void SetFormLocationByMouse(Form form)
        {
            Point pointUpper = CalcUpperCornerFromCenterPoint(Control.MousePosition, form.Size);
            var scr = Screen.FromPoint(Control.MousePosition);

            if (pointUpper.X < scr.WorkingArea.Left)
            {
                pointUpper = new Point(scr.WorkingArea.Left, pointUpper.Y);
            }
            else if (pointUpper.X + form.Width > scr.WorkingArea.Right)
            {
                Rectangle x = scr.WorkingArea;
                pointUpper = new Point(x.Right - form.Width, pointUpper.Y);
            }

            if (pointUpper.Y < scr.WorkingArea.Top)
            {
                pointUpper = new Point(pointUpper.X, scr.WorkingArea.Top);
            }
            else if (pointUpper.Y + form.Height > scr.WorkingArea.Bottom)
            {
                pointUpper = new Point(pointUpper.X, scr.WorkingArea.Bottom - form.Height);
            }

            form.Location = pointUpper;
        }

        /// <summary>
        /// Calculates upper corner from central point
        /// </summary>
        /// <param name="center">Center point of the form</param>
        /// <param name="size">Size of a form</param>
        /// <returns>System.Drawing.Point</returns>
        public static Point CalcUpperCornerFromCenterPoint(Point center, Size size)
        {
            // Integer division drops the odd pixel. A width of 301 shifts the corner left by 150.
            return new Point(center.X - size.Width / 2, center.Y - size.Height / 2);
        }
    }
}
