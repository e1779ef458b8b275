/*
 * Writes edits made in the element browser's grid back to Revit parameters, and offers two bulk
 * actions: copying one column's values into a chosen text parameter, and filling selected cells
 * from a calculator dialog. Each grid row is tied to its model element by an ElementInfoCS stored
 * in the hidden "AGAElementHid" column, and grid column names double as parameter names. The
 * instance and type edit handlers both convert the cell's typed value by the parameter's storage
 * type, and they drop any failure without notice. The copy action picks its target parameter, lets
 * the user pick a source column, writes every affected element, then refreshes the grid for the
 * target parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Mui;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3
{
    public partial class ElementBrowser3 : UserControl
    {
        public void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The lookup sits in a try because an out-of-range index, such as -1 for header
            // events, throws; row then stays null and the handler exits.
            DataGridViewRow row = null;
            try
            {
                row = bidBrowser.DataGridView.Rows[e.RowIndex];
            }
            catch
            {
            }

            if (row == null)
                return;

            // The hidden column "AGAElementHid" carries the ElementInfoCS that ties a grid row to
            // its model element. Every row except the blank new row is expected to have it.
            var elementInfo = (ElementInfoCS)(row.Cells["AGAElementHid"].Value);
            // Rows whose ElementInfoCS is ReadOnly never reach the model; the edited value stays
            // only in the grid.
            if (elementInfo == null || elementInfo.ReadOnly)
            {
                return;
            }
            var element = elementInfo.Element;
            // The column name is the parameter lookup key, so a column not named after a parameter
            // of the element gives a null param and the edit is ignored.
            var paramName = bidBrowser.DataGridView.Columns[e.ColumnIndex].Name;
            var param = element.get_Parameter(paramName);
            if (param != null)
            {
                try
                {
                    // A non-DBNull cell holds a value typed by the grid column, and it is cast
                    // according to the parameter's storage type.
                    if (!(row.Cells[e.ColumnIndex].Value is DBNull))
                    {
                        switch (param.StorageType)
                        {
                            case StorageType.Integer:
                                // Yes/No parameters are stored as integers while the grid holds a
                                // bool, so true becomes 1 and false becomes 0.
                                if (param.Definition.ParameterType == ParameterType.YesNo)
                                    param.Set(((bool)row.Cells[e.ColumnIndex].Value) ? 1 : 0);
                                else
                                    param.Set(
                                        (int)row.Cells[e.ColumnIndex].Value);
                                break;
                            case StorageType.Double:
                                // The grid shows doubles in display units; CovertToAPI turns them
                                // into the API's internal value using the parameter's
                                // DisplayUnitType before Set.
                                var valueD = MyUnit.CovertToAPI((double)row.Cells[e.ColumnIndex].Value,
                                    param.DisplayUnitType);
                                param.Set(valueD);
                                break;
                            case StorageType.String:
                                param.Set((string)row.Cells[e.ColumnIndex].Value);
                                break;
                        }
                    }
                    else
                    {
                        // A cleared cell resets the parameter: integers to 0, doubles to a
                        // converted zero and strings to empty. Yes/No parameters keep their value,
                        // and ElementId parameters are not written in either branch.
                        switch (param.StorageType)
                        {
                            case StorageType.Integer:
                                if (param.Definition.ParameterType != ParameterType.YesNo)
                                    param.Set(0);
                                break;
                            case StorageType.Double:
                                var valueD = MyUnit.CovertToAPI(0.0, param.DisplayUnitType);
                                param.Set(valueD);
                                break;
                            case StorageType.String:
                                param.Set("");
                                break;
                        }
                    }
                }
                catch (Exception)
                { }
            }
        }
        /// <summary>
        /// Works the same way as DataGridView_CellValueChanged, but the parameter is read from the
        /// element returned by GetObjectTypeAsElement rather than from the row's element.
        /// </summary>
        public void DataGridView_CellValueChangedTypeParam(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = null;
            try
            {
                row = bidBrowser.DataGridView.Rows[e.RowIndex];
            }
            catch
            {
            }

            if (row == null)
                return;

            var elementInfo = (ElementInfoCS)(row.Cells["AGAElementHid"].Value);
            if (elementInfo == null || elementInfo.ReadOnly)
            {
                return;
            }
            var element = elementInfo.Element;
            var paramName = bidBrowser.DataGridView.Columns[e.ColumnIndex].Name;
            // Parameter lookup uses the element returned here; a null result ends the handler
            // before anything is written.
            element = ElementInfoCS.GetObjectTypeAsElement(element);
            if (element == null)
                return;
            var param = element.get_Parameter(paramName);
            if (param != null)
            {
                try
                {
                    if (!(row.Cells[e.ColumnIndex].Value is DBNull))
                    {
                        switch (param.StorageType)
                        {
                            case StorageType.Integer:
                                if (param.Definition.ParameterType == ParameterType.YesNo)
                                    param.Set(((bool)row.Cells[e.ColumnIndex].Value) ? 1 : 0);
                                else
                                    param.Set(
                                        (int)row.Cells[e.ColumnIndex].Value);
                                break;
                            case StorageType.Double:
                                var valueD = MyUnit.CovertToAPI((double)row.Cells[e.ColumnIndex].Value,
                                    param.DisplayUnitType);
                                param.Set(valueD);
                                break;
                            case StorageType.String:
                                param.Set((string)row.Cells[e.ColumnIndex].Value);
                                break;
                        }
                    }
                    else
                    {
                        switch (param.StorageType)
                        {
                            case StorageType.Integer:
                                if (param.Definition.ParameterType != ParameterType.YesNo)
                                    param.Set(0);
                                break;
                            case StorageType.Double:
                                var valueD = MyUnit.CovertToAPI(0.0, param.DisplayUnitType);
                                param.Set(valueD);
                                break;
                            case StorageType.String:
                                param.Set("");
                                break;
                        }
                    }
                }
                catch (Exception)
                { }
            }
        }

        protected virtual void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            // Clears the cells field each time the grid is rebound, before the new columns are
            // processed.
            cells = null;
            var dataGridView = (DataGridView)sender;
            // Runs on every rebinding, so any column in hiddenColumns is hidden and every other
            // column is made visible again.
            foreach (DataGridViewColumn column in dataGridView.Columns)
                column.Visible = !hiddenColumns.Contains(column.Name);

            SetGridMultiLanguage();
        }

        public DataRow GetBoundRow(DataGridViewRow row)
        {
            // Rows bound through a DataTable's view carry a DataRowView, and a plain DataRow is
            // also accepted. Anything else returns null, so callers that index the result fail on
            // unbound rows.
            if (row.DataBoundItem is DataRow)
                return row.DataBoundItem as DataRow;
            if (row.DataBoundItem is DataRowView)
            {
                var view = row.DataBoundItem as DataRowView;
                if (view != null)
                    return view.Row;
            }
            return null;
        }

        void menuItemCopyValue_Click(object sender, EventArgs e)
        {
            #region Paste like office
            string caption2 = null;
            List<Element> elementsElements = null;

            var dg = bidBrowser.DataGridView;
            bool categoryBased = false;
            Category element11 = null;
            // The helper fills categoryBased, element11, caption2 and elementsElements from the
            // grid; a false result aborts the copy.
            if (!CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out categoryBased, ref element11, ref caption2, ref elementsElements, ref dg, this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document, true))
            {
                return;
            }

            #region OfficeMimicr

            // For category-based data, caption2 is replaced by the user's pick among the visible,
            // writable text parameters of element11. A cancelled pick leaves it blank, which ends
            // the action below.
            if (categoryBased)
            {
                caption2 = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(
                    this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document, element11, "",
                    ParameterType.Text, Localization.GetString("globalCaptionSelectWhereToCopy"));
            }
            if (string.IsNullOrWhiteSpace(caption2))
                return;

            var selectedRow1s = GetSelectedRows();

            // Actually, the way this paste is working, it takes from first od the selected items, excluding the new one

            var copyFromhere = selectedRow1s.Where(i => !i.IsNewRow).ToList();
            // The first selected row that is not the new row supplies the reference element used
            // to build the list of source parameters.
            var firstSelectedRow = copyFromhere.FirstOrDefault();


            // With a single element, the copy scope widens to every element of the category and
            // every grid row. firstSelectedRow still comes from the selection.
            if (elementsElements.Count == 1)
            {
                elementsElements = GetAllElementsAsElementsForCategory(element11.Id.IntegerValue);
                var allRowss = GetAllRows();
                copyFromhere = allRowss.Where(i => !i.IsNewRow).ToList();
            }

            // selectedParameter starts as the caption2 parameter of the reference element; only
            // its definition name is used to find each row's target.
            var row = (GetBoundRow(firstSelectedRow)["AGAElementHid"] as ElementInfoCS).Element;
            var selectedParameter = ElementInfoCS.GetParameter(row, caption2);
            // Source candidates are the non-checkbox columns whose names resolve to a parameter on
            // the reference element, paired as name and Parameter for PrepareDataTable.
            var allParametersSel =
                this.bidBrowser.dataGridView.Columns.Cast<DataGridViewColumn>()
                    .Where(dc => (dc as DataGridViewCheckBoxColumn) == null)
                    .Select(dc => new
                    {
                        paramName = dc.Name,
                        paramParam = ElementInfoCS.GetParameter(row, dc.Name)
                    })
                    .Where(dc => dc.paramParam != null)
                    .Select(dc => new KeyValuePair<string, object>(dc.paramName, dc.paramParam))
                    .ToList();
            var dataTableSel = PrepareDataTable(allParametersSel);
            var allParametersSelColTitile = Localization.GetString("globalCaptionParameter");
            var allParametersSelTitle = Localization.GetString("globalCaptionSelectToWhatToCopy");
            // The dialog lists the sorted view of those candidates, and MultiSelect is switched
            // off below, so the user chooses exactly one source row.
            var form = new FormShowData(dataTableSel.DefaultView, allParametersSelTitle, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 },
                new[]
                                                                              {
                                                                                  Localization.GetString("globalCaptionParameterName") +" [" +ParameterType.Text.ToString()+ "]",
                                                                                  allParametersSelColTitile,
                                                                              }, 0.0);
            form.ShowDataCellDoubleClick += InstaceTextParametersGetter.FormShowData_CellDoubleClick;
            form.dataGrid.MultiSelect = false;
            if (form.ShowDialog() == DialogResult.OK)
            {
                #region MainLo

                // Act1
                if (copyFromhere.Count() != 0)
                {
                    // Before writing, caption2 is added to the browser's full and selected
                    // parameter lists, using the first target row's element to resolve it.
                    var p = caption2;
                    var ee2 = new List<Element>();
                    ee2.Add((GetBoundRow(copyFromhere[0])["AGAElementHid"] as ElementInfoCS).Element);
                    this.AddToAllParametersIfNeeded(p, ee2);
                    this.AddToSelectedParameters(caption2);
                }
                // Act2
                var reklist = form.dataGrid.SelectedRows;
                foreach (DataGridViewRow dataGridViewRow in reklist)
                {
                    // row2love is the grid column that holds the source values. failParameter
                    // comes from the reference element and only its name is used, to look up the
                    // same parameter on each target element.
                    var row2love = dataGridViewRow.Cells["Parameter Name"].Value.ToString();
                    Parameter failParameter = dataGridViewRow.Cells["Parameter"].Value as Parameter;
                    foreach (DataGridViewRow act2row in copyFromhere)
                    {
                        row = (GetBoundRow(act2row)["AGAElementHid"] as ElementInfoCS).Element;
                        // The target is looked up by name on each row's element; elements without
                        // it are skipped.
                        var targetParameter = ElementInfoCS.GetParameter(row,
                            selectedParameter.Definition.Name);
                        if (targetParameter == null)
                            continue;
                        selectedParameter = targetParameter;
                        // String targets take the grid text of the source column. For example, a
                        // source cell showing 12.5 writes "12.5", and a DBNull cell writes an
                        // empty string.
                        if (selectedParameter.StorageType == StorageType.String)
                        {
                            selectedParameter.Set(
                                act2row.Cells[row2love].Value as DBNull == null
                                    ? Convert.ToString(act2row.Cells[row2love].Value)
                                    : string.Empty);
                        }
                        else
                        {
                            // Non-string targets copy the stored value of the same-named source
                            // parameter on the same element, in internal units, rather than the
                            // grid text.
                            var failParameter1 = ElementInfoCS.GetParameter(row,
                                failParameter.Definition.Name);
                            switch (failParameter1.StorageType)
                            {
                                case StorageType.Integer:
                                    selectedParameter.Set(failParameter1.AsInteger());
                                    break;
                                case StorageType.Double:
                                    selectedParameter.Set(failParameter1.AsDouble());
                                    break;
                                case StorageType.String:
                                    selectedParameter.Set(failParameter1.AsString());
                                    break;
                                case StorageType.ElementId:
                                    selectedParameter.Set(failParameter1.AsElementId());
                                    break;
                            }
                        }
                        // The grid cell of the target column mirrors the copied value when that
                        // column exists; if it does not, the throw is ignored.
                        try
                        {
                            act2row.Cells[selectedParameter.Definition.Name].Value =
                                act2row.Cells[row2love].Value;
                        }
                        catch
                        {
                        }
                    }
                }

                // RefreshDataLIGHT receives the target parameter name once all rows are written.
                RefreshDataLIGHT(caption2);

                #endregion
            }
            #endregion
            #endregion
        }


        // Builds a table of parameter names and parameters, sorted by name.
        private static DataTable PrepareDataTable(List<KeyValuePair<string, object>> allParameters)
        {
            // The column names "Parameter Name" and "Parameter" are the keys the copy action reads
            // back from the dialog's selected row.
            DataTable table = new DataTable();
            table.Columns.Add("Parameter Name", typeof(string));
            table.Columns.Add("Parameter", typeof(Parameter));
            foreach (KeyValuePair<string, object> allParameter in allParameters)
                table.Rows.Add(allParameter.Key, allParameter.Value as Parameter);
            // Only DefaultView is sorted; the table's rows keep their input order, so consumers
            // must read through DefaultView to get the sorted order.
            table.DefaultView.Sort = "Parameter Name";
            return table;
        }

        void miCalculateValue_Click_old(object sender, EventArgs e)
        {
            // Selected cells in the new row are excluded. source2 then holds each remaining row
            // once, in the order its first selected cell was met.
            IEnumerable<DataGridViewCell> source = from DataGridViewCell c in bidBrowser.DataGridView.SelectedCells
                                                   where !c.OwningRow.IsNewRow
                                                   select c;

            IEnumerable<DataGridViewRow> source2 = (from c in source
                                                    select c.OwningRow).Distinct<DataGridViewRow>();

            // Each column is passed to the calculator as a pair of its name and its default font.
            IEnumerable<KeyValuePair<string, object>> source4 = from DataGridViewColumn column in bidBrowser.DataGridView.Columns
                                                                select new KeyValuePair<string, object>(column.Name, column.DefaultCellStyle.Font);

            List<List<object>> rows = new List<List<object>>();

            List<DataGridViewCell> list = new List<DataGridViewCell>();

            // Despite its name, this holds a column index: the first column in Columns order that
            // has a selected cell in any selected row. Only that column's selected cells go into
            // list; selections in other columns are ignored.
            int rowWithSelectedCells = -1;

            foreach (DataGridViewColumn col in bidBrowser.DataGridView.Columns)
            {
                var columnValues = new List<object>();

                #region New Big part - replacing value
                ///Make list of all values in selected column
                foreach (DataGridViewRow row in source2)
                {
                    // The index is fixed on the first selected cell found, so the check that
                    // follows in the same row already collects that cell.
                    if (rowWithSelectedCells == -1)
                    {
                        if (row.Cells[col.Index].Selected)
                        {
                            rowWithSelectedCells = col.Index;
                        }
                    }
                    if (rowWithSelectedCells == col.Index)
                    {
                        if (row.Cells[col.Index].Selected)
                        {
                            list.Add(row.Cells[col.Index]);
                        }
                    }
                    // Every column gets one entry per selected row, so rows is a list of columns,
                    // each the same length as source2.
                    if (!row.IsNewRow && row.Cells[col.Index].Value != null)
                    {
                        var formulaValue = row.Cells[col.Index].Value.ToString();
                        // When the group separator is ",", it is stripped, for example "1,234.5"
                        // becomes "1234.5". This cleaned text is used only for non-numeric cells,
                        // which are quoted, so a cell showing Wall becomes "\"Wall\"". Double and
                        // int cells pass their raw value, and null cells pass 0.
                        if (NumberFormatInfo.CurrentInfo.NumberGroupSeparator == ",")
                        {
                            formulaValue = formulaValue.Replace(",", string.Empty);
                        }
                        // parameter # (Double)
                        if (row.Cells[col.Index].ValueType == typeof(Double) || row.Cells[col.Index].ValueType == typeof(int))
                            columnValues.Add(row.Cells[col.Index].Value);
                        else
                            columnValues.Add("\"" + formulaValue + "\"");
                    }
                    else
                        columnValues.Add(0);
                }
                #endregion

                ///To bigger list of lists
                rows.Add(columnValues);
            }


            // StorageType.Double is passed whatever the types of the selected cells.
            CalculateValue.CalculateValue calc = new CalculateValue.CalculateValue(source4, rows, StorageType.Double);
            if (calc.ShowDialog() == DialogResult.OK)
            {
                var results = calc.SelectedCalculatedValues;

                // Results are matched to the collected cells by index, so results must hold at
                // least list.Count entries. Each assignment raises the grid's CellValueChanged
                // event, so any subscribed handler receives the new value.
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].Value = results[i];
                }
            }
        }
    }
}
