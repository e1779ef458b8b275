/*
 * Sorts and filters an element browser's grid that is backed by a DataTable. SortDataNumeric gives
 * each sort field a double shadow column when all its non-null values are numeric, so "10" sorts
 * after "9"; a field with any other value sorts as text. It then copies the sorted rows into
 * e.Temporary and keeps the grid's current cell on a sort column. SetRowFilter builds the row
 * filter from a tree node, or clears it when there is nothing to filter on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// 021's overloads for the ElementBrowser, which exists nowhere: kept out of the build (see
    /// the project).
    /// </summary>
	public partial class Utilities
	{
        public static void SortDataNumeric( Common.Controls.ElementBrowser elementBrowser, Common.EventHandlers.BidBrowserSortDataEventArgs e)
        {
            // Collects ", column" pieces, and the leading separator is trimmed below. For example,
            // Fields [Width, Mark] with Width numeric gives "tmpSort_Width, Mark".
            string strOrder = "";
            foreach (string s in e.Fields)
            {
                // A column left from an earlier sort is removed first, since adding a duplicate
                // name would throw.
                if (e.Main.Columns.Contains("tmpSort_" + s))
                {
                    e.Main.Columns.Remove("tmpSort_" + s);
                }

                DataColumn dtCol = e.Main.Columns.Add("tmpSort_" + s, typeof(double));

                bool blnNumeric = true;

                foreach (DataRow dr in e.Main.Rows)
                {
                    // Null cells leave the shadow cell empty and do not make the field
                    // non-numeric.
                    if (!(dr[s] is System.DBNull))
                    {
                        if (IsNumeric(dr[s].ToString()))
                        {
                            try
                            {
                                // A failed conversion is swallowed and leaves that shadow cell
                                // empty, even though the value passed IsNumeric.
                                dr[dtCol.ColumnName] = Convert.ToDouble(dr[s]);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // One non-numeric value drops the shadow column, along with the values
                            // already copied into it, and ends the scan.
                            e.Main.Columns.Remove(dtCol);
                            blnNumeric = false;
                            break;
                        }
                    }
                }

                if (blnNumeric)
                {
                    strOrder = strOrder + ", " + dtCol.ColumnName;
                }
                else
                {
                    strOrder = strOrder + ", " + s;
                }
            }

            if (strOrder != "")
                strOrder = strOrder.Substring(2);

            e.Main.DefaultView.Sort = strOrder;

            elementBrowser.bidBrowser.Sort = e.Fields;

            foreach (DataRowView row in e.Main.DefaultView)
            {
                // Rows are copied in sorted order, and only the columns Temporary has, so shadow
                // columns are not carried over unless it has them.
                System.Data.DataRow nRow = e.Temporary.NewRow();
                foreach (DataColumn col in e.Main.Columns)
                {
                    if (e.Temporary.Columns.Contains(col.ColumnName))
                    {
                        nRow[col.ColumnName] = row[col.ColumnName];
                    }
                }
                e.Temporary.Rows.Add(nRow);
                e.NewOldRows.Add(nRow, nRow);

            }
            bool blnExists = false;
            // Checks whether the current column is one of the sort fields; a field with no grid
            // column throws and is skipped.
            foreach (string s in e.Fields)
            {
                try
                {
                    DataGridViewColumn dtgView = elementBrowser.bidBrowser.dataGridView.Columns[s];
                    if (dtgView.Index == elementBrowser.bidBrowser.ColumnIndex)
                    {
                        blnExists = true;
                        break;
                    }
                }
                catch
                {
                }
            }
            if (!blnExists)
            {
                // Otherwise moves to the first row and the first sort field. If that field has no
                // column or Fields is empty, the error is swallowed with RowIndex already set to
                // 0.
                try
                {
                    elementBrowser.bidBrowser.RowIndex = 0;
                    elementBrowser.bidBrowser.ColumnIndex = elementBrowser.bidBrowser.dataGridView.Columns[e.Fields[0]].Index;
                }
                catch
                {
                }
            }
            GC.Collect();

        }

        /// <summary>
        /// Establecer FiltraFilas
        /// </summary>
        /// <param name="elementBrowser"></param>
        /// <param name="node"></param>
        /// <param name="clearSelect"></param>
        public static void SetRowFilter(Common.Controls.ElementBrowser elementBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                // Any error, or a node that yields no fields, falls through to clearing the
                // filter; clearSelect also clears the sort in both branches.
                List<Common.Controls.BidBrowserTreeViewTag> fields = new List<Common.Controls.BidBrowserTreeViewTag>();
                Utilities.SetRowFilter(node, ref fields);
                if (fields.Count != 0)
                {
                    elementBrowser.bidBrowser.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(fields);
                    if (clearSelect)
                    {
                        elementBrowser.bidBrowser.Sort.Clear();
                    }
                    return;
                }
            }
            catch
            {
            }

            elementBrowser.bidBrowser.RowFilter.Clear();
            if (clearSelect)
            {
                elementBrowser.bidBrowser.Sort.Clear();
            }
        }
	}
}
