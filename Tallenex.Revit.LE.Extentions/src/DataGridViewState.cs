/*
 * Records a DataGridView's sort string, first displayed row and column, and selected cell
 * coordinates when constructed, and reapplies them through RestoreState. Restoring runs in three
 * separate try blocks, for sort, selection and scroll, so a failure in one still lets the later
 * ones run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions
{
    public class DataGridViewState
    {
        string _sortState;
        int columnIndex;
        List<Tuple<int, int>> selectedCells;
        int rowIndex;

        public DataGridViewState(DataGridView dgv)
        {
            try
            {
                // Only a DataTable source yields a sort; any other source makes the cast null, the
                // access throws, and _sortState stays null, so restore skips sorting.
                _sortState = (dgv.DataSource as System.Data.DataTable).DefaultView.Sort;
            }
            catch
            {
            }
            columnIndex = dgv.FirstDisplayedScrollingColumnIndex;
            rowIndex = dgv.FirstDisplayedScrollingRowIndex;

            selectedCells = new List<Tuple<int, int>>();
            foreach (DataGridViewCell item in dgv.SelectedCells)
            {
                selectedCells.Add(new Tuple<int, int>(item.RowIndex, item.ColumnIndex));
            }
        }

        public void RestoreState(DataGridView dgv)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(_sortState))
                {
                    (dgv.DataSource as System.Data.DataTable).DefaultView.Sort = _sortState;
                }
            }
            catch
            {
            }

            try
            {
                dgv.ClearSelection();
                foreach (var item in selectedCells)
                {
                    // Cells are found again by stored row and column index, not by data. If the
                    // grid now has fewer rows, the throw ends selection at that cell.
                    dgv.Rows[item.Item1].Cells[item.Item2].Selected = true;
                }
            }
            catch
            {

            }

            try
            {
                // If the column assignment throws, the row scroll is skipped too.
                dgv.FirstDisplayedScrollingColumnIndex = columnIndex;
                dgv.FirstDisplayedScrollingRowIndex = rowIndex;
            }
            catch
            {

            }
        }
    }
}
