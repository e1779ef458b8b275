/*
 * Helpers for WinForms dialogs: placing a form centred on the mouse cursor but kept inside that
 * screen's working area, checking TextBox input and marking bad input by background colour,
 * formatting numbers, and sizing DataGridView columns to their text. The three Check methods share
 * one pattern. They pick a warning colour, LightCoral for read-only boxes and Red otherwise, then
 * act on raiseError: UseDefault only colours the box, True also shows a message box and focuses
 * it, and False leaves the box in its normal colour. Each returns whether the text is valid.
 * CheckString and CheckNumber keep a box's last non-warning colour in a static dictionary, so a
 * later valid check restores it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Microsoft.VisualBasic;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class MyGUI
    {

        /// <summary>
        /// Keyed by the parent control's name, " : " and the text box's name, this holds each box's
        /// last background colour that was not Red, LightCoral or Yellow. The Check methods create
        /// it lazily, and it is shared by every form.
        /// </summary>
        private static Dictionary<string, Color> lastBgColors;

        /// <summary>
        /// Закрепить форму около позиции курсора
        /// </summary>
        /// <param name="form"></param>
        public static void SetFormLocationByMouse(Form form)
        {
            // The form is centred on the cursor first, and the checks below pull it back inside
            // the working area of the screen that holds the cursor. Example: cursor (100, 100),
            // form 400×300, working area starting at (0, 0): the centred corner (-100, -50)
            // becomes (0, 0).
            Point location = CalcUpperCornerFromCenterPoint(Control.MousePosition, form.Size);
            Screen scrn = Screen.FromPoint(Control.MousePosition);

            if (location.X < scrn.WorkingArea.Left)
            {
                location = new Point(scrn.WorkingArea.Left, location.Y);
            }
            else if (location.X + form.Width > scrn.WorkingArea.Right)
            {
                location = new Point(scrn.WorkingArea.Right - form.Width, location.Y);
            }
            if (location.Y < scrn.WorkingArea.Top)
            {
                location = new Point(location.X, scrn.WorkingArea.Top);
            }
            else if (location.Y + form.Height > scrn.WorkingArea.Bottom)
            {
                location = new Point(location.X, scrn.WorkingArea.Bottom - form.Height);
            }
            form.Location = location;
        }

        /// <summary>
        /// Получаем координаты для заданного размера окна, чтобы форма отобразилась под курсором
        /// </summary>
        /// <param name="center"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static Point CalcUpperCornerFromCenterPoint(Point center, Size size)
        {
            // Integer division truncates half the size, so a 401-pixel-wide form centred at X 500
            // gets X 300.
            return new Point(center.X - size.Width / 2, center.Y - size.Height / 2);
        }

        /// <summary>
        /// Проверка заполнения обязательного поля текст бокса
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="raiseError"></param>
        /// <param name="falseIfEmpty"></param>
        /// <returns></returns>
        public static bool CheckText(ref TextBox tb, TriState raiseError, bool falseIfEmpty)
        {
            //fill original color
            Color colorToSet = SystemColors.Window;
            // The box is reset to the window colour before any check, so a warning colour from an
            // earlier call is cleared even when validation is skipped.
            tb.BackColor = colorToSet;

            //do not validate
            if (!falseIfEmpty)
                return true;


            //validate
            String s = tb.Text;
            // Text made only of whitespace counts as empty.
            s = s.Trim();

            if (s.Length > 0)
            {
                return true;
            }
            else
            {
                if (lastBgColors == null)
                {
                    lastBgColors = new Dictionary<string, Color>();
                }

                Color attention;
                if (tb.ReadOnly)
                {
                    attention = Color.LightCoral;
                }
                else
                {
                    attention = Color.Red;
                }

                if ((raiseError == TriState.UseDefault) | (raiseError == TriState.True))
                {
                    //attention
                    tb.BackColor = attention;
                }
                else
                {
                    //disable coloring
                    tb.BackColor = colorToSet;
                }

                if (raiseError == TriState.True)
                {
                    Interaction.MsgBox("Value cannot be empty", MsgBoxStyle.Exclamation, "Wrong value");
                    tb.Focus();
                }
                return false;
            }
        }
        /// <summary>
        /// Проверка заполнения обязательного поля дробным значением
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="raiseError"></param>
        /// <returns></returns>
        public static bool CheckString(ref TextBox tb, TriState raiseError)
        {
            if (lastBgColors == null)
            {
                lastBgColors = new Dictionary<string, Color>();
            }

            Color colorToSet = SystemColors.Window;
            Color attention;

            if (tb.ReadOnly)
            {
                attention = Color.LightCoral;

            }
            else
            {
                attention = Color.Red;
            }

            string s = tb.Text;

            //store original color
 
                if (tb.BackColor != Color.Red & tb.BackColor != Color.LightCoral & tb.BackColor != Color.Yellow)
                {
                    // Only a colour that is not a warning colour is remembered, so repeated failed
                    // checks never overwrite the saved original. The key uses tb.Parent.Name, so
                    // the box must have a parent.
                    lastBgColors[tb.Parent.Name + " : " + tb.Name] = tb.BackColor;
                }


            //factory colour
            if (!lastBgColors.TryGetValue(tb.Parent.Name + " : " + tb.Name, out colorToSet))
                colorToSet = SystemColors.Window;


                // The window colour is the fallback when the box is already warning-coloured and
                // nothing was saved for it, for example after CheckText turned it red. Whether the
                // text is accepted is decided by MyUnit.CheckStringForFractions.
                if (!MyUnit.CheckStringForFractions(s))
                {
                    if ((raiseError == TriState.UseDefault) | (raiseError == TriState.True))
                    {
                        //attention
                        tb.BackColor = attention;
                    }
                    else
                    {
                        //disable coloring
                        tb.BackColor = colorToSet;
                    }
                    if (raiseError == TriState.True)
                    {
                        Interaction.MsgBox(Mui.Localization.GetString("messageWrongFraction"), MsgBoxStyle.Exclamation, "Wrong value");
                        tb.Focus();
                    }
                    return false;
                }
                else
                {
                    tb.BackColor = colorToSet;
                    return true;
                }
        }


        /// <summary>
        /// Проверка числа
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="raiseError"></param>
        /// <returns></returns>
        public static bool CheckNumber(ref TextBox tb, double min, double max, TriState raiseError, int digitsAfterDecimal)
        {
            if (lastBgColors == null)
            {
                lastBgColors = new Dictionary<string, Color>();
            }

            Color colorToSet = SystemColors.Window;
            Color attention;

            if (tb.ReadOnly)
            {
                attention = Color.LightCoral;

            }
            else
            {
                attention = Color.Red;
            }

            string s = tb.Text;

            //This adjust for regional specific settings
            s = s.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            // Both commas and dots become the current culture's decimal separator, so "2,5" and
            // "2.5" read alike. Text that also holds a thousands separator therefore ends up with
            // two decimal separators.
            s = s.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            //store original color
            if (tb.BackColor != Color.Red & tb.BackColor != Color.LightCoral & tb.BackColor != Color.Yellow)
            {
                // The colour bookkeeping matches CheckString: warning colours are never saved, and
                // a box without a saved entry is restored to the window colour.
                lastBgColors[tb.Parent.Name + " : " + tb.Name] = tb.BackColor;
            }


            //factory colour
            if (!lastBgColors.TryGetValue(tb.Parent.Name + " : " + tb.Name, out colorToSet))
                colorToSet = SystemColors.Window;

            //numeric?
            if (!Information.IsNumeric(s))
            {
                if ((raiseError == TriState.UseDefault) | (raiseError == TriState.True))
                {
                    //attention
                    tb.BackColor = attention;
                }
                else
                {
                    //disable coloring
                    tb.BackColor = colorToSet;
                }
                if (raiseError == TriState.True)
                {
                    Interaction.MsgBox("Enter correct number", MsgBoxStyle.Exclamation, "Wrong value");
                    tb.Focus();
                }
                return false;
            }
            else
            {
                //compare to limits
                s = (Math.Round(Convert.ToDouble(s), digitsAfterDecimal)).ToString();
                // The value is rounded to digitsAfterDecimal, formatted without digit grouping and
                // parsed back, so the range test sees the rounded value. With 2 digits, "3,456"
                // becomes 3.46 and passes a max of 3.46.
                s = Format(s, digitsAfterDecimal);
                var val = Convert.ToDouble(s);


                // Both limits are inclusive.
                if (val < min | val > max)
                {
                    if ((raiseError == TriState.UseDefault) | (raiseError == TriState.True))
                    {
                        //attention
                        tb.BackColor = attention;
                    }
                    else
                    {
                        //disable coloring
                        tb.BackColor = colorToSet;
                    }
                    if (raiseError == TriState.True)
                    {
                        Interaction.MsgBox("Value must be between " + min + " and " + max, MsgBoxStyle.Exclamation, "Wrong value");
                        tb.Focus();
                    }
                    return false;
                }
                else
                {
                    tb.BackColor = colorToSet;
                    return true;
                }
            }
        }

        /// <summary>
        /// Округление числа
        /// </summary>
        /// <param name="num"></param>
        /// <param name="digitsAfterDecimal"></param>
        /// <returns></returns>
        public static string Format(object num, int digitsAfterDecimal)
        {
            // This shows a leading zero for fractions and never groups digits, so the text
            // CheckNumber converts back holds no group separators. Parentheses for negatives
            // follow the regional setting.
            return Strings.FormatNumber(num, digitsAfterDecimal, TriState.True, TriState.UseDefault, TriState.False);
        }


        /// <summary>
        /// Доступны ли данные для редактирования
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="IsReadOnly"></param>
        public static void ReadOnlyField(ref TextBox ctrl, Boolean IsReadOnly)
        {

            // The Check methods warn read-only boxes with LightCoral rather than Red.
            if (IsReadOnly)
            {
                ctrl.BackColor = SystemColors.Control;
            }
            else
            {
                ctrl.BackColor = SystemColors.Window;
            }

            ctrl.ReadOnly = IsReadOnly;

        }

        public static void SetDataGridViewColumnsWidthByText(ref System.Windows.Forms.DataGridView dataGridView)
        {

            // Text is measured with the grid's own font. For each column the width taken is the
            // widest of the header and every row's formatted cell text.
            Graphics g = dataGridView.CreateGraphics();
            Font f = dataGridView.Font;

            foreach (System.Windows.Forms.DataGridViewColumn c in dataGridView.Columns)//column
            {
                int bump = 3;

                float w = g.MeasureString(c.HeaderText, f).Width + bump;
                // Cells of combo-box columns are padded by 21 instead of 3, while the header width
                // above was measured with 3.
                if (c is DataGridViewComboBoxColumn) bump = 21;

                foreach (System.Windows.Forms.DataGridViewRow r in dataGridView.Rows) //row
                {
                    string cellValue = r.Cells[c.Name].FormattedValue.ToString();
                    float wc = g.MeasureString(cellValue, f).Width + bump;
                    if (wc > w) w = wc;
                }
                // Three more pixels are added before rounding. Example: a 50-pixel header gives 53
                // and a 60-pixel combo-box cell gives 81, so the column becomes 84 wide.
                c.Width = Convert.ToInt32(w + 3);
            }

        }
    }
}
