/*
 * Handles cell edits and a copy-value menu command in an element browser grid, writing grid values
 * into Revit element parameters. A cell edit maps the edited column's name to a parameter of the
 * element stored in the row's hidden "AGAElementHid" cell. It converts the value by storage type
 * and writes it, opening a transaction only when the hosting form is modeless and the document is
 * not already modifiable. The copy command runs through the task executor and lets the user pick a
 * target text parameter and a source parameter from the hidden columns. It then copies the source
 * value into the target on every matching row and mirrors it in the grid, all inside one
 * transaction that is committed in a finally block when the form is modeless.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Interface between control and Revit
    /// </summary>
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Runs after a grid cell changes. Header rows (index -1) are ignored, and the column name
        /// doubles as the name of the Revit parameter to write.
        /// </summary>
        public void DataGridView_CellValueChangedTask(object sender,
          DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            DataGridViewRow row = null;
            try
            {
                // Row lookup failures are swallowed and treated like a missing row, so an index
                // outside the grid ends the method quietly.
                row = bidBrowser.DataGridView.Rows[e.RowIndex];
            }
            catch { }
            if (row == null) return;
            // Each row carries its element wrapper in the hidden "AGAElementHid" column, and rows
            // marked ReadOnly are never written back.
            ElementInfoCS ei = (ElementInfoCS)row.Cells["AGAElementHid"].Value;
            if (ei.ReadOnly) return;
            Element e1 = ei.Element;
            string s = bidBrowser.DataGridView.Columns[e.ColumnIndex].Name;

            if (e1 == null) return;

            // A column that does not match a parameter on the element ends the method before any
            // transaction is started.
            Parameter p = e1.get_Parameter(s);
            if (p == null) return;
            Transaction transaction = null;
            var form = FindForm();
            // A transaction is started here only for a modeless form whose document is not already
            // modifiable, and the form's caption becomes its name.
            if (!form.Modal && !commandData.Application.ActiveUIDocument.Document.IsModifiable)
            {
                transaction = Tallenex.Revit.LE.Extentions.Utilities.TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, form.Text);
            }
            try
            {
                // A DBNull cell means the user cleared the value, and the else branch then writes
                // a neutral value for each storage type instead of the cell.
                if (!(row.Cells[e.ColumnIndex].Value is DBNull))
                    switch (p.StorageType)
                    {
                        case StorageType.Integer:
                            // Yes/No parameters are stored as integers, so the grid's bool becomes
                            // 1 or 0; a checked box writes 1.
                            if (p.Definition.ParameterType == ParameterType.YesNo)
                                p.Set(((bool)row.Cells[e.ColumnIndex].Value) ? 1 : 0);
                            else p.Set((int)row.Cells[e.ColumnIndex].Value);
                            break;
                        case StorageType.Double:
                            // The grid holds doubles in the parameter's display unit, so the value
                            // is converted to the API's internal unit before Set.
                            double value = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.CovertToAPI((double)row.Cells[e.ColumnIndex].Value, p.DisplayUnitType);
                            p.Set(value);
                            break;
                        case StorageType.String:
                            p.Set((string)row.Cells[e.ColumnIndex].Value);
                            break;
                    }
                else
                    switch (p.StorageType)
                    {
                        case StorageType.Integer:
                            // A cleared Yes/No cell leaves the parameter unchanged, while other
                            // integer parameters become 0.
                            if (p.Definition.ParameterType != ParameterType.YesNo)
                                p.Set(0);
                            break;
                        case StorageType.Double:
                            // Zero goes through the same unit conversion, so a cleared double is
                            // written the same way as a typed value.
                            double value = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.CovertToAPI(0d, p.DisplayUnitType);
                            p.Set(value);
                            break;
                        case StorageType.String:
                            p.Set("");
                            break;
                    }
                // Regeneration runs before the commit so the active view shows the new value.
                DocumentManager.RegenerateWithRefreshActiveView(commandData.Application.ActiveUIDocument);

                // Commit and rollback happen only when this method started the transaction. A
                // rejected value is not applied and is reported to the user in a message box.
                if (transaction != null) Tallenex.Revit.LE.Extentions.Utilities.TransactionUtilities.Commit(transaction);
            }
            catch (Exception ex)
            {
                if (transaction != null)
                    Tallenex.Revit.LE.Extentions.Utilities.TransactionUtilities.RollBack(transaction);
                // The warning caption is the column name, so the user sees which parameter
                // rejected the value.
                MessageBox.Show(ex.Message, s, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The real work is passed as a delegate to the task executor, which runs it in a modal or
        /// modeless context.
        /// </summary>
        public void menuItemCopyValue_Click(object sender, EventArgs e)
        {
            Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor
                .ExecuteTaskModalOrModless(() =>
                    menuItemCopyValue_ClickTask(sender, e));
        }
        public void menuItemCopyValue_ClickTask(object sender, EventArgs e)
        {
            // A modeless form has no enclosing transaction, so the method opens its own here and
            // commits it in the finally block.
            bool modless = !FindForm().Modal;
            Transaction transaction = null;
            try
            {

                #region start transaction
                try
                {
                    if (modless)
                    {
                        try
                        {
                            // A failure to start is swallowed, and the finally block still
                            // attempts a commit.
                            transaction = new Transaction(commandData.Application.ActiveUIDocument.Document);
                            transaction.Start(Mui.Localization.GetString("menuItemCopyValue"));
                        }
                        catch { }
                    }
                #endregion
                    string elementTypeParameterName = null;
                    List<Element> elementsForCategory = null;
                    var dataGrid = bidBrowser.DataGridView;
                    bool electricCircuits = false;
                    Category category = null;
                    // The helper fills in the category, the target parameter name, the elements of
                    // that category and the electric circuit flag from the grid; a false result
                    // ends the command without changes.
                    if (Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED
                        (out electricCircuits, ref category, ref elementTypeParameterName, ref elementsForCategory, ref dataGrid, commandData.Application.ActiveUIDocument.Document,
                        true))
                    {//Check if can copy host element from markable elements
                        // For electric circuits, the target name from the helper is replaced by a
                        // text parameter the user picks from the visible, writable parameters of
                        // the category.
                        if (electricCircuits)//some elements do not have system name, but they are hosted by electric circuit
                        {
                            Tallenex.Mui.Localization.GetString("globalCaptionSelectWhereToCopy");
                            elementTypeParameterName = SortMark.InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters
                                  (commandData.Application.ActiveUIDocument.Document,
                                  category,
                                  "",
                                  (ParameterType.Text),
                                  Tallenex.Mui.Localization.GetString("globalCaptionSelectWhereToCopy"));
                        }
                        // A blank name ends the command, and the finally block still commits the
                        // unused transaction.
                        if (string.IsNullOrWhiteSpace(elementTypeParameterName))
                        {
                            return;
                        }

                        //get element type parameter
                        var rows = GetSelectedRows();
                        // Only rows whose unique column holds an Element are copy targets.
                        var intersection = rows.Where(i => i.Cells[uniqueColumnName].Value
                            is Element).ToList();
                        // The first selected row is captured before the possible widening below,
                        // so it supplies the reference element even when every row is processed.
                        var firstElement = intersection.FirstOrDefault();
                        // When there is a single element, the copy is widened to all elements of
                        // the category and all grid rows.
                        if (elementsForCategory.Count == 1)
                        {//if only one element was selected
                            elementsForCategory = GetAllElementsAsElementsForCategory(category.Id.IntegerValue);

                            var rowsX = GetAllRows();
                            var intersectionX = rowsX.Where(i => i.Cells[uniqueColumnName].Value
                                is Element);
                            intersection = intersectionX.ToList();
                        }

                        var element = (GetBoundRow(firstElement)["AGAElementHid"] as ElementInfoCS).Element;
                        // The target parameter is resolved on the reference element, and its
                        // definition name is later used to find the same parameter on each row's
                        // element.
                        var selectedParameter = ElementInfoCS.GetParameter(element, elementTypeParameterName);

                        // The sources are the hidden columns whose name matches a parameter on the
                        // reference element, excluding the target parameter itself.
                        var hiddenParameters = bidBrowser.dataGridView.Columns.Cast<DataGridViewColumn>()//columns
                            .Where(i => !i.Visible)
                            .Select(i => new { columnName = i.Name, parameter = ElementInfoCS.
                                GetParameter(element, i.Name) }) //properties
                            .Where(i => object.ReferenceEquals(null, i.parameter) == false
                                && i.columnName != selectedParameter.Definition.Name);

                        var selectableParameters = hiddenParameters.Select(i =>
                            new KeyValuePair<string, Object>(i.columnName, i.parameter))
                                .ToList();
                        // The name and parameter pairs become table rows; the dialog shows the
                        // name column at 300 pixels and hides the column holding the Parameter
                        // object.
                        DataTable dataTable = (PrepareDataTable(selectableParameters));

                        //form
                        var param = Mui.Localization.GetString("globalCaptionParameter");
                        var message = Mui.Localization.GetString("globalCaptionSelectToWhatToCopy");
                        var form = new Tallenex.Revit.LE.Extentions.Common.Forms.FormShowData(
                            dataGridViewDataSource: dataTable.DefaultView,
                            captionDisplay: message,
                            selectionMode: DataGridViewSelectionMode.FullRowSelect,
                            columnVisibility: new bool[] { true, false },
                            columnWidth: new int[] { 300 },
                            columnNames: new string[] { Mui.Localization.GetString("globalCaptionParameterName") + " [" + ParameterType.Text + "]", param });

                        // Double-click handling comes from the parameter picker's handler, and
                        // with MultiSelect off at most one source row can be chosen.
                        form.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(
                            SortMark.InstaceTextParametersGetter.FormShowData_CellDoubleClick);
                        form.dataGrid.MultiSelect = false;
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            // The target name is registered in the parameter lists using the first
                            // row's element, so its column stays in the browser.
                            if (intersection.Count() != 0)//if from service
                            {//add edited parameter name to list, so it will always appear afrer restart
                                var param2 = elementTypeParameterName;
                                AddToAllParametersIfNeeded(param2, new System.Collections.Generic.List<Element>
                                (new Element[] { (GetBoundRow(intersection.ElementAt(0))["AGAElementHid"] as ElementInfoCS).
                                    Element }));
                                AddToSelectedParameters(elementTypeParameterName);
                            }
                            //select parameters
                            var selectedRows = form.dataGrid.SelectedRows;
                            foreach (DataGridViewRow row in selectedRows)
                            {
                                // The dialog rows expose the source name and its Parameter object
                                // under the column names "Parameter Name" and "Parameter".
                                var selectedParameterName = row.Cells["Parameter Name"].Value.ToString();
                                var selectedRevitParameter = row.Cells["Parameter"].Value as Parameter;
                                foreach (var hostRow in intersection)
                                {
                                    var hostElement = (GetBoundRow(hostRow)["AGAElementHid"] as ElementInfoCS).Element;
                                    // Each row's element is looked up separately, and rows whose
                                    // element lacks the target parameter are skipped.
                                    var targetParameter = ElementInfoCS.GetParameter(hostElement, selectedParameter.Definition.Name);
                                    if (targetParameter == null)
                                        continue;
                                    selectedParameter = targetParameter;
                                    // A string target takes the text of the source column's grid
                                    // cell, with DBNull written as an empty string, so the copied
                                    // value is what the grid shows.
                                    if (selectedParameter.StorageType == StorageType.String)
                                        selectedParameter.Set(Convert.ToString(hostRow.Cells[selectedParameterName].Value
                                            is DBNull ? string.Empty : hostRow.Cells[selectedParameterName].Value));
                                    else
                                    {
                                        // A non-string target reads the source parameter from the
                                        // row's own element and copies its raw value by that
                                        // source's storage type, so a double is copied in internal
                                        // units with no display conversion.
                                        var property = ElementInfoCS.GetParameter(hostElement,
                                            selectedRevitParameter.Definition.Name);
                                        switch (property.StorageType)
                                        {
                                            case StorageType.Integer:
                                                selectedParameter.Set(property.AsInteger());
                                                break;
                                            case StorageType.Double:
                                                selectedParameter.Set(property.AsDouble());
                                                break;
                                            case StorageType.String:
                                                selectedParameter.Set(property.AsString());
                                                break;
                                            case StorageType.ElementId:
                                                selectedParameter.Set(property.AsElementId());
                                                break;
                                            default: break;
                                        }
                                    }
                                    try
                                    {
                                        // The target's grid cell is set to match the source cell,
                                        // and the empty catch skips rows without such a column.
                                        hostRow.Cells[selectedParameter.Definition.Name].Value =
                                            hostRow.Cells[selectedParameterName].Value;
                                    }
                                    catch { }
                                }
                            }
                            // The grid is refreshed once, after all rows are written, using the
                            // target parameter name.
                            RefreshDataLIGHT(elementTypeParameterName);
                        }
                    }
                }
                catch { }


            }
            finally
            {
                #region Finish transaction
                // In modeless use the commit runs on every exit path, including the early return
                // above, and errors from Commit are swallowed.
                if (modless)
                {
                    try
                    {
                        transaction.Commit();
                    }
                    catch { }
                }

                #endregion
            }
        }
        /// <summary>
        /// The second menu entry runs the same copy task as menuItemCopyValue_Click.
        /// </summary>
        public void menuItemCopyValue_ClickCutOpening(object sender, EventArgs e)
        {
            Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor
                .ExecuteTaskModalOrModless(() =>
                    menuItemCopyValue_ClickTask(sender, e));
        }
    }
}
