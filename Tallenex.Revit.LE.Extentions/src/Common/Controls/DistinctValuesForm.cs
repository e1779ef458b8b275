/*
 * Shows a DataTable in a read-only grid whose columns get headers from an optional caption map,
 * and after OK returns the selected cells that hold a value. The caller reads SelectedCells once
 * the dialog closes.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Shows the distinct values of grid columns (a column each, captions as given); the cells
    /// chosen with OK are SelectedCells.
    /// </summary>
    public class DistinctValuesForm : Form
    {
        public DataGridView dataGridView;
        public Button buttonOK;
        public Button buttonCancel;

        /// <summary>
        /// An empty caption map leaves each header as its column name.
        /// </summary>
        public DistinctValuesForm(DataTable values)
            : this(values, new Dictionary<string, string>())
        {
        }

        public DistinctValuesForm(DataTable values, Dictionary<string, string> columnCaptions)
        {
            dataGridView = new DataGridView { Name = "dataGridView", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, DataSource = values };
            // Columns exist only after binding generates them, so captions are applied here. Map
            // keys that match no column name are ignored.
            dataGridView.DataBindingComplete += (s, e) =>
            {
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    if (columnCaptions.ContainsKey(column.Name))
                        column.HeaderText = columnCaptions[column.Name];
                }
            };
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), DialogResult = DialogResult.OK };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // With right-to-left flow, Cancel, added first, sits rightmost and OK to its left.
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK });
            Text = Localization.GetString("menuItemDistinctValues");
            Name = "DistinctValuesForm";
            ClientSize = new Size(300, 350);
            StartPosition = FormStartPosition.CenterParent;
            // Enter and Esc close the dialog through the buttons' DialogResult values.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            // The fill grid is added before the bottom panel, so the panel docks first and the
            // grid takes the remaining space.
            Controls.Add(dataGridView);
            Controls.Add(buttons);
        }

        /// <summary>
        /// The chosen values' cells (empty cells left out).
        /// </summary>
        public List<DataGridViewCell> SelectedCells
        {
            get
            {
                List<DataGridViewCell> cells = new List<DataGridViewCell>();
                foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                {
                    // Table nulls show as DBNull, so three selected cells with one empty give two
                    // entries, in SelectedCells order.
                    if (cell.Value != null && !(cell.Value is System.DBNull))
                        cells.Add(cell);
                }
                return cells;
            }
        }
    }
}
