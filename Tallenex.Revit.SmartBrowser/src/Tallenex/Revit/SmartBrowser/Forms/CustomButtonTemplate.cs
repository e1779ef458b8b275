/*
 * Paints a grid button cell by hand: a light fill for the cell, then the border, then a fixed
 * 23-pixel-high button area filled with a vertical gradient and captioned with the cell's text.
 * The gradient is red when the trimmed text is exactly "Remove", and blue for any other text, for
 * no text and for non-string values.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public class CustomButtonTemplate : DataGridViewButtonCell
    {
        protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Background and border are painted only when paintParts asks for them; the button
            // area below is drawn on every call.
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                using (SolidBrush cellBackground = new SolidBrush(Color.FromArgb(238, 243, 247)))
                {
                    graphics.FillRectangle(cellBackground, cellBounds);
                }
            }

            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }

            // The button is inset 5 px past the left border, centred vertically at 23 px high, and
            // narrowed by the right border plus 10 px. Example: a 100×31 cell at (0,0) with 1 px
            // borders gives X 6, Y 1 + (31 − 23) / 2 = 5 and width 100 − 11 = 89. A cell lower
            // than 23 px gives a negative offset, so the button extends above the cell.
            Rectangle buttonArea = cellBounds;
            Rectangle buttonAdjustment = BorderWidths(advancedBorderStyle);
            buttonArea.X += buttonAdjustment.X + 5;
            buttonArea.Y += buttonAdjustment.Y + (cellBounds.Height - 23) / 2;

            buttonArea.Height = 23;
            buttonArea.Width -= buttonAdjustment.Width + 10;
            ButtonRenderer.DrawButton(graphics, buttonArea, PushButtonState.Default);
            string cellValue = string.Empty;
            try
            {
                // A non-string formattedValue makes the cast throw, and the catch leaves the text
                // empty, which selects the blue style.
                cellValue = (string)formattedValue;
            }
            catch
            {
                cellValue = string.Empty;
            }

            bool downloadButton = true;
            if (!string.IsNullOrEmpty(cellValue))
            {
                // The match is case-sensitive, so "remove" or a localized word gets the blue
                // gradient.
                if (cellValue.Trim().Equals("Remove"))
                {
                    downloadButton = false;
                }
            }

            if (downloadButton)
            {
                using (Brush gradientBrush = new LinearGradientBrush(
                                    buttonArea,
                                    Color.FromArgb(35, 64, 98),
                                    Color.FromArgb(62, 109, 169),
                                    LinearGradientMode.Vertical))
                {

                    graphics.FillRectangle(gradientBrush, buttonArea);
                }
            }
            else
            {
                using (Brush gradientBrush = new LinearGradientBrush(
                                    buttonArea,
                                    Color.FromArgb(252, 0, 0),
                                    Color.FromArgb(128, 0, 0),
                                    LinearGradientMode.Vertical))
                {

                    graphics.FillRectangle(gradientBrush, buttonArea);
                }
            }

            // A caption is drawn only for real rows (rowIndex of 0 or more) and only for string
            // values. The grid's font and white text are used, not cellStyle.
            if (rowIndex >= 0)
            {
                if (formattedValue is string)
                {
                    
                    TextRenderer.DrawText(graphics, (string)formattedValue, DataGridView.Font, buttonArea, Color.White);
                }
            }
        }
    }
}
