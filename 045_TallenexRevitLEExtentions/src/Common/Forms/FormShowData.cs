using System.Data;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    /// <summary>
    /// Shows a table of data in a grid, with OK and Cancel buttons in a row below it.
    /// </summary>
    public class FormShowData : Form
    {
        public DataGridView dataGrid;
        public TableLayoutPanel TableLayoutPanel1;
        public Button buttonOK;
        public Button buttonCancel;

        /// <summary>
        /// The columns of the view are shown as the flags say, with the widths given (a column
        /// beyond the arrays keeps its defaults).
        /// </summary>
        public FormShowData(DataView data, string caption, DataGridViewSelectionMode selectionMode, bool[] visibleColumns, int[] columnWidths)
        {
            Text = caption;
            dataGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = selectionMode };
            buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
            buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            TableLayoutPanel1 = new TableLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, ColumnCount = 3 };
            TableLayoutPanel1.Controls.Add(buttonOK, 1, 0);
            TableLayoutPanel1.Controls.Add(buttonCancel, 2, 0);
            Controls.Add(dataGrid);
            Controls.Add(TableLayoutPanel1);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            dataGrid.DataBindingComplete += (s, e) =>
            {
                for (int i = 0; i < dataGrid.Columns.Count; i++)
                {
                    if (visibleColumns != null && i < visibleColumns.Length)
                        dataGrid.Columns[i].Visible = visibleColumns[i];
                    if (columnWidths != null && i < columnWidths.Length)
                        dataGrid.Columns[i].Width = columnWidths[i];
                }
            };
            dataGrid.DataSource = data;
        }
    }
}
