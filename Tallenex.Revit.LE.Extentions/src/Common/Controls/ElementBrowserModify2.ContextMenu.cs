/*
 * Context-menu handlers for the element grid control, working against the active Revit document.
 * The copy-value and calculate-value handlers share one flow: when the host form is not modal they
 * open their own Revit transaction, read the grid's category, target parameter name and elements,
 * show a picker dialog, write parameter values per element, then call RefreshDataLIGHT for the
 * target parameter. The transaction is committed in a finally block, so it is committed on every
 * exit path, including early returns. The zone handler reassigns spaces to an existing or newly
 * named zone. Menu setup adds the items once, and the Opening handler re-evaluates which items are
 * enabled each time the menu is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using System.Text;
using System.Globalization;
using System.Windows.Media;
using Autodesk.Revit.Attributes;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Copies one grid column's values into a chosen text parameter for every affected row,
        /// writing both the Revit parameter and the grid cell. The user picks the source column
        /// from the visible columns that resolve to a parameter on the first selected row's
        /// element.
        /// </summary>
        public void menuItemCopyValue_ClickCutOpeningTask(object sender, EventArgs e)
        {
            // A non-modal host form means no outer transaction is open around this handler, so it
            // opens and commits its own.
            bool isModless = !this.FindForm().Modal;

            Transaction transactionInitial = null;
            try
            {
                try
                {
                    if (isModless)
                    {
                        try
                        {
                            // Failure to start the transaction is swallowed, and the handler
                            // continues with transactionInitial possibly unstarted.
                            transactionInitial = new Transaction(commandData.Application.ActiveUIDocument.Document);
                            transactionInitial.Start(Localization.GetString("menuItemCopyValue"));
                        }
                        catch { }
                    }

                    string selectedParameterName = null;
                    List<Element> elements = null;
                    var bid = bidBrowser.DataGridView;
                    bool isInstance = false;
                    Category cat = null;

                    // Reads the grid's category, selected parameter name and elements (no
                    // parameter prompt here), so the instance branch below asks for the target.
                    if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isInstance, ref cat, ref selectedParameterName, ref elements, dg: ref bid, doc: commandData.Application.ActiveUIDocument.Document))
                    {

                        // For type data the parameter name returned by the grid read is used as
                        // the target as is; only instance data prompts the user for it.
                        if (isInstance)
                        {
                            selectedParameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(commandData.Application.ActiveUIDocument.Document, cat, "", ParameterType.Text, Localization.GetString("globalCaptionSelectWhereToCopy"));
                        }
                        // An empty name means the user cancelled the prompt or there is nothing to
                        // write; returning still runs the finally block.
                        if (string.IsNullOrWhiteSpace(selectedParameterName))
                        {
                            return;
                        }

                        // Only rows that are both visible and selected count, so rows hidden by a
                        // grid filter are never written.
                        List<DataGridViewRow> selectedRowsL = GetSelectedRows();
                        var selectedRows = selectedRowsL.Where(r => r.Visible == true && r.Selected == true).ToList();
                        // selectedRow1 is taken before any widening below, so it stays the first
                        // originally selected row and supplies the element that both copySource
                        // and the column list are resolved from.
                        var selectedRow1 = selectedRows.FirstOrDefault();
                        // With a single element the operation widens to the whole category: every
                        // element of the category and every visible row, not just the selected
                        // one.
                        if (elements.Count == 1)
                        {
                            elements = GetAllElementsAsElementsForCategory(cat.Id.IntegerValue);

                            List<DataGridViewRow> all = GetAllRows();
                            selectedRows = all.Where(r => r.Visible == true).ToList();
                        }

                        // copySource is the parameter named selectedParameterName on the first
                        // row's element; only its definition name is used later, to find the
                        // parameter to write on each row.
                        Autodesk.Revit.DB.Parameter copySource = ElementInfoCS.GetParameter((GetBoundRow(selectedRow1)["AGAElementHid"] as ElementInfoCS).Element, selectedParameterName);

                        // Keeps visible columns whose Tag resolves, via GetElementForColumn, to a
                        // non-null value for the first row's element. That value's StorageType
                        // appears in the dialog label.
                        var columns = bidBrowser.dataGridView.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible == true)
                                    .Select(c => new { column = c, dgvp = GetElementForColumn((ElementInfoCS)c.Tag, (GetBoundRow(selectedRow1)["AGAElementHid"] as ElementInfoCS).Element, commandData.Application.ActiveUIDocument.Document) }).Where(ca => ca.dgvp != null);


                        // Each entry is displayed as "ColumnName [StorageType]" and carries the
                        // bare column name as its value, so a column Mark holding text would show
                        // as "Mark [String]".
                        var columntParameter = columns.Select(n => new KeyValuePair<string, object>(n.column.Name + " [" + n.dgvp.StorageType.ToString() + "]", n.column.Name));
                        var columntParameterList = columntParameter.ToList();
                        var tbl = PrepareDataTable(columntParameterList);
                        string tblDGName = Localization.GetString("globalCaptionParameter");
                        string instruction = Localization.GetString("globalCaptionSelectToWhatToCopy");
                        // FormShowData shows the prepared table with full-row selection. The
                        // caption for the first column names the Text parameter type, and the
                        // second uses the generic parameter caption.
                        FormShowData formShowData = new FormShowData(tbl.DefaultView, instruction, DataGridViewSelectionMode.FullRowSelect, new bool[2] { true, false }, new int[1] { 300 },
                            new string[2] { Localization.GetString("globalCaptionParameterName") + " [" + ParameterType.Text.ToString() + "]", tblDGName }, 0);
                        formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(InstaceTextParametersGetter.FormShowData_CellDoubleClick);
                        // Single selection means the outer loop below normally runs once, for the
                        // one chosen source column.
                        formShowData.dataGrid.MultiSelect = false;
                        if (formShowData.ShowDialog() == DialogResult.OK)
                        {
                            // The target parameter is registered in the grid's parameter lists
                            // before any writes, using the first element to resolve it.
                            if (selectedRows.Count > 0)
                            {
                                string parameterName = selectedParameterName;
                                AddToAllParametersIfNeeded(parameterName, new List<Element> { elements[0] });
                                AddToSelectedParameters(selectedParameterName);
                            }

                            var selectedterRows = formShowData.dataGrid.SelectedRows;

                            foreach (DataGridViewRow selectedParameter in selectedterRows)
                            {
                                // The "Parameter Name" cell holds the bare column name, which
                                // doubles as the grid column key and as the name used to look up
                                // the source parameter on each element.
                                var parameterAsValue = selectedParameter.Cells["Parameter Name"].Value.ToString();


                                foreach (DataGridViewRow selectedRow in selectedRows)
                                {
                                    // Each row is mapped back to its Revit element through the
                                    // ElementInfoCS stored in the hidden AGAElementHid field of
                                    // its bound data row.
                                    var eToDerive = (GetBoundRow(selectedRow)["AGAElementHid"] as ElementInfoCS).Element;
                                    if (copySource != null)
                                    {
                                        try
                                        {
                                            Autodesk.Revit.DB.Parameter derivedParameter = ElementInfoCS.GetParameter(eToDerive, copySource.Definition.Name);
                                            if (derivedParameter != null)
                                            {
                                                // A string target takes the grid cell's displayed
                                                // value of the source column. A DBNull cell becomes
                                                // an empty string, and any other value goes through
                                                // Convert.ToString.
                                                if (derivedParameter.StorageType == StorageType.String)
                                                {
                                                    derivedParameter.Set(selectedRow.Cells[parameterAsValue].Value is DBNull ? string.Empty : System.Convert.ToString(selectedRow.Cells[parameterAsValue].Value));
                                                }
                                                else
                                                {
                                                    // A non-string target is copied typed from the
                                                    // source parameter, with the Set overload chosen by
                                                    // the source's storage type. A source stored as None
                                                    // leaves the target unchanged.
                                                    var parameter = ElementInfoCS.GetParameter(eToDerive, parameterAsValue);
                                                    switch (parameter.StorageType)
                                                    {
                                                        case Autodesk.Revit.DB.StorageType.Integer:

                                                            derivedParameter.Set(parameter.AsInteger());
                                                            break;
                                                        case Autodesk.Revit.DB.StorageType.Double:
                                                            derivedParameter.Set(parameter.AsDouble());
                                                            break;
                                                        case Autodesk.Revit.DB.StorageType.String:

                                                            derivedParameter.Set(parameter.AsString());
                                                            break;
                                                        case Autodesk.Revit.DB.StorageType.ElementId:
                                                            derivedParameter.Set(parameter.AsElementId());
                                                            break;
                                                        case Autodesk.Revit.DB.StorageType.None:
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                    // The grid cell is updated even when the Revit write was
                                    // skipped or failed, keeping the displayed value in step until
                                    // the refresh below.
                                    try
                                    {
                                        selectedRow.Cells[copySource.Definition.Name].Value = selectedRow.Cells[parameterAsValue].Value;
                                    }
                                    catch
                                    { }
                                }
                            }


                            // Runs once after every row is processed, and only when the dialog was
                            // confirmed.
                            RefreshDataLIGHT(selectedParameterName, null, true, true);
                        }
                    }
                }
                catch { }
            }
            finally
            {
                try
                {
                    // The commit runs on every exit from the try block, so writes made before an
                    // early return or a swallowed exception are kept.
                    if (isModless)
                    {
                        transactionInitial.Commit();
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Lets the user compute one value per element from the element's other parameter values in
        /// the CalculateValue dialog, then writes each result into the chosen target parameter. It
        /// uses the same transaction and grid-read pattern as the copy-value handler.
        /// </summary>
        private void miCalculateValue_Click_NEW(object sender, EventArgs e)
        {
            bool isModless = !this.FindForm().Modal;

            Transaction transactionInitial = null;
            try
            {
                try
                {
                    if (isModless)
                    {
                        try
                        {
                            transactionInitial = new Transaction(commandData.Application.ActiveUIDocument.Document);
                            transactionInitial.Start(Localization.GetString("menuItemCalculateValue"));
                        }
                        catch { }
                    }

                    string selectedParameterName = null;
                    List<Element> elements = null;
                    var bid = bidBrowser.DataGridView;
                    bool isInstance = false;
                    Category cat = null;

                    if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isInstance, ref cat, ref selectedParameterName, ref elements, dg: ref bid, doc: commandData.Application.ActiveUIDocument.Document))
                    {

                        if (isInstance)
                        {
                            selectedParameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(commandData.Application.ActiveUIDocument.Document, cat, "", ParameterType.Text, Localization.GetString("globalCaptionSelectWhereToCopy"));
                        }
                        if (string.IsNullOrWhiteSpace(selectedParameterName))
                        {
                            return;
                        }

                        // As in the copy handler, a single element widens the operation to every
                        // element of the grid's category.
                        if (elements.Count == 1)
                        {
                            elements = GetAllElementsAsElementsForCategory(cat.Id.IntegerValue);
                        }


                        if (elements != null)
                        {
                            try
                            {
                                // The first element determines the target parameter's storage
                                // type, which filters the candidate input parameters and drives
                                // the conversions below.
                                Element firstSelectedelement = elements[0];

                                Autodesk.Revit.DB.Parameter targetParameter = ElementInfoCS.GetParameter(firstSelectedelement, selectedParameterName);

                                // derivationApplicationParameter is later reassigned per element,
                                // while this first lookup only supplies the storage type.
                                Autodesk.Revit.DB.Parameter derivationApplicationParameter = ElementInfoCS.GetParameter(firstSelectedelement, selectedParameterName);

                                if (targetParameter != null)
                                {
                                    List<List<object>> calculationObjects = new List<List<object>>();
                                    List<KeyValuePair<string, object>> keyValueCalculationParameters = new List<KeyValuePair<string, object>>();

                                    // Without a category from the grid, the first element's own
                                    // category is used to list candidate parameters.
                                    if (cat != null)
                                    {
                                        keyValueCalculationParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, cat, derivationApplicationParameter.StorageType, true);
                                    }
                                    else
                                    {
                                        keyValueCalculationParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, firstSelectedelement.Category, derivationApplicationParameter.StorageType, true);
                                    }

                                    object value = null;

                                    //Horizontal

                                    for (int j = 0; j <= keyValueCalculationParameters.Count - 1; j++)
                                    {
                                        // Vertical
                                        List<object> rowObjects = new List<object>();

                                        // calculationObjects is indexed [parameter][element]. With
                                        // 3 candidate parameters and 5 elements it holds 3 lists
                                        // of 5 values, each list in the same element order as
                                        // elements.
                                        foreach (var eToDerive in elements)
                                        {
                                            value = null;
                                            // An instance parameter is preferred. If the element
                                            // lacks it, the same name is looked up on the
                                            // element's type element, so type values also feed the
                                            // calculation.
                                            targetParameter = ElementInfoCS.GetParameter(eToDerive, keyValueCalculationParameters[j].Key);
                                            if (targetParameter == null)
                                            {
                                                var elementForTargetParameterAsType = ElementInfoCS.GetObjectTypeAsElement(eToDerive);
                                                targetParameter = ElementInfoCS.GetParameter(elementForTargetParameterAsType, keyValueCalculationParameters[j].Key);
                                            }
                                            if (targetParameter != null)
                                            {
                                                // Double values are converted from internal API
                                                // units with rounding, so the dialog sees
                                                // display-unit numbers rather than raw internal
                                                // values.
                                                if (targetParameter.StorageType == StorageType.Double)
                                                {
                                                    value = MyUnit.CovertFromApiWithRounding(targetParameter);
                                                }
                                                else
                                                {
                                                    value = ElementInfoCS.GetParameterValue(targetParameter);
                                                }

                                            }
                                            // Missing parameters become DBNull rather than being
                                            // skipped, which keeps every inner list the same
                                            // length as elements.
                                            if (value == null)
                                                value = DBNull.Value;
                                            rowObjects.Add(value);
                                        }
                                        calculationObjects.Add(rowObjects);
                                    }

                                    CalculateValue.CalculateValue frm = new CalculateValue.CalculateValue(keyValueCalculationParameters, calculationObjects, derivationApplicationParameter.StorageType);
                                    if (frm.ShowDialog() == DialogResult.OK)
                                    {
                                        string parameterName = selectedParameterName;
                                        AddToAllParametersIfNeeded(parameterName, new List<Element> { firstSelectedelement });
                                        AddToSelectedParameters(selectedParameterName);

                                        // SelectedCalculatedValues is read by element position, so
                                        // entry i belongs to elements[i].
                                        List<object> valuesToDerive = frm.SelectedCalculatedValues;
                                        int i = 0;
                                        foreach (var eToDerive in elements)
                                        {
                                            derivationApplicationParameter = ElementInfoCS.GetParameter(eToDerive, selectedParameterName);
                                            // The index still advances for an element lacking the
                                            // target parameter. If the second of three elements is
                                            // skipped, the third still receives valuesToDerive[2].
                                            if (derivationApplicationParameter == null)
                                            {
                                                i++;
                                                continue;
                                            }

                                            // SetParameterValue writes first. The storage-type
                                            // switch below then writes again for integer and
                                            // double targets from the value's text form, and for
                                            // string and ElementId targets with the value cast
                                            // directly.
                                            ElementInfoCS.SetParameterValue(derivationApplicationParameter, valuesToDerive[i]);


                                            switch (derivationApplicationParameter.StorageType)
                                            {
                                                case Autodesk.Revit.DB.StorageType.Integer:
                                                    try
                                                    {
                                                        double doubleValue = 0;
                                                        string value1 = valuesToDerive[i].ToString();
                                                        // Where the current culture groups digits with a
                                                        // comma, commas are stripped before parsing, so
                                                        // "1,234.6" parses as 1234.6.
                                                        if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                        {
                                                            value1 = value1.Replace(",", "");
                                                        }
                                                        if (double.TryParse(value1, out doubleValue))
                                                        {
                                                            // Math.Round uses banker's rounding by default, so
                                                            // 1234.6 becomes 1235 but 2.5 becomes 2. The result
                                                            // is then stored as an Int32.
                                                            doubleValue = Math.Round(doubleValue, 0);
                                                            int Value = Convert.ToInt32(doubleValue);
                                                            derivationApplicationParameter.Set(Value);
                                                        }
                                                    }
                                                    catch { }//Errors ignored
                                                    break;
                                                case Autodesk.Revit.DB.StorageType.Double:
                                                    try
                                                    {
                                                        double doubleValue = 0;
                                                        string value1 = valuesToDerive[i].ToString();
                                                        if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                        {
                                                            value1 = value1.Replace(",", "");
                                                        }
                                                        if (double.TryParse(value1, out doubleValue))
                                                        {
                                                            // A parsed number is taken to be in the parameter's
                                                            // display units and is converted back to internal
                                                            // units before Set, mirroring the conversion used
                                                            // when building the matrix.
                                                            doubleValue = MyUnit.CovertToAPI(doubleValue, derivationApplicationParameter.DisplayUnitType);
                                                            derivationApplicationParameter.Set(doubleValue);
                                                        }
                                                    }
                                                    catch { }//Errors ignored
                                                    break;
                                                case Autodesk.Revit.DB.StorageType.String:
                                                    // The as-casts yield null when the computed value is
                                                    // not already a string or ElementId.
                                                    derivationApplicationParameter.Set((valuesToDerive[i] as string));
                                                    break;
                                                case Autodesk.Revit.DB.StorageType.ElementId:
                                                    derivationApplicationParameter.Set((valuesToDerive[i] as ElementId));
                                                    break;
                                                case Autodesk.Revit.DB.StorageType.None:
                                                default:
                                                    break;
                                            }
                                            i++;
                                        }
                                        RefreshDataLIGHT(selectedParameterName, null, true, true);
                                    }
                                }
                             
                            }
                            catch (Exception e1)
                            {
                                // Any exception during calculation or writing is reported in an
                                // error message box. Outer exceptions are swallowed, and the
                                // finally block still commits.
                                MessageBox.Show(e1.Message, Localization.GetString("messageBoxCaptionMessage"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }                         
                    }
                }
                catch { }
            }
            finally
            {
                try
                {
                    if (isModless)
                    {
                        transactionInitial.Commit();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs the zone assignment through TaskExecutor.ExecuteTaskModalOrModless rather than
        /// calling it directly.
        /// </summary>
        public void menuItemSetZone_Click(object sender, System.EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemSetZone_ClickTask(sender, e));
        }

        /// <summary>
        /// Offers every zone in Zones plus a "new zone" entry. It then either moves the spaces to
        /// the chosen zone or prompts for a name and assigns them to a zone of that name.
        /// </summary>
        public void menuItemSetZone_ClickTask(object sender, System.EventArgs e)
        {
            var zones = Zones.Select(z => new KeyValuePair<string, object>(z.Name, z));
            var items = zones.ToList();
            // The new-zone entry carries a null value, which is how the branch below tells it
            // apart from an existing zone.
            items.Add(new KeyValuePair<string, object>("<" + Localization.GetString("globalCaptionNewZone") + ">", null));

            FormListSelector form = new FormListSelector(items);

            if (form.ShowDialog() == DialogResult.OK)
            {
                bool success = true;

                if (form.SelectedId != null)
                {
                    var zone = form.SelectedId as Zone;
                    if (zone != null)
                    {
                        success = ChangeSpaceZone(zone);
                        // Only the existing-zone path checks ChangeSpaceZone's result. A false
                        // result shows a fixed error message and ends the handler.
                        if (success == false)
                        {
                            MessageBox.Show("Unexpected Error Ocuured. Pleas try again.");
                            return;
                        }
                    }
                }
                else
                {
                    // Asks for the new zone's name as a string. A cancelled dialog or an empty
                    // name makes no change.
                    FormGetValue formGetValue = new FormGetValue(Localization.GetString("messageEnterNewZoneName"), typeof(string));
                    if (formGetValue.ShowDialog() == DialogResult.OK)
                    {
                        var name = formGetValue.ReturnValue;
                        if (!string.IsNullOrEmpty(name))
                        {
                            ChangeSpaceZone(name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes enabled states every time the grid context menu opens, so they reflect the
        /// current selection and clipboard state.
        /// </summary>
        protected virtual void GridContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The define-connection selection is prepared only when that menu item exists on this
            // control.
            if (miDefineConnections != null)
            {
                PrepareElementsForDefineConnection();
            }
            miPaste.Enabled = SetMenuItemPaste();

            // Copy-value and calculate-value always share one enabled state.
            // SetMenuItemCalculateValue returns true, so both are always enabled.
            bool calculateValue = SetMenuItemCalculateValue();
            miCalculateValue.Enabled = calculateValue;
            menuItemCopyValue.Enabled = calculateValue;
        }

        /// <summary>
        /// Adds this control's items to the grid's context menu and hooks its Opening event. Copy,
        /// Paste, Copy Value and Calculate Value are appended in that order after the existing
        /// items.
        /// </summary>
        private void InitalizeMenuItems()
        {
            bidBrowser.GridContextMenu.Opening += new System.ComponentModel.CancelEventHandler(GridContextMenu_Opening);

            // The grid's existing "menuItemChangeValue" item is kept and only relabelled.
            bidBrowser.GridContextMenu.Items["menuItemChangeValue"].Text = Localization.GetString("menuItemChangeSelectedParameters");

            this.miCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.miCopy.Name = "miCopy";
            this.miCopy.Size = new System.Drawing.Size(203, 22);
            this.miCopy.Text = Localization.GetString("menuItemCopy");
            this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
            // Ctrl+C and Ctrl+V are set as shortcut keys on the Copy and Paste items.
            this.miCopy.ShortcutKeys = (System.Windows.Forms.Keys)((System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control));
            this.bidBrowser.GridContextMenu.Items.Add(miCopy);

            this.miPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.miPaste.Name = "miPaste";
            this.miPaste.Size = new System.Drawing.Size(203, 22);
            this.miPaste.Text = Localization.GetString("menuItemPaste");
            this.miPaste.Click += new System.EventHandler(this.miPaste_Click);
            this.miPaste.ShortcutKeys = (System.Windows.Forms.Keys)((System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control));
            this.bidBrowser.GridContextMenu.Items.Add(miPaste);

            this.menuItemCopyValue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCopyValue.Name = "menuItemCopyValue";
            this.menuItemCopyValue.Size = new System.Drawing.Size(203, 22);
            this.menuItemCopyValue.Text = Localization.GetString("menuItemCopyValue");
            this.menuItemCopyValue.Click += new System.EventHandler(this.menuItemCopyValue_Click);
            this.bidBrowser.GridContextMenu.Items.Add(menuItemCopyValue);

            this.miCalculateValue = new System.Windows.Forms.ToolStripMenuItem();
            this.miCalculateValue.Name = "miCalculateValue";
            this.miCalculateValue.Tag = "miCalculateValue";
            this.miCalculateValue.Size = new System.Drawing.Size(203, 22);
            this.miCalculateValue.Text = Localization.GetString("menuItemCalculateValue");
            this.miCalculateValue.Click += new System.EventHandler(this.miCalculateValue_Click_NEW);
            this.bidBrowser.GridContextMenu.Items.Add(miCalculateValue);

            // The separator index is computed before the host form check and used only by the
            // optional item below.
            int position = FormsUtilities.GetFirstMenuSeparatorIndex(BidBrowser.GridContextMenu.Items);
            // The extra parameter-creation item is added only when the host form is MODIFY2_TEST
            // and its _createAdditionalMenuForDataReader flag is set. It is inserted directly
            // after the first separator rather than appended.
            if ((this.FindForm() as MODIFY2_TEST) is MODIFY2_TEST && (this.FindForm() as MODIFY2_TEST)._createAdditionalMenuForDataReader)
            {
                this.menuItemShowGeneralParameterCreationForm = new System.Windows.Forms.ToolStripMenuItem();
                this.menuItemShowGeneralParameterCreationForm.Name = "menuItemShowGeneralParameterCreationForm";
                this.menuItemShowGeneralParameterCreationForm.Size = new System.Drawing.Size(203, 22);
                this.menuItemShowGeneralParameterCreationForm.Text = Localization.GetString("menuItemShowGeneralParameterCreationForm");
                this.menuItemShowGeneralParameterCreationForm.Click += new System.EventHandler(this.menuItemShowGeneralParameterCreationForm_Click);
                this.BidBrowser.GridContextMenu.Items.Insert(position + 1, menuItemShowGeneralParameterCreationForm);
            }         
        }

        /// <summary>
        /// Collects the selected elements and stores them for the define-connection command only
        /// when ManageDefineConnectionActivation accepts them; otherwise the previously stored set
        /// is left in place.
        /// </summary>
        private void PrepareElementsForDefineConnection()
        {
            HashSet<ElementInfoCS> res = GetSelectedElementInfoCSs();

            if (ManageDefineConnectionActivation(res))
            {
                selectedElementsForDefineConnection = res;
            }
        }

        /// <summary>
        /// Paste is enabled only when exactly one grid cell is selected and cells is non-null.
        /// </summary>
        private bool SetMenuItemPaste()
        {
            if (bidBrowser.DataGridView.SelectedCells.Count != 1 || cells == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true unconditionally, so the items it controls are never disabled by the Opening
        /// handler.
        /// </summary>
        private bool SetMenuItemCalculateValue()
        {
            return true;
        }
    }
}
