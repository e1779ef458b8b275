/*
 * Builds a two-list column picker in code. The constructor splits the parameters into an available
 * table and a selected table that share the ParameterInfo and Description columns. The selected
 * table adds a Total flag taken from each parameter's key-value list. The arrow buttons pass the
 * highlighted rows through Move from one table to the other, and OK only commits the selected
 * grid's pending edit. Callers read the outcome from the public grids' bound tables once the
 * dialog closes.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Chooses the columns of the quantities grid: parameters move from dgAvailable to dgSelected
    /// (and back); a selected column ticked "Total" is summed over each group.
    /// </summary>
    public class SelectElementsForm4Agregation : Form
    {
        public DataGridView dgAvailable;
        public DataGridView dgSelected;

        public SelectElementsForm4Agregation(Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, List<ParameterInfo> selectedParameters, ref DataTable allElementsTable)
        {
            DataTable available = new DataTable();
            available.Columns.Add("ParameterInfo", typeof(ParameterInfo));
            available.Columns.Add("Description", typeof(string));
            // Clone copies only the column layout, so both tables match before Total is added to
            // the selected one.
            DataTable selected = available.Clone();
            selected.Columns.Add("Total", typeof(bool));
            foreach (ParameterInfo parInfo in selectedParameters ?? new List<ParameterInfo>())
                selected.Rows.Add(parInfo, parInfo.Name, Serializations.KeyValue.GetItemValueAsBoolean(parInfo.KeyValueList, "Total"));
            // Every parameter whose name is not already in the selected table goes to the
            // available list, sorted by name. The name test scans all selected rows for each
            // parameter.
            foreach (ParameterInfo parInfo in allParameters.Values.Where(p => selected.Select().All(r => ((ParameterInfo)r["ParameterInfo"]).Name != p.Name)).OrderBy(p => p.Name))
                available.Rows.Add(parInfo, parInfo.Name);

            dgAvailable = NewGrid("dgAvailable", available, new Point(12, 12));
            dgSelected = NewGrid("dgSelected", selected, new Point(312, 12));
            Button add = new Button { Name = "buttonAdd", Text = ">", Location = new Point(274, 120), Width = 32 };
            Button remove = new Button { Name = "buttonRemove", Text = "<", Location = new Point(274, 150), Width = 32 };
            // The > button moves rows from available to selected, and the < button on the next
            // line moves them back the other way.
            add.Click += (s, e) => Move(dgAvailable, available, selected);
            remove.Click += (s, e) => Move(dgSelected, selected, available);
            Button ok = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), DialogResult = DialogResult.OK, Location = new Point(432, 320) };
            Button cancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(513, 320) };
            // Commits a pending Total checkbox edit so that the caller, reading the selected table
            // after OK, sees the last click.
            ok.Click += (s, e) => dgSelected.EndEdit();
            Text = Localization.GetString("globalCaptionSelectParameters");
            Name = "SelectElementsForm4Agregation";
            ClientSize = new Size(600, 355);
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { dgAvailable, add, remove, dgSelected, ok, cancel });
        }

        /// <summary>
        /// Both grids share size and options. After binding, the ParameterInfo column is hidden
        /// because it holds objects, and Description is read-only, so only Total in the selected
        /// grid can be edited.
        /// </summary>
        private static DataGridView NewGrid(string name, DataTable table, Point location)
        {
            DataGridView grid = new DataGridView { Name = name, Location = location, Size = new Size(256, 300), AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, DataSource = table };
            grid.DataBindingComplete += (s, e) =>
            {
                grid.Columns["ParameterInfo"].Visible = false;
                grid.Columns["Description"].ReadOnly = true;
                grid.Columns["Description"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            };
            return grid;
        }

        private static void Move(DataGridView grid, DataTable from, DataTable to)
        {
            // Any highlighted cell takes its whole row. Distinct keeps a row with several
            // highlighted cells from being moved twice, and ToList snapshots the rows before the
            // removals change the grid.
            foreach (DataRowView view in grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow.DataBoundItem).OfType<DataRowView>().Distinct().ToList())
            {
                // Only the first two columns are copied. A row moved into the selected table gets
                // DBNull for Total, and a row moved out loses its Total flag.
                to.Rows.Add(view.Row["ParameterInfo"], view.Row["Description"]);
                // Removing the row from the bound table also removes it from its grid.
                from.Rows.Remove(view.Row);
            }
        }
    }
}
