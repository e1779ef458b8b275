using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Helpers for the grids of the forms.
    /// </summary>
    public partial class FormsUtilities
    {
        /// <summary>
        /// A click on a combo-box cell opens its list at once.
        /// </summary>
        public static void DataGridViewComboBox_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            if (grid == null || e.RowIndex < 0 || e.ColumnIndex < 0 || !(grid.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewComboBoxCell))
                return;
            grid.BeginEdit(true);
            if (grid.EditingControl is ComboBox comboBox)
                comboBox.DroppedDown = true;
        }
    }
}
