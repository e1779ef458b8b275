/*
 * Shows the DataSet's dtGridData table in a grid for renaming grids. The Sort button runs
 * MarkGrids with the two start marks typed in, which fills NewName in place. MarkGrids makes one
 * Mark pass per orientation; each pass orders that orientation's rows by position and hands out
 * consecutive marks from the start text. OK sets MarkNeed and copies the auto-sort checkbox into
 * triggerEnabled, and Cancel leaves both false. The grid is bound to the caller's own table, so
 * names filled by Sort remain there even after Cancel.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortGrids
{
    /// <summary>
    /// Names the grids anew: the vertical ones from left to right from the first vertical mark
    /// ("1", "2", ...), the horizontal ones from bottom to top from the first horizontal mark
    /// ("A", "B", ...); diagonal and arc grids keep their names. OK asks for the names to be
    /// written (MarkNeed), and whether new grids are to be named so too (triggerEnabled).
    /// </summary>
    public class FormSortGrids : Form
    {
        public DataTable dtGridData;
        public DataGridView dataGridView;
        public TextBox textBoxVerticalStart;
        public TextBox textBoxHorizontalStart;
        public CheckBox checkBoxAutoSortGrids;
        public Button buttonSort;
        public Button buttonOK;
        public Button buttonCancel;

        public bool HideTriger;
        public bool MarkNeed;
        public bool triggerEnabled;

        public FormSortGrids(DataSet ds)
        {
            // Mark reads the Orientation, X0 and Y0 columns of this table and writes its NewName
            // column.
            dtGridData = ds.Tables["dtGridData"];
            dataGridView = new DataGridView { Name = "dataGridView", Dock = DockStyle.Fill, DataSource = dtGridData, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
            textBoxVerticalStart = new TextBox { Name = "textBoxVerticalStart", Text = "1", Width = 50 };
            textBoxHorizontalStart = new TextBox { Name = "textBoxHorizontalStart", Text = "A", Width = 50 };
            checkBoxAutoSortGrids = new CheckBox { Name = "checkBoxAutoSortGrids", Text = Localization.GetString("checkBoxAutoSortGrids"), AutoSize = true };
            buttonSort = new Button { Name = "buttonSort", Text = Localization.GetString("menuItemSortGrids"), AutoSize = true };
            // Reads the text boxes at click time, so Sort can be pressed again after the start
            // marks are edited.
            buttonSort.Click += (s, e) => MarkGrids(dtGridData, textBoxVerticalStart.Text, textBoxHorizontalStart.Text);
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK") };
            // Sets DialogResult and closes the form itself, because this button has no
            // DialogResult of its own and the form has no AcceptButton.
            buttonOK.Click += (s, e) =>
            {
                MarkNeed = true;
                triggerEnabled = checkBoxAutoSortGrids.Checked;
                DialogResult = DialogResult.OK;
                Close();
            };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.AddRange(new Control[] { textBoxVerticalStart, textBoxHorizontalStart, buttonSort, checkBoxAutoSortGrids });
            FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            bottom.Controls.AddRange(new Control[] { buttonCancel, buttonOK });
            Text = Localization.GetString("menuItemSortGrids");
            Name = "FormSortGrids";
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = buttonCancel;
            Controls.Add(dataGridView);
            Controls.Add(top);
            Controls.Add(bottom);
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Fills NewName of the vertical and horizontal grids (see the class).
        /// </summary>
        public static void MarkGrids(DataTable dtGridData, string verticalStart, string horizontalStart)
        {
            // Ascending X0 orders vertical grids from left to right, and ascending Y0 orders
            // horizontal grids from bottom to top.
            Mark(dtGridData, "Vertical", "X0", verticalStart);
            Mark(dtGridData, "Horizontal", "Y0", horizontalStart);
        }

        private static void Mark(DataTable dtGridData, string orientation, string position, string start)
        {
            string mark = start;
            // Rows with any other Orientation keep their NewName. The cast requires X0 and Y0 to
            // hold doubles; a DBNull there throws.
            foreach (DataRow row in dtGridData.Rows.Cast<DataRow>().Where(r => Convert.ToString(r["Orientation"]) == orientation).OrderBy(r => (double)r[position]))
            {
                row["NewName"] = mark;
                // Each mark is the helper's successor of the previous one. For example, vertical
                // rows at X0 5, 0 and 10 are visited as 0, 5, 10, and the row at 0 gets the start
                // mark.
                mark = StringUtilities.getNextSymbolFromSymbol(mark);
            }
        }
    }
}
