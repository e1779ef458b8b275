/*
 * Supplies the openings browser with its grid display. A base class names the grouping fields that
 * must stay out of the grid, and a derived class uses that list in two steps. GetTmpTable first
 * shapes an empty column schema. ShowTmpTable later binds a filled table to a DataGridView, can
 * drop hidden host rows, tints the grouping columns and restores saved column widths.
 */
namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers
{
    // Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.ElementProperty
    // Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag
    // Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces.IDislapayDataTable
    // Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces.ITreeViewInvisbleGroupingFields
    // Tallenex.Revit.LorroZo.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName
    using Tallenex.Gui.Utils.DataGridViewHelpers;
    using Tallenex.Mui;
    using Tallenex.Revit.LorroZo.BID;
    using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes;
    using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces;
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using UnitUtils = Tallenex.Revit.LorroZo.Utilities.UnitUtils;

    /// <summary>
    /// Holds the grouping field names that may drive tree grouping but are never shown as grid
    /// columns; both methods of the derived class check this list.
    /// </summary>
    public class OpeningsTreeViewInvisbleGroupingFields : ITreeViewInvisbleGroupingFields
    {
        List<string> invisibleGroupingFields;

        public List<string> InvisibleGroupingFields { get => invisibleGroupingFields; set => invisibleGroupingFields = value; }

        public OpeningsTreeViewInvisbleGroupingFields()
        {
            // Two names are listed, the opening change-type field constant and OpeningUID; the
            // property setter can replace the whole list later.
            var list = new List<string>();

            list.Add(Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            list.Add("OpeningUID");
            invisibleGroupingFields = list;

        }
    }
    public class ShowDataTableOpenings : OpeningsTreeViewInvisbleGroupingFields, IDislapayDataTable
    {

        /// <summary>
        /// When false, ShowTmpTable strips rows whose row-visible flag is not true before binding.
        /// </summary>
        public bool showHostRows = true;

        /// <summary>
        /// Returns a table with columns only and no rows. Grouping columns come first and are
        /// read-only, then the remaining columns. A field is never added twice, and invisible
        /// grouping fields never appear. Example: groupFields [Level, OpeningUID] and
        /// visibleColumns [Width, Level] give Level (read-only) then Width.
        /// </summary>
        public DataTable GetTmpTable(DataTable dataTable, List<string> groupFields, List<string> visibleColumns)
        {
            DataTable t = new DataTable();

            foreach (string grouping in groupFields)
            {
                if (dataTable.Columns.Contains(grouping) && !InvisibleGroupingFields.Contains(grouping))
                {
                    if (!t.Columns.Contains(grouping))
                    {
                        var col = t.Columns.Add(grouping, dataTable.Columns[grouping].DataType);
                        col.ReadOnly = true;
                    }
                }
            }

            // A null list means every source column that is not a grouping field, in the source
            // table's order.
            if (visibleColumns != null)
            {
                foreach (string field in visibleColumns)
                {
                    if (dataTable.Columns.Contains(field, true) && !groupFields.Contains(field) && !t.Columns.Contains(field, true))
                    {
                        t.Columns.Add(field, dataTable.Columns[field].DataType);
                    }
                }
            }
            else
            {
                foreach (DataColumn column in dataTable.Columns)
                {
                    if (!groupFields.Contains(column.ColumnName) && !t.Columns.Contains(column.ColumnName))
                    {
                        t.Columns.Add(column.ColumnName, column.DataType);
                    }
                }
            }

            return t;
        }


        public void ShowTmpTable(DataTable t, bool RefreshDataNeeded, DataGridView dataGridView, List<string> _groupFields, DataTable _dataTable, ParameterDataManager ParameterData, EventHandler DataSourceChanged, Dictionary<string, int> _columnsWidths)
        {
            // When no refresh is requested, the grid is left untouched.
            if (!RefreshDataNeeded)
            {
                RefreshDataNeeded = true;

                return;
            }

            dataGridView.DataSource = null;

            GC.Collect();

            if (!showHostRows)
            {
                // Walks backwards so that removing row i does not shift the rows still to be
                // visited.
                for (int i = t.Rows.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        bool visibleRow = (bool)t.Rows[i][GlobalConstantsBid.AGARowVisible_ParameterName];
                        if (!visibleRow)
                            t.Rows.Remove(t.Rows[i]);

                    }
                    catch
                    {
                        // A row whose flag cannot be read as a bool, such as a missing column or a
                        // DBNull value, is removed too.
                        t.Rows.Remove(t.Rows[i]);
                    }
                }
            }

            dataGridView.DataSource = t;

            if (ParameterData != null)
                ParameterData.SetToolTips(ref dataGridView);

            foreach (string fld in _groupFields)
            {
                // Grouping columns that exist in the source and are not invisible get an opaque
                // pale yellow background (R255, G255, B128).
                if (_dataTable.Columns.Contains(fld) && !InvisibleGroupingFields.Contains(fld))
                    dataGridView.Columns[fld].DefaultCellStyle.BackColor = Color.FromArgb(255, 255, 255, 128);
            }

            // Saved widths are applied only to columns the grid actually has; other keys are
            // ignored.
            foreach (string fld in _columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(fld))
                    dataGridView.Columns[fld].Width = _columnsWidths[fld];
            }

            // Listeners receive the grid as sender once binding and styling are done.
            DataSourceChanged?.Invoke(dataGridView, new EventArgs());
        }
    }
}
