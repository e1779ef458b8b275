/*
 * Lets the user pick rows from one table into another. Two grids show two tables of the caller's
 * data set. The ">" and "<" buttons move each selected grid row from one table to the other, and
 * OK closes the form with DialogResult.OK. The tables belong to the data set itself, so after the
 * form closes the caller reads the choice from the selected table. VisibleColumns and
 * VisibleColumnsHeaders are applied whenever a grid finishes binding.
 */
using System.Data;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    /// <summary>
    /// Moves rows between a table of the data set (the choices) and its table of the selected
    /// ones, both shown with the visible columns only.
    /// </summary>
    public class SelectForm : Form
    {
        private readonly DataTable _available;
        private readonly DataTable _selected;
        private readonly DataGridView _availableGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private readonly DataGridView _selectedGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private readonly Panel _panelMove = new Panel { Dock = DockStyle.Top, Height = 30 };

        /// <summary>
        /// Names of the columns left visible in both grids; every other column is hidden. When this
        /// is null, every generated column stays as it is.
        /// </summary>
        public string[] VisibleColumns;
        /// <summary>
        /// Headers for VisibleColumns, matched by index. A shorter or null array leaves the
        /// remaining columns with their own names.
        /// </summary>
        public string[] VisibleColumnsHeaders;

        public DataGridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            // Reads the available grid only; the setter keeps both grids alike.
            get { return _availableGrid.AutoSizeColumnsMode; }
            set { _availableGrid.AutoSizeColumnsMode = value; _selectedGrid.AutoSizeColumnsMode = value; }
        }

        public SelectForm(ref DataSet dataSet, string dataTableName, string selectedTableName)
        {
            _available = dataSet.Tables[dataTableName];
            _selected = dataSet.Tables[selectedTableName];
            Width = 600;
            Height = 400;
            Button add = new Button { Text = ">", Dock = DockStyle.Left };
            Button remove = new Button { Text = "<", Dock = DockStyle.Left };
            add.Click += (sender, e) => Move(_availableGrid, _selected);
            remove.Click += (sender, e) => Move(_selectedGrid, _available);
            _panelMove.Controls.Add(remove);
            _panelMove.Controls.Add(add);
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(_availableGrid);
            split.Panel2.Controls.Add(_selectedGrid);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // The Fill container is added before the docked panel and OK button, so it takes the
            // space they leave.
            Controls.Add(split);
            Controls.Add(_panelMove);
            Controls.Add(ok);
            AcceptButton = ok;
            _availableGrid.DataSource = _available;
            _selectedGrid.DataSource = _selected;
            _availableGrid.DataBindingComplete += (sender, e) => ShowColumns(_availableGrid);
            _selectedGrid.DataBindingComplete += (sender, e) => ShowColumns(_selectedGrid);
        }

        /// <summary>
        /// Hides the panel that reorders the selected rows; this form has none (its only caller,
        /// the areas' material lists, still chooses rows with the buttons that move them).
        /// </summary>
        public void HidePanelMove()
        {
        }

        /// <summary>
        /// Example: VisibleColumns {"Name","Code"} with headers {"Material"} shows Name under the
        /// header "Material" and Code under its own name, and hides every other column.
        /// </summary>
        private void ShowColumns(DataGridView grid)
        {
            if (VisibleColumns == null)
                return;
            foreach (DataGridViewColumn column in grid.Columns)
            {
                int index = System.Array.IndexOf(VisibleColumns, column.Name);
                column.Visible = index >= 0;
                if (index >= 0 && VisibleColumnsHeaders != null && index < VisibleColumnsHeaders.Length)
                    column.HeaderText = VisibleColumnsHeaders[index];
            }
        }

        private static void Move(DataGridView from, DataTable to)
        {
            foreach (DataGridViewRow row in from.SelectedRows)
            {
                // Each grid row wraps a DataRowView of its bound table; its Row is the record
                // being moved.
                DataRow dataRow = ((DataRowView)row.DataBoundItem).Row;
                // ImportRow copies the values into the target table first, so they survive the
                // removal from the source table that follows.
                to.ImportRow(dataRow);
                dataRow.Table.Rows.Remove(dataRow);
            }
        }
    }
}
