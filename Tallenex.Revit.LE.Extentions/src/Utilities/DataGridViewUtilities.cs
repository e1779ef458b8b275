/*
 * Measures the text of grid headers and cells in the grid's own font, and widens columns to fit;
 * it also tests whether selected cells share one column or one row, gathers the distinct rows
 * behind a selection, and turns off column sorting. SetAutoColumnWidths depends on
 * GetColumnWidthsForDataGridView, which returns a map from each column's Name to the widest
 * measured text in that column. That map is null when the grid is null, has no rows or no columns,
 * or when measuring throws. Most methods swallow their exceptions, so callers get no error and the
 * grid may be left partly changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Common;
using System.Drawing;



namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class DataGridViewUtilities
    {
        /// <summary>
        /// A column is resized only when its widest measured text is over 99; its new width is that
        /// value truncated to an int plus 25 of padding, so 140.6 becomes 165. Columns at 99 or
        /// below keep their current width. If the map is null or empty, nothing changes. If any
        /// step throws, the exception is swallowed and the columns already resized stay resized.
        /// </summary>
        public static void SetAutoColumnWidths(DataGridView dataGridView)
        {
            try
            {
                if (dataGridView != null)
                {
                    Dictionary<string, double> dictionaryColumnWidths = GetColumnWidthsForDataGridView(dataGridView);

                    if (dictionaryColumnWidths != null && dictionaryColumnWidths.Count > 0)
                    {
                        foreach (var kvp in dictionaryColumnWidths)
                        {
                            if (kvp.Key != null && kvp.Value is double)
                            {
                                if (kvp.Value > 99)
                                {
                                    dataGridView.Columns[kvp.Key].Width = (int)kvp.Value + 25;
                                }
                            }

                        }

                    }
                }
            }
            catch 
            {
            }
        
        }

        /// <summary>
        /// Each column starts at its header text width and is raised to the widest cell text found
        /// in any row. Two columns with the same Name make Add throw, and the catch then returns
        /// null for the whole grid. A grid with columns but no rows also returns null, not a map of
        /// header widths.
        /// </summary>
        public static Dictionary<string, double> GetColumnWidthsForDataGridView(DataGridView dataGridView)
        {
            //CLASS to hold column names as keys and the widest cell in KEY VALUE pair
            Dictionary<string, double> colWidths = new Dictionary<string, double>();

            //PROPERTIES to hold cell Width
            if (dataGridView != null && dataGridView.Rows.Count > 0 && dataGridView.Columns.Count > 0)
            {
                try
                {
                    SizeF headerTextLenght;
                    SizeF cellValueLenght;
                    // The Graphics comes from the grid itself, so MeasureString measures against
                    // the control's own device.
                    Graphics g = dataGridView.CreateGraphics();

                    //VISITS EACH COLUMN STORING THE LONGEST WITH
                    double longestWidth;
                    double currentWidth;

                    foreach (DataGridViewColumn dgvc in dataGridView.Columns)
                    {
                        //ADD INTIAL COLUMN NAME 
                        headerTextLenght = g.MeasureString(dgvc.HeaderText, dataGridView.Font);
                        longestWidth = Convert.ToDouble(headerTextLenght.Width);
                        // The header width is the floor, so a column whose cells are all empty
                        // keeps the width of its header text.
                        colWidths.Add(dgvc.Name, longestWidth);

                        //VISITS EACH ROW, CHECKS LENGTH OF CELL IN THIS COLUMN,
                        //IF LENGTH IS LONGER THAN PREVIOUS COLUMN WIDTH THEN REPLACE
                        //THIS SETS THE COLUMN DICTIONARY TO THE WIDTH OF THE WIDEST CELL
                        foreach (DataGridViewRow dgvr in dataGridView.Rows)
                        {
                            // Null and DBNull cells are skipped, so empty data-bound cells never
                            // take part in the width.
                            if (dgvr.Cells[dgvc.Name].Value != null && dgvr.Cells[dgvc.Name].Value != DBNull.Value)
                            {
                                cellValueLenght = g.MeasureString(dgvr.Cells[dgvc.Name].Value.ToString(), dataGridView.Font);
                                currentWidth = Convert.ToDouble(cellValueLenght.Width);

                                if (longestWidth < currentWidth)
                                {
                                    longestWidth = currentWidth;
                                    colWidths[dgvc.Name] = longestWidth;
                                }
                            }
                        }
                    }

                    return colWidths;
                }
                catch
                { 
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Every later cell is compared with the first cell's column, because previousColumnIndex
        /// is set once and never changed. An empty collection or a single cell returns true. Cells
        /// in columns 2, 2 and 3 return false when the third is reached.
        /// </summary>
        public static bool IsSelectedCellsOnSameColumn(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {

            int previousColumnIndex = -1;

            foreach (DataGridViewCell dgvc in dataGridViewSelectedCellCollection)
            {
                if (previousColumnIndex == -1)
                {
                    previousColumnIndex = dgvc.ColumnIndex;
                    continue;
                }
                else if (dgvc.ColumnIndex != previousColumnIndex)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This is the row counterpart of IsSelectedCellsOnSameColumn: the first cell's RowIndex is
        /// the reference, and an empty or single-cell selection returns true.
        /// </summary>
        public static bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {

            int previousRowIndex = -1;

            foreach (DataGridViewCell dgvc in dataGridViewSelectedCellCollection)
            {
                if (previousRowIndex == -1)
                {
                    previousRowIndex = dgvc.RowIndex;
                    continue;
                }
                else if (dgvc.RowIndex != previousRowIndex)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rows come back in the order of SelectedCells, and Distinct removes repeats by reference,
        /// so a row with three selected cells appears once. This method has no exception handling,
        /// unlike the others here.
        /// </summary>
        public static List<DataGridViewRow> GetSelectedRows(DataGridView dg)
        {
            List<DataGridViewRow> rows = dg.SelectedCells
                                           .Cast<DataGridViewCell>()
                                           .Select(cell => cell.OwningRow)
                                           .Distinct()
                                           .ToList();

            return rows;
        }

        /// <summary>
        /// disable sorting - manual sorting
        /// </summary>
        /// <param name="dataGridView"></param>
        public static void DisableSort(DataGridView dataGridView )
        {
            // Every column is set to NotSortable. Any exception is swallowed, so a failure part
            // way leaves the earlier columns changed.
            try
            {
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
                
            catch
            { 
            
            }
        }
    }
}
