/*
 * Computes new values for one parameter of the elements listed in the browser grid, and supplies
 * small helpers that read the grid's selection. The click handler gets the target parameter and
 * elements through CopyHostElementMarkCommand and may ask the user to pick a text parameter. It
 * then builds one list of per-row values for each candidate parameter and passes them to the
 * CalculateValue dialog. On OK it writes the returned values into the Revit parameters element by
 * element and into the grid cells of the first selected column, then calls RefreshDataLIGHT for
 * that parameter. GetSelectedRows and GetAllRows supply the rows that the handler works on, and
 * GetBoundRow gives the element behind each row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI.Events;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.CalculateValue;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands;
using Tallenex.Products;
using Parameter = Autodesk.Revit.DB.Parameter;

#region Namespace

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Класс пользовательского элемента управления "ElementBrowserModify2", используемого при работе с BID Браузером и позволяющего вызывать контекстное меню
    /// с функциями расширения пользовательского интерфейса (функции пакета "Modify Value").
    /// </summary>
    public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl
    {
        #region Methods

        /// <summary>
        /// Метод обработки клика по дополнительному полю контекстного меню - stripMenuCalculateValue.
        ///  </summary>
        /// <param name="sender">Объект, для которого вызывается данный метод.</param>
        /// <param name="e">Объект, содержащий данные о событии.</param>
        private void miCalculateValue_Click(object sender, EventArgs e)
        {
            // The target parameter name and elements start empty and are filled through the ref
            // arguments of the data-gathering call below, which also receives the grid by ref.
            string selectedParameterNameForModiActions = null;
            List<Element> selectedElementsToApplyModActions = null;
            DataGridView dataGridViewToApply = bidBrowser.DataGridView;
            bool canChoose = false;
            Category generalCategory = null;

            // A false result ends the handler. On success, canChoose tells whether the user still
            // has to pick the target parameter, and generalCategory, when set, is the category
            // that the candidate parameters are later drawn from.
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out canChoose, ref generalCategory, ref selectedParameterNameForModiActions,
                ref selectedElementsToApplyModActions, ref dataGridViewToApply, commandData.Application.ActiveUIDocument.Document, true))
            {
                if (canChoose == true)
                {
                    // The picker is given the document, generalCategory and ParameterType.Text,
                    // and its result becomes the target parameter name.
                    selectedParameterNameForModiActions = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(commandData.Application.ActiveUIDocument.Document, generalCategory, "", ParameterType.Text, Localization.GetString("globalCaptionSelectWhereToCopy"));
                }
                // A whitespace-only name counts as empty, so the action ends without a message
                // before any row is read.
                if (String.IsNullOrWhiteSpace(selectedParameterNameForModiActions))
                {
                    return;
                }

                // Rows are taken from the owning rows of the selected cells, so a row counts once
                // however many of its cells are selected.
                List<DataGridViewRow> allRows = GetSelectedRows();

                // Keeps rows that are fully selected or whose AGAElementHid cell is selected. A
                // row with only other cells selected is dropped here, but it can still become
                // onlyOneSelectedRow below.
                List<DataGridViewRow> rows = allRows.Where(x => x.Selected || x.Cells["AGAElementHid"].Selected).ToList();

                // This is the first row in SelectedCells order, whatever the selection size. Its
                // selected cells decide which column is updated, and its element decides which
                // parameters are offered. A null value means nothing is selected, and the handler
                // does nothing further.
                DataGridViewRow onlyOneSelectedRow = GetSelectedRows().FirstOrDefault();

                // When a single element comes back, the targets become the elements of the
                // selected rows, so that each calculated value goes to the element of its row.
                if (selectedElementsToApplyModActions.Count == 1)
                {
                    var allR = GetAllRows();
                    rows = allR.Where(x => x.Selected || x.Cells["AGAElementHid"].Selected).ToList();
                    // Each element comes from the ElementInfoCS held in the AGAElementHid column
                    // of the row's bound data. The list follows the order of rows, and the write
                    // loop below relies on that order.
                    selectedElementsToApplyModActions = rows.Select(x => (GetBoundRow(x)["AGAElementHid"] as ElementInfoCS).Element).ToList();
                }

                if (onlyOneSelectedRow != null)
                {
                    try
                    {
                        List<DataGridViewCell> cells = new List<DataGridViewCell>();
                        // -1 means no column has been chosen yet. The index is fixed once, at the
                        // lowest-index column where onlyOneSelectedRow has a selected cell.
                        int firstSelectedColumnIndex = -1;

                        // Only one column ends up in cells. For example, with columns 2 and 5
                        // selected in the first row and three rows, index 2 is fixed and cells
                        // gets the column-2 cells of those three rows in rows order. Selection in
                        // the other rows is not checked.
                        foreach (DataGridViewColumn column in bidBrowser.DataGridView.Columns)
                        {
                            foreach (DataGridViewRow chosenRow in rows)
                            {
                                if (firstSelectedColumnIndex == -1 && onlyOneSelectedRow.Cells[column.Index].Selected == true)
                                {
                                    firstSelectedColumnIndex = column.Index;
                                }

                                if (firstSelectedColumnIndex == column.Index && onlyOneSelectedRow.Cells[column.Index].Selected == true)
                                {
                                    cells.Add(chosenRow.Cells[column.Index]);
                                }
                            }
                        }

                        // The offered parameters and the target storage type come from the element
                        // of onlyOneSelectedRow alone. If that element lacks the named parameter,
                        // selectedParameter is null and nothing is changed.
                        Element element = (GetBoundRow(onlyOneSelectedRow)["AGAElementHid"] as ElementInfoCS).Element;
                        Parameter selectedParameter = ElementInfoCS.GetParameter(element, selectedParameterNameForModiActions);

                        // The target is fetched into a second variable because selectedParameter
                        // is reassigned in the gathering loop. selectedParameterOriginal keeps the
                        // target's StorageType for the dialog.
                        Parameter selectedParameterOriginal = ElementInfoCS.GetParameter(element, selectedParameterNameForModiActions);

                        if (selectedParameter != null)
                        {
                            List<List<object>> anotherSelectedParametersValues = new List<List<object>>();

                            List<KeyValuePair<string, Object>> anotherSelectedParameters;
                            // Candidates come from generalCategory when the gathering call set it,
                            // otherwise from the category of the row's element. In both cases they
                            // are requested with the target's storage type.
                            if (generalCategory != null)
                            {
                                anotherSelectedParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, generalCategory, selectedParameterOriginal.StorageType, false);
                            }
                            else
                            {
                                anotherSelectedParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, element.Category, selectedParameterOriginal.StorageType, false);
                            }

                            // This value is shared across iterations and is set only in the
                            // fallback branch below.
                            object parameterValue = null;

                            // Builds a matrix indexed [candidate][row]. For two candidates and
                            // three rows, anotherSelectedParametersValues holds two lists of three
                            // values each, in rows order.
                            for (int j = 0; j <= anotherSelectedParameters.Count - 1; j++)
                            {
                                List<Object> anotherCellsValuesJ = new List<Object>();

                                foreach (DataGridViewRow row in rows)
                                {
                                    Element anotherElement = (GetBoundRow(row)["AGAElementHid"] as ElementInfoCS).Element;
                                    // The element's own parameter is tried first. When the element
                                    // has none under that key, the same key is looked up on its
                                    // type element.
                                    selectedParameter = ElementInfoCS.GetParameter(anotherElement, anotherSelectedParameters[j].Key);
                                    if (selectedParameter == null)
                                    {
                                        Element anotherElementType = ElementInfoCS.GetObjectTypeAsElement(anotherElement);
                                        selectedParameter = ElementInfoCS.GetParameter(anotherElementType, anotherSelectedParameters[j].Key);
                                    }
                                    // The value shown in the grid column named after the
                                    // parameter's definition name is preferred. When no such
                                    // column exists, the cell indexer throws and the value is read
                                    // from the parameter instead, with null stored as
                                    // DBNull.Value.
                                    try
                                    {
                                        anotherCellsValuesJ.Add(row.Cells[selectedParameter.Definition.Name].Value);
                                    }
                                    catch
                                    {
                                        parameterValue = ElementInfoCS.GetParameterValue(selectedParameter);
                                        if (parameterValue == null)
                                        {
                                            parameterValue = DBNull.Value;
                                        }
                                        anotherCellsValuesJ.Add(parameterValue);
                                    }
                                }

                                anotherSelectedParametersValues.Add(anotherCellsValuesJ);
                            }

                            // The dialog receives the candidate name/object pairs, the per-row
                            // values and the target storage type. SelectedCalculatedValues is read
                            // only after the dialog returns OK.
                            CalculateValue.CalculateValue calcValue = new CalculateValue.CalculateValue(anotherSelectedParameters, anotherSelectedParametersValues, selectedParameterOriginal.StorageType);
                            if (calcValue.ShowDialog() == DialogResult.OK)
                            {
                                List<Element> firstRowElements = new List<Element>();
                                firstRowElements.Add((GetBoundRow(rows[0])["AGAElementHid"] as ElementInfoCS).Element);
                                // Only the element of the first filtered row is passed here. An
                                // empty rows list makes rows[0] throw into the message-box handler
                                // below.
                                AddToAllParametersIfNeeded(selectedParameterNameForModiActions, firstRowElements);
                                AddToSelectedParameters(selectedParameterNameForModiActions);

                                List<Object> selectedCalculatedValues = calcValue.SelectedCalculatedValues;

                                // Calculated value j is written to element j, so the dialog must
                                // return its values in this element order and at least as many of
                                // them. If the list is too short, the numeric cases fail silently,
                                // while the String and ElementId cases fall into the outer
                                // handler. An element that lacks the target parameter is skipped.
                                for (int j = 0; j < selectedElementsToApplyModActions.Count; j++)
                                {
                                    Element elementToApply = selectedElementsToApplyModActions[j];
                                    Parameter parameterToApply = ElementInfoCS.GetParameter(elementToApply, selectedParameterNameForModiActions);
                                    if (parameterToApply == null)
                                        continue;

                                    switch (parameterToApply.StorageType)
                                    {
                                        // Integer values go through text. With "," as the group
                                        // separator, commas are stripped, so "1,234.6" becomes
                                        // "1234.6", parses to 1234.6 and rounds to 1235.
                                        // Math.Round rounds halves to even, so 2.5 gives 2. Text
                                        // that does not parse leaves the parameter unchanged.
                                        case StorageType.Integer:
                                            try
                                            {
                                                double d = 0;
                                                string s = selectedCalculatedValues[j].ToString();
                                                if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                {
                                                    s = s.Replace(",", "");
                                                }

                                                if (double.TryParse(s, out d))
                                                {
                                                    d = Math.Round(d, 0);
                                                    int i = (int)d;
                                                    parameterToApply.Set(i);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            break;
                                        // Uses the same parsing as the Integer case but without
                                        // rounding, so Set receives the parsed number unconverted.
                                        case StorageType.Double:
                                            try
                                            {
                                                double d = 0;
                                                string s = selectedCalculatedValues[j].ToString();
                                                if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                {
                                                    s = s.Replace(",", "");
                                                }
                                                if (double.TryParse(s, out d))
                                                {
                                                    parameterToApply.Set(d);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            break;
                                        // The as-cast gives null when the value is of another
                                        // type, so a non-string result is written as null rather
                                        // than converted.
                                        case StorageType.String:
                                            parameterToApply.Set(selectedCalculatedValues[j] as string);
                                            break;
                                        case StorageType.ElementId:
                                            parameterToApply.Set(selectedCalculatedValues[j] as ElementId);
                                            break;
                                    }
                                }

                                // cells holds the first selected column's cells in rows order, so
                                // value j goes into row j's cell. This mirrors the results into
                                // the grid, separately from the parameter writes above.
                                for (int j = 0; j < cells.Count; j++)
                                {
                                    // selectedParameter here is whatever the gathering loop
                                    // assigned last: the parameter found for the last candidate on
                                    // the last row, or the target parameter when no candidates
                                    // were returned. Its storage type decides how each value is
                                    // formatted.
                                    if (selectedParameter != null)
                                    {
                                        // Unlike the parameter write, a value that fails to parse
                                        // or throws is still put into the cell unchanged, so every
                                        // cell in the list receives a value.
                                        if (selectedParameter.StorageType == StorageType.Integer)
                                        {
                                            try
                                            {
                                                double d = 0;
                                                string s = selectedCalculatedValues[j].ToString();
                                                if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                {
                                                    s = s.Replace(",", "");
                                                }

                                                if (double.TryParse(s, out d))
                                                {
                                                    d = Math.Round(d, 0);
                                                    int i = (int)d;
                                                    cells[j].Value = i;
                                                }
                                                else
                                                {
                                                    cells[j].Value = selectedCalculatedValues[j];
                                                }
                                                continue;
                                            }
                                            catch
                                            {
                                                cells[j].Value = selectedCalculatedValues[j];
                                                continue;
                                            }
                                        }
                                        else if (selectedParameter.StorageType == StorageType.Double)
                                        {
                                            try
                                            {
                                                double d = 0;
                                                string s = selectedCalculatedValues[j].ToString();
                                                if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                {
                                                    s = s.Replace(",", "");
                                                }
                                                if (double.TryParse(s, out d))
                                                {
                                                    cells[j].Value = d;
                                                }
                                                else
                                                {
                                                    cells[j].Value = selectedCalculatedValues[j];
                                                }
                                                continue;
                                            }
                                            catch
                                            {
                                                cells[j].Value = selectedCalculatedValues[j];
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            cells[j].Value = selectedCalculatedValues[j];
                                        }
                                    }
                                    else
                                    {
                                        cells[j].Value = selectedCalculatedValues[j];
                                    }
                                }

                                // Runs after both the parameter and cell writes, so the grid
                                // reloads the target parameter's values.
                                RefreshDataLIGHT(selectedParameterNameForModiActions, null, true, true);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception raised while preparing the dialog or writing values ends
                        // the action, and its message is shown in an error box.
                        MessageBox.Show(exception.Message, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when every element in the set is structural framing or when the Define
        /// Connections item is missing. Otherwise it hides that item and returns false at the first
        /// element of another category. An empty set gives true, and this method never makes the
        /// item visible again.
        /// </summary>
        private bool ManageDefineConnectionActivation(HashSet<ElementInfoCS> selectedElements)
        {
            // ElementAt walks the set from its start on each call, so elements are visited in the
            // set's enumeration order.
            for (int i = 0; i < selectedElements.Count; i++)
            {
                // Compares the category's integer id with the built-in structural framing
                // category.
                if (selectedElements.ElementAt(i).Element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming &&
                        this.miDefineConnections != null)
                {
                    this.miDefineConnections.Visible = false;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Метод инициализации столбцов по умолчанию.
        /// </summary>
        /// <param name="list">Список параметров столбцов.</param>
        /// <returns>Новый список, содержащий параметр марки.</returns>
        public virtual List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            // The incoming list is replaced, not extended, so the result holds only the mark
            // parameter. A derived control can override this method to supply other defaults.
            list = new List<ParameterInfo>();
            list.Add(GlobalValuesBID.GetMarkParameterInfo());
            return list;
        }

        public List<ElementInfoCS> GetSelectedElementInfoCSList()
        {
            // Copies the items from GetSelectedElementInfoCSs into a new list, in their
            // enumeration order.
            var list = GetSelectedElementInfoCSs();

            var enList = new List<ElementInfoCS>();

            foreach (var l in list)
            {
                enList.Add(l);
            }

            return enList;
        }

        public List<DataGridViewColumn> GetSelectedColumns()
        {
            List<DataGridViewColumn> result = new List<DataGridViewColumn>();
            // Each column with at least one selected cell appears once, placed where its first
            // selected cell comes in SelectedCells.
            var list = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningColumn).Distinct();

            foreach (var l in list)
            {
                result.Add(l);
            }

            return result;
        }

        public List<DataGridViewRow> GetAllRows()
        {
            // Returns every row of the grid in grid order, including unselected rows. The click
            // handler filters them by selection itself.
            return bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Select(x => x).Distinct().ToList();
        }

        public List<DataGridViewRow> GetSelectedRows()
        {
            // The order follows SelectedCells rather than row indexes, and that order decides
            // which row the click handler treats as the first selected one.
            return bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow).Distinct().ToList();
        }

        #endregion
    }

    #endregion

}
