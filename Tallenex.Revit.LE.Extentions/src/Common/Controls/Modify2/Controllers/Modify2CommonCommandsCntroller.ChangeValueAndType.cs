/*
 * Handles the value-changing commands of the element browser's grid context menu: sort-mark data
 * gathering, the framing location mark submenu, grid sorting, value and material changes, and
 * family type changes. Every path reads the Revit element from a row's hidden "AGAElementHid"
 * cell, which may hold an Element or an ElementInfoCS wrapper. menuItemChangeValue_Click runs its
 * work through TaskExecutor, opens a modeless transaction and commits it in a finally block. In
 * between it takes one route: a custom handler set on the browser, the browser's own change-value
 * dialog, a material picker, a type parameter editor, or a plain value dialog. Value edits capture
 * the grid's sort order before writing and restore it afterwards, then refresh the browser lightly
 * or fully.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ADB = Autodesk.Revit.DB;
using AUI = Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using System.Xml.Serialization;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortGrids;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Autodesk.Revit.DB.Architecture;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers

{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Fills category, parameterName and elements from the current grid selection and returns
        /// true when a category was found. It branches on the shape of the selection: one cell,
        /// cells on one row, cells in one column, or several rows and columns. Depending on the
        /// branch, the selected column's name is kept as the parameter name or replaced by the name
        /// InstaceTextParametersGetter.GetTextParameter returns for the category and "SortMark".
        /// Rows of different categories return false.
        /// </summary>
        private bool ToolStripMenuItemSortMarkGetData(ref Category category, ref string parameterName, ref List<Element> elements)
        {
            // Any exception raised while reading the grid or the elements makes the method return
            // false.
            try
            {
                //found category and paramterName (same for all selected elements

                //Single cell selected
                if (_elementBrowser.bidBrowser.dataGridView.SelectedCells.Count == 1)
                {
                    // isOk marks the cases where the column's own parameter is not used and the
                    // SortMark text parameter is looked up instead: non-string storage, a
                    // read-only parameter, or no parameter of that name on the element.
                    bool isOk = false;
                    Element el = null;
                    elements = new List<Element>();
                    // The column's Name, not its header text, is used as the parameter name looked
                    // up on the element.
                    parameterName = _elementBrowser.bidBrowser.dataGridView.Columns[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].ColumnIndex].Name;
                    // The hidden cell of the selected cell's row holds either the element itself
                    // or an ElementInfoCS; any other value leaves el null.
                    object value = _elementBrowser.bidBrowser.dataGridView.Rows[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].OwningRow.Index].Cells["AGAElementHid"].Value;
                    if (value is Element)
                        el = value as Element;
                    else if (value is ElementInfoCS)
                        el = (value as ElementInfoCS).Element;

                    if (el.Category != null)
                        category = el.Category;

                    // paramType starts as None and takes the storage type of the first parameter
                    // found.
                    StorageType paramType = StorageType.None;

                    if (el != null)
                    {
                        // get_Parameter with a string looks the parameter up by its name on the
                        // instance only.
                        Parameter parameter = el.get_Parameter(parameterName);

                        if (parameter != null)
                        {
                            //single or Multi likne 
                            if (parameter.StorageType != StorageType.String)
                                isOk = true;

                            if (paramType == StorageType.None)
                                paramType = parameter.StorageType;

                            //One nuch text, one multi
                            if (parameter.StorageType != paramType)
                                isOk = true;

                            // A writable parameter adds the element and takes its category. A
                            // read-only one still adds the element but sets isOk, so the SortMark
                            // parameter is used instead.
                            if (!parameter.IsReadOnly)
                            {
                                category = el.Category;
                                elements.Add(el);
                            }
                            else
                            {
                                elements.Add(el);
                                isOk = true;
                            }
                        }
                        else
                            isOk = true;

                    }

                    // Both isOk outcomes return true; isOk only decides whether parameterName is
                    // swapped. Example: a writable string column keeps its own name, while a
                    // Double column such as a length is replaced by the SortMark parameter name.
                    if (category != null)
                    {
                        if (isOk)
                        {
                            // The lookup runs against the active document for the element's
                            // category.
                            parameterName = InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, "SortMark");

                            return true;
                        }
                        else
                            return true;

                    }
                    else
                        return false;
                }
                else
                    //multiple cells of single row selected
                    if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                    {
                        // With a whole row or several cells of one row selected, no single column
                        // applies, so the SortMark parameter name is always used. In this branch
                        // elements is returned empty.
                        Element el = null;
                        elements = new List<Element>();
                        object value = _elementBrowser.bidBrowser.dataGridView.Rows[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].OwningRow.Index].Cells["AGAElementHid"].Value;
                        if (value is Element)
                            el = value as Element;
                        else if (value is ElementInfoCS)
                            el = (value as ElementInfoCS).Element;

                        if (el.Category != null)
                            category = el.Category;

                        if (category != null)
                        {
                            // The SortMark name is only looked up once a category is known;
                            // without one the method returns false.
                            parameterName = InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, "SortMark");
                            return true;
                        }
                        else
                            return false;

                    }
                    else
                        //one or more rows selected
                        if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                        {
                            // With cells in a single column, every selected row is checked against
                            // the column's parameter. The first row whose category differs from
                            // the first category found stops the method with false.
                            Element el = null;
                            bool isOk = false;
                            elements = new List<Element>();
                            parameterName = _elementBrowser.bidBrowser.dataGridView.Columns[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].ColumnIndex].Name;

                            // GetSelectedRows supplies the rows of all selected cells, so each
                            // element is visited once per row.
                            List<DataGridViewRow> rows = _elementBrowser.GetSelectedRows();

                            foreach (DataGridViewRow row in rows)
                            {
                                object value = row.Cells["AGAElementHid"].Value;
                                if (value is Element)
                                    el = value as Element;
                                else if (value is ElementInfoCS)
                                    el = (value as ElementInfoCS).Element;

                                // Categories are compared by Id, so two rows of the same category
                                // always match.
                                if (el.Category != null)
                                {
                                    if (category == null)
                                        category = el.Category;
                                    else
                                        //if not universal category
                                        if (category.Id != el.Category.Id)
                                        {
                                            return false;
                                        }
                                }

                                StorageType paramType = StorageType.None;

                                if (el != null)
                                {
                                    Parameter parameter = el.get_Parameter(parameterName);

                                    if (parameter != null)
                                    {
                                        //single or Multi likne 
                                        if (parameter.StorageType != StorageType.String)
                                            isOk = true;

                                        if (paramType == StorageType.None)
                                            paramType = parameter.StorageType;

                                        //One nuch text, one multi
                                        if (parameter.StorageType != paramType)
                                            isOk = true;

                                        //save category everytime because it will be set if parameter is ok
                                        if (!parameter.IsReadOnly)
                                        {
                                            category = el.Category;
                                            elements.Add(el);
                                        }
                                        else
                                        {
                                            elements.Add(el);
                                            isOk = true;
                                        }
                                    }
                                }
                            }

                            // As in the single-cell branch, true is returned whenever a category
                            // exists, with the SortMark name substituted only when isOk was set.
                            if (category != null)
                            {
                                if (isOk)
                                {
                                    parameterName = InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, "SortMark");

                                    return true;
                                }
                                else
                                    return true;

                            }
                            else
                                return false;

                        }
                        else
                            //multiple rows and columns
                            //or only rows
                            if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                            {
                                // With several rows and columns, every row whose element has a
                                // category is collected and the SortMark parameter name is always
                                // used.
                                Element el = null;
                                elements = new List<Element>();

                                List<DataGridViewRow> rows = _elementBrowser.GetSelectedRows();

                                foreach (DataGridViewRow row in rows)
                                {
                                    object value = row.Cells["AGAElementHid"].Value;
                                    if (value is Element)
                                        el = value as Element;
                                    else if (value is ElementInfoCS)
                                        el = (value as ElementInfoCS).Element;

                                    if (el.Category != null)
                                    {
                                        // The element is added before the category comparison, so
                                        // a mismatch returns false with elements already partly
                                        // filled.
                                        elements.Add(el);
                                        if (category == null)
                                            category = el.Category;
                                        else
                                            //if not universal category
                                            if (category.Id != el.Category.Id)
                                                return false;
                                    }
                                }
                                if (category != null)
                                {
                                    parameterName = InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, "SortMark");
                                    return true;
                                }
                                else
                                    return false;

                            }

            }
            catch
            {
                return false;
            }
            // Reached when none of the selection branches applies.
            return false;

        }

        /// <summary>
        /// Shows or hides the submenu parent and its three child items together; the fields must
        /// already be created by InitalizeSetFramingLocationMarkMenuItem.
        /// </summary>
        private void SetSetFramingLocationMarkMenu(bool visible)
        {
            menuItemSetFramingLocationMark.Visible = visible;
            menuItemSetFramingLocationMarkStart.Visible = visible;
            menuItemSetFramingLocationMarkLocation.Visible = visible;
            menuItemSetFramingLocationMarkEnd.Visible = visible;
        }

        /// <summary>
        /// Builds the start, location and end child items and their parent item, then inserts the
        /// parent into GridContextMenu at index. Texts come from the localization table, keyed by
        /// each item's name. The location item is wired to menuItemSetFramingLocationMark_Click,
        /// while start and end have their own handlers.
        /// </summary>
        private void InitalizeSetFramingLocationMarkMenuItem(int index)
        {

            menuItemSetFramingLocationMarkStart = new System.Windows.Forms.ToolStripMenuItem();
            menuItemSetFramingLocationMarkStart.Name = "menuItemSetFramingLocationMarkStart";
            menuItemSetFramingLocationMarkStart.Size = new System.Drawing.Size(203, 22);
            menuItemSetFramingLocationMarkStart.Text = Tallenex.Mui.Localization.GetString("menuItemSetFramingLocationMarkStart");
            menuItemSetFramingLocationMarkStart.Click += new System.EventHandler(menuItemSetFramingLocationMarkStart_Click);

            menuItemSetFramingLocationMarkLocation = new System.Windows.Forms.ToolStripMenuItem();
            menuItemSetFramingLocationMarkLocation.Name = "menuItemSetFramingLocationMarkLocation";
            menuItemSetFramingLocationMarkLocation.Size = new System.Drawing.Size(203, 22);
            menuItemSetFramingLocationMarkLocation.Text = Tallenex.Mui.Localization.GetString("menuItemSetFramingLocationMarkLocation");
            menuItemSetFramingLocationMarkLocation.Click += new System.EventHandler(menuItemSetFramingLocationMark_Click);

            menuItemSetFramingLocationMarkEnd = new System.Windows.Forms.ToolStripMenuItem();
            menuItemSetFramingLocationMarkEnd.Name = "menuItemSetFramingLocationMarkEnd";
            menuItemSetFramingLocationMarkEnd.Size = new System.Drawing.Size(203, 22);
            menuItemSetFramingLocationMarkEnd.Text = Tallenex.Mui.Localization.GetString("menuItemSetFramingLocationMarkEnd");
            menuItemSetFramingLocationMarkEnd.Click += new System.EventHandler(menuItemSetFramingLocationMarkEnd_Click);

            menuItemSetFramingLocationMark = new System.Windows.Forms.ToolStripMenuItem();
            menuItemSetFramingLocationMark.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuItemSetFramingLocationMarkStart,
            menuItemSetFramingLocationMarkLocation,
            menuItemSetFramingLocationMarkEnd});
            menuItemSetFramingLocationMark.Name = "menuItemSetFramingLocationMark";
            menuItemSetFramingLocationMark.Size = new System.Drawing.Size(203, 22);
            menuItemSetFramingLocationMark.Text = Tallenex.Mui.Localization.GetString("menuItemSetFramingLocationMark");

            // index must lie between zero and the current item count of GridContextMenu, or Insert
            // throws.
            GridContextMenu.Items.Insert(index, menuItemSetFramingLocationMark);

        }

        /// <summary>
        /// Sorts the grids of the active document, then runs a heavy refresh because element data
        /// has changed.
        /// </summary>
        private void menuItemSortGrids_Click(object sender, EventArgs e)
        {
            SortGrids.SortGrids.Sort(_commandData.Application.ActiveUIDocument.Document, true);
            //refresh elements
            _elementBrowser.RefreshDataHEAVY(false, false);
        }

        /// <summary>
        /// The actual work runs in menuItemChangeValue_ClickTask, handed to
        /// TaskExecutor.ExecuteTaskModalOrModless.
        /// </summary>
        private void menuItemChangeValue_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() =>
            {

                menuItemChangeValue_ClickTask(sender, e);
            }
            );
        }

        /// <summary>
        /// Changes the value of the selected cells along one of several routes, tried in a fixed
        /// order. The transaction is started first and committed in the finally block, so every
        /// route, including one that throws, ends with a commit.
        /// </summary>
        private void menuItemChangeValue_ClickTask(object sender, EventArgs e)
        {
            try
            {
                // The transaction is named with the localized menu text.
                StartTransactionForModeless(Tallenex.Mui.Localization.GetString("menuItemChangeValue"));

                // A custom handler set on the browser takes precedence over all built-in routes.
                if (_elementBrowser.bidBrowser.changeValueCustom == null)
                {
                    // Only the first selected column is used to pick the route.
                    List<Element> selectedElements = _elementBrowser.GetSelectedElements();
                    List<DataGridViewColumn> dataGridViewColumns = _elementBrowser.GetSelectedColumns();
                    // When every selected element has an instance parameter named after the first
                    // selected column and none of them is ElementId-based, the browser's own
                    // change-value handler is used.
                    if (Check4ChangeParametersVisible(selectedElements, dataGridViewColumns[0].Name))
                    {
                        _elementBrowser.bidBrowser.miChangeValue_Click(null, null);

                        try
                        {
                            // The light refresh runs only when the browser's window is not modal;
                            // any error from it is ignored.
                            if (!_elementBrowser.FindForm().Modal)
                                _elementBrowser.RefreshDataLIGHT("");
                        }
                        catch
                        {
                        }
                    }
                    else if (Check4Material(selectedElements[0]))
                    {
                        // The first selected element decides the material parameter and the list
                        // of materials, and the choice is applied to all selected elements. The
                        // result is the new material's name, or empty when the dialog was
                        // cancelled.
                        string dummyStr = ChangeMaterial(selectedElements[0], _elementBrowser.GetSelectedColumns()[0], selectedElements);

                        try
                        {
                            // An empty name means nothing changed, so the grid is left untouched.
                            if (!string.IsNullOrWhiteSpace(dummyStr))
                            {
                                // After refreshing the column, the material name is written into
                                // each selected row's cell, so the grid shows a name rather than
                                // an element id.
                                _elementBrowser.RefreshDataLIGHT(_elementBrowser.GetSelectedColumns()[0].Name);
                                foreach (DataGridViewRow dataGridViewRow in _elementBrowser.GetSelectedRows())
                                {
                                    dataGridViewRow.Cells[_elementBrowser.GetSelectedColumns()[0].Name].Value = dummyStr;
                                }
                            }
                        }
                        catch
                        {
                        }

                    }
                    else if(CheckForTypeParameters(_commandData))
                    {
                        // When CheckForTypeParameters succeeds, editing goes to the type parameter
                        // handler.
                        menuItemChangeTypeParameterValue_Click(null, null);
                    }
                    else
                    {
                        // Fallback route: the plain value dialog. The refresh flag is set only
                        // when a type parameter was written to the model.
                        bool refreshNeeded = false;
                        ChangeValue(_elementBrowser.bidBrowser.dataGridView, ref refreshNeeded);

                        if (refreshNeeded)
                        {
                            string par = "";
                            // The refresh is limited to one column only when exactly one column is
                            // selected; otherwise an empty string is passed.
                            if(dataGridViewColumns.Count == 1)
                            {
                                par = dataGridViewColumns[0].Name;
                            }

                            _elementBrowser.RefreshDataLIGHT(par);
                        }

                    }
                }
                else
                {
                    // The custom handler receives the grid and does all of the work itself.
                    _elementBrowser.bidBrowser.changeValueCustom.Invoke(_elementBrowser.bidBrowser.dataGridView);
                }

            }
            catch(Exception ex)
            {
                // Errors are logged and not rethrown; the finally block still commits.
                DebugUtilities.WriteLine(" menuItemChangeValue_Click(System.Object sender, System.EventArgs e)  ", ex);
            }
            finally
            {
                this.CommitModelessTransaction();
            }
            
        }

        /// <summary>
        /// Change the value for the selected cells
        /// </summary>
        /// <param name="dataGridView">The datagridview that is in changevalue</param>
        /// <param name="refreshNeeded">Return value wether refresh is needed</param>
        private void ChangeValue(DataGridView dataGridView, ref bool refreshNeeded)
        {
            // With no cells selected, nothing is shown or changed.
            if (dataGridView.SelectedCells.Count > 0)
            {
                // The dialog is seeded with the first selected cell, and its single result is
                // applied to every selected cell.
                FormGetValue form = new FormGetValue(Tallenex.Mui.Localization.GetString("menuItemChangeValue"), dataGridView.SelectedCells[0]);
                form.ShowDialog();
                // Any result other than OK leaves the grid and the model unchanged.
                if (form.DialogResult == DialogResult.OK)
                {
                    string oldSortColumn = "";
                    List<Tuple<DataRow, string>> listDataRowSortOrder = new List<Tuple<DataRow, string>>();
                    //if sort column is found remove sort and restore sort before changing value so the rows stay on the same position
                    BidBrowserModify2.IfColumnSortedBeforeChange(dataGridView, out oldSortColumn, out listDataRowSortOrder);

                    // For each cell, a writable String or Double type parameter is written to the
                    // model and shown in the cell. An instance or unknown parameter only changes
                    // the cell value when the cell is not read-only. A type parameter that is
                    // read-only or has another storage type is skipped.
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        // The row's hidden element cell may hold either an ElementInfoCS or an Element.
                        object hidValue = cell.OwningRow.Cells[GlobalConstantsBid.AGAElementHid_ParameterName].Value;
                        // The hidden cell may hold an ElementInfoCS wrapper or a bare Element;
                        // anything else gives a null element.
                        ElementInfoCS ei = hidValue as ElementInfoCS;
                        Element hidElement = ei != null ? ei.Element : hidValue as Element;

                        bool typeParameter = false;

                        //find parameter and set it's value
                        Parameter parameter = ElementInfoCS.GetParameter_InstanceOrType(hidElement, cell.OwningColumn.Name, ref typeParameter);

                        if (parameter != null && typeParameter)
                        {
                            if (!parameter.IsReadOnly && ( parameter.StorageType == StorageType.String || parameter.StorageType == StorageType.Double ))
                            {
                                // SetParameterValueString converts the text for the parameter's
                                // storage type.
                                ElementInfoCS.SetParameterValueString(parameter, form.ReturnValue);
                                cell.Value = form.ReturnValue;
                                refreshNeeded = true;
                            }
                        }
                        else
                        {
                            //if not readonly change the value in table
                            if (!cell.ReadOnly && !typeParameter)
                            {
                                cell.Value = form.ReturnValue;
                            }
                        }
                    }

                    // The sort order captured before the loop is restored, so edited rows keep
                    // their positions.
                    BidBrowserModify2.IfColumnSortedAfterChange(dataGridView, oldSortColumn, listDataRowSortOrder);

                    // Focus moves from the grid to the export button once the edit is done.
                    _elementBrowser.bidBrowser.buttonExport2Excel.Focus();
                }
            }

        }

        /// <summary>
        /// Returns true only when every element has an instance parameter of that name whose
        /// storage is not ElementId. A missing parameter or an ElementId parameter returns false.
        /// An empty list returns true.
        /// </summary>
        private bool Check4ChangeParametersVisible(List<Element> selectedElements, string parameterNames)
        {
            foreach (Element element in selectedElements)
            {
                Parameter parameter = element.get_Parameter(parameterNames);
                if (parameter != null)
                {
                    if (parameter.StorageType != StorageType.ElementId)
                        continue;
                    else
                        return false;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same test as Check4ChangeParametersVisible, but run on each element's type; an element
        /// without a type returns false.
        /// </summary>
        private bool Check4ChangeTypeParametersVisible(List<Element> selectedElements, string parameterNames)
        {
            foreach (Element element in selectedElements)
            {
                Element typeElement = ElementInfoCS.GetObjectTypeAsElement(element);

                if (typeElement != null)
                {
                    Parameter parameter = typeElement.get_Parameter(parameterNames);
                    if (parameter != null)
                    {
                        if (parameter.StorageType != StorageType.ElementId)
                            continue;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the parameter named after the first selected column, found on the
        /// instance or its type, is writable, stores an ElementId and is defined as a Material
        /// parameter. A null element or any exception returns false.
        /// </summary>
        private bool Check4Material(Element oElement)
        {
            try
            {
                if (oElement != null)
                {
                    bool isType = false;
                    Parameter oParameter = ElementInfoCS.GetParameter_InstanceOrType(oElement, _elementBrowser.GetSelectedColumns()[0].Name, ref isType);
                    if (oParameter != null && !oParameter.IsReadOnly
                        && oParameter.StorageType == StorageType.ElementId
                        && oParameter.Definition.ParameterType == ParameterType.Material)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Lets the user pick a material and writes its id to the same parameter on every element
        /// in elementsToChange. Returns the picked material's name, or an empty string when the
        /// parameter does not qualify, the dialog is cancelled or nothing is picked.
        /// </summary>
        private string ChangeMaterial(Element element, DataGridViewColumn dataGridViewColumn, List<Element> elementsToChange)
        {
            string materialName = string.Empty;
            bool isType = false;
            Parameter oParameter = ElementInfoCS.GetParameter_InstanceOrType(element, dataGridViewColumn.Name, ref isType);
            if (oParameter != null && !oParameter.IsReadOnly
                && oParameter.StorageType == StorageType.ElementId)
            {
                //To obtain the current material check the parameter value
                Element elMat = ElementInfoCS.GetElement(element.Document, oParameter.AsElementId());

                // The picker opens either when the current value refers to an element in the
                // Materials category, or when the parameter is defined as Material and is present
                // on the instance itself.
                if ((elMat?.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_Materials) ||
                        (oParameter.Definition.ParameterType == ParameterType.Material
                        && element.get_Parameter(oParameter.Definition) != null))
                {

                    // The list holds elements of the current material's category, or materials in
                    // general when there is no current material.
                    DataTable dataTableMaterials = PrepareDataTAbleForChangeMaterial(element, elMat);
                    DataView dataView = dataTableMaterials.DefaultView;
                    FormShowData form = new FormShowData(dataView, "Change Material",
                        DataGridViewSelectionMode.FullRowSelect,
                        new bool[] { true, false }, new int[] { 300 }, new string[] { "Material", "" }, 0);
                    form.Width = 300;
                    form.EnableDoubleClick();
                    // Single selection, so only one material id can come back.
                    form.dataGrid.MultiSelect = false;
                    if (form.ShowDialog() == DialogResult.OK)
                    {

                        // Only the first selected row is read. Its CategoryId column holds the
                        // material's element id, despite the column name.
                        DataGridViewSelectedRowCollection selectedRows = form.dataGrid.SelectedRows;
                        ElementId selectedId = null;
                        foreach (DataGridViewRow dataGridViewRow in selectedRows)
                        {
                            selectedId = (ElementId)dataGridViewRow.Cells["CategoryId"].Value;
                            break;
                        }
                        if (selectedId != null)
                        {
                            Element newElement = ElementInfoCS.GetElement(element.Document, selectedId);

                            if (newElement != null)
                            {
                                // isType is reset for each element because
                                // GetParameter_InstanceOrType writes it by reference. A failure on
                                // one element is ignored so the remaining elements are still set.
                                foreach (Element elementToChange in elementsToChange)
                                {
                                    try
                                    {
                                        isType = false;
                                        oParameter = ElementInfoCS.GetParameter_InstanceOrType(elementToChange, dataGridViewColumn.Name, ref isType);
                                        if (oParameter != null)
                                        {
                                            oParameter.Set(selectedId);
                                        }
                                    }
                                    catch { }
                                }
                                // The name comes from the picked element, even if some of the
                                // individual Set calls failed.
                                materialName = newElement.Name;
                            }

                        }
                    }

                }
            }
            return materialName;
        }

        /// <summary>
        /// Builds a two-column table of names and ids for the material picker, sorted by name
        /// through its DefaultView. Element types are excluded from the list.
        /// </summary>
        static private DataTable PrepareDataTAbleForChangeMaterial(Element element, Element elMaterial)
        {

            FilteredElementCollector collector = new FilteredElementCollector(element.Document);
            List<Element> materials = new List<Element>();
            // The category of the current material is reused when known, otherwise the Materials
            // category is collected.
            if(elMaterial != null && elMaterial.Category != null)
            {
                materials = collector.OfCategoryId(elMaterial.Category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;
            }
            else
            {
                materials = collector.OfCategory(BuiltInCategory.OST_Materials).WhereElementIsNotElementType().ToElements() as List<Element>;
            }
           
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("CategoryName", typeof(string));
            // ChangeMaterial reads this column by the name "CategoryId", so the two names must
            // change together.
            dataTable.Columns.Add("CategoryId", typeof(ElementId));
            foreach (Element elem in materials)
            {
                dataTable.Rows.Add(new object[] { elem.Name, elem.Id });
            }
            dataTable.DefaultView.Sort = "CategoryName";

            return dataTable;

        }

        /// <summary>
        /// Returns true when every element is a FamilyInstance that can have a type assigned and
        /// all share one family, which is returned in fam. Any other element, a fixed type or a
        /// second family returns false. An empty list returns true with fam null.
        /// </summary>
        public bool CheckIfChangeTypeIsAvailable(List<Element> selectedElements, out Family fam)
        {
            fam = null;
            foreach (Element elem in selectedElements)
            {
                if (elem is FamilyInstance)
                {
                    FamilyInstance famInst = elem as FamilyInstance;
                    if (!famInst.CanHaveTypeAssigned())
                        return false;
                    if (fam == null)
                        fam = famInst.Symbol.Family;
                    else
                    {
                        if (fam.Id == famInst.Symbol.Family.Id)
                            continue;
                        else
                            return false;
                    }

                }
                else
                    return false;
            }
            return true;

        }

        /// <summary>
        /// Same test without the single-family rule: every element must be a FamilyInstance that
        /// can have a type assigned. An empty list returns true.
        /// </summary>
        public bool CheckIfChangeTypeIsAvailable(List<Element> selectedElements)
        {
            foreach (Element elem in selectedElements)
            {
                if (elem is FamilyInstance)
                {
                    FamilyInstance famInst = elem as FamilyInstance;
                    if (!famInst.CanHaveTypeAssigned())
                        return false;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Lets the user pick one of the shared family's symbols and assigns it to every selected
        /// instance. An empty selection leaves fam null and returns early.
        /// </summary>
        private void ChangeFamilyTypeEPP()
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            Family fam = null;
            if (!CheckIfChangeTypeIsAvailable(selectedElements, out fam) || fam == null)
                return;
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("FamilySymbolName", typeof(string));
            dataTable.Columns.Add("FamilySymbolId", typeof(ElementId));
            foreach (FamilySymbol elem in fam.Symbols)
            {
                dataTable.Rows.Add(new object[] { elem.Name, elem.Id });
            }
            // The dialog shows the symbols sorted by name; the id column is read back by name
            // below.
            dataTable.DefaultView.Sort = "FamilySymbolName";
            DataView dataView = dataTable.DefaultView;
            FormShowData form = new FormShowData(dataView, "Change Family Type",
                DataGridViewSelectionMode.FullRowSelect,
                new bool[] { true, false }, new int[] { 300 }, new string[] { "Family Type", "" }, 0);
            form.EnableDoubleClick();
            form.dataGrid.MultiSelect = false;
            if (form.ShowDialog() == DialogResult.OK)
            {
                DataGridViewSelectedRowCollection selectedRows = form.dataGrid.SelectedRows;
                ElementId selectedId = null;
                // Only the first selected row counts; its FamilySymbolId cell holds the chosen
                // symbol's id.
                foreach (DataGridViewRow dataGridViewRow in selectedRows)
                {
                    selectedId = (ElementId)dataGridViewRow.Cells["FamilySymbolId"].Value;
                    break;
                }
                bool refreshNeeded = false;
                if (selectedId != null)
                {

                    // A transaction is opened here only when the browser's window is modeless; in
                    // a modal window the type changes run without one.
                    Transaction transaction = null;
                    System.Windows.Forms.Form thisWindow = _elementBrowser.FindForm();
                    if (!thisWindow.Modal)
                    {
                        transaction = TransactionUtilities.Start(_document, thisWindow.Text);
                    }
                    try
                    {
                        foreach (Element element in selectedElements)
                        {
                            FamilyInstance famInst = element as FamilyInstance;
                            if (famInst != null)
                            {
                                // Instances already on the chosen type are skipped, so
                                // refreshNeeded is set only when at least one instance actually
                                // changed.
                                if (famInst.Symbol.Id != selectedId)
                                {
                                    element.ChangeTypeId(selectedId);
                                    refreshNeeded = true;
                                }
                            }
                        }

                        if (transaction != null)
                        {
                            TransactionUtilities.Commit(transaction);
                        }
                    }
                    catch
                    {
                        if (transaction != null)
                        {
                            TransactionUtilities.RollBack(transaction);
                        }
                    }
                }

                if (refreshNeeded)
                {
                    // A heavy refresh follows because changing a type can change many columns of
                    // each row.
                    _elementBrowser.RefreshDataHEAVY(false, false);
                }
            }
        }

        /// <summary>
        /// Like menuItemChangeValue_Click, this passes its work to
        /// TaskExecutor.ExecuteTaskModalOrModless.
        /// </summary>
        private void menuItemReplaceType_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() =>
            {

                menuItemReplaceType_ClickTask(sender, e);
            }
            );
        }

        private void menuItemReplaceType_ClickTask(object sender, EventArgs e)
        {
            ReplaceFamilyType();
        }
    }
}
