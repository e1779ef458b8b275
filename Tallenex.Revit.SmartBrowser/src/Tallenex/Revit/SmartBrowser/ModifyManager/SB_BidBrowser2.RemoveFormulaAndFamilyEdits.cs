/*
 * Handles several grid context-menu commands of the bid browser that edit the in-memory family
 * library: clearing formulas from selected parameter cells, changing a parameter's instance flag
 * and group, marking families for deletion, copying one column's values into another, and adding a
 * new type. Most commands resolve the selected cells to families in UserFamilies by path, edit
 * their oFamily, oType and ParameterData objects in place, and hand each changed family to
 * DataManager.UpdateDataTableEntries with the data table and current grid rows. Edits that take
 * effect then append a timestamped, localized history line to the ModificationDescription of the
 * object returned by DublicateXMLInformation and pass it to ReininBrowserData. Copying values only
 * writes grid cells and records no history. Formula removal can fall back on a separately loaded,
 * cached library of original families to restore parameter values.
 */
namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    using Tallenex.Revit.LE.Extentions.Common.Controls;
    using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
    using Tallenex.Revit.LE.Extentions.Common.Forms;
    using Tallenex.Revit.LE.Extentions.Utilities;
    using Tallenex.Revit.SmartBrowser.XMLDataClases;
    using Autodesk.Revit.DB;
    using LoadFamily;
    using LoadFamily.XMLDataClases;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    public partial class SB_BidBrowser2 : BidBrowserModify2
    {

        /// <summary>
        /// Clears the formula of every selected column's parameter on the selected types, after the
        /// user confirms. _formulaDelete is set true for the whole run and is reset only at the
        /// very end, after the catch, so it is also reset when an exception message has been shown.
        /// </summary>
        private void menuItemRemoveFormula_Click(object sender, EventArgs e)
        {
            this._formulaDelete = true;
            try
            {
                // Choosing Cancel changes nothing, though _formulaDelete is still set and then
                // reset.
                if (MessageBox.Show(Mui.Localization.GetString("messageAreYourSureYouWantToClearFormulas"), Mui.Localization.GetString("menuItemRemoveFormula"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    IEnumerable<oFamily> matchingFamilies;
                    bool parameterCleared;
                    ParameterData data;
                    string typeLabel;
                    string formulaLabel;
                    string removedFormulaLabel;
                    // Maps each family path under the selected cells to the type names selected
                    // for it; its keys are compared with oPath and its values with TypeName below,
                    // and a path with a null list is skipped.
                    Dictionary<string, List<string>> familyPathsAndTypeNamesFromSelectedCells = this.GetFamilyPathsAndTypeNamesFromSelectedCells();
                    List<DataGridViewColumn> columns = base.GetSelectedColumns();
                    bool anyFamilyChanged = false;
                    // The object returned here receives the history text and is the one handed to
                    // ReininBrowserData at the end.
                    XMLInformation newXMLInformation = XMLInformation.DublicateXMLInformation(this._xmlController.XmlInformation);
                    List<string> historyEntries = new List<string>();
                    // One timestamp is taken before the loop, so every history line from this run
                    // carries the same hours-and-minutes stamp.
                    string timestamp = SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false);
                    using (Dictionary<string, List<string>>.Enumerator enumerator = familyPathsAndTypeNamesFromSelectedCells.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            KeyValuePair<string, List<string>> familyPathTypes = enumerator.Current;
                            KeyValuePair<string, List<string>> pair = familyPathTypes;
                            if (pair.Value == null)
                            {
                                continue;
                            }
                            // Families are matched by exact, case-sensitive equality between oPath
                            // and the dictionary key; a path with no family in UserFamilies is
                            // skipped.
                            matchingFamilies = from f in this.UserFamilies.OFamily
                                     where f.oPath.Equals(familyPathTypes.Key)
                                     select f;
                            if (((matchingFamilies != null) && (matchingFamilies.Count<oFamily>() > 0)) && (matchingFamilies != null))
                            {
                                // Only one family per path is processed: the loop breaks after the
                                // first family with a non-null Types list, whether or not any of
                                // its parameters was cleared, while a family with null Types
                                // passes control to the next match.
                                foreach (oFamily family in matchingFamilies)
                                {
                                    parameterCleared = false;
                                    if (family.Types == null)
                                    {
                                        continue;
                                    }
                                    KeyValuePair<string, List<string>> pair2 = familyPathTypes;
                                    // Each selected type name is compared with every type of the
                                    // family, and each selected column name with that type's
                                    // parameter names; only the first parameter named like a
                                    // column is changed.
                                    foreach (string typeName in pair2.Value)
                                    {
                                        foreach (oType type in family.Types)
                                        {
                                            if (type.TypeName == typeName)
                                            {
                                                using (List<DataGridViewColumn>.Enumerator columnEnumerator = columns.GetEnumerator())
                                                {
                                                    while (columnEnumerator.MoveNext())
                                                    {
                                                        DataGridViewColumn column = columnEnumerator.Current;
                                                        // A failure for one column, such as a null
                                                        // Parameters list on the type, is swallowed so the
                                                        // remaining columns and types are still processed.
                                                        try
                                                        {
                                                            IEnumerable<ParameterData> matchingParameters = from p in type.Parameters
                                                                                                 where p.ParameterName.Equals(column.Name)
                                                                                                 select p;
                                                            if (((matchingParameters != null) && (matchingParameters.Count<ParameterData>() > 0)) && (matchingParameters != null))
                                                            {
                                                                data = matchingParameters.First<ParameterData>();
                                                                data.IsDeterminedByFormula = false;
                                                                // The labels are built before Formula is cleared, so
                                                                // the history line keeps the removed formula; family
                                                                // Door, type 900, parameter Width with formula
                                                                // Height/2 gives "Door:900 -  -> Width -> Height/2".
                                                                typeLabel = family.oFamilyName + ":" + type.TypeName + " - ";
                                                                formulaLabel = data.ParameterName + " -> " + data.Formula;
                                                                removedFormulaLabel = typeLabel + " -> " + formulaLabel;
                                                                data.Formula = string.Empty;
                                                                // parameterState is created on demand because the
                                                                // status and changedValue flags below are written to
                                                                // it.
                                                                if (data.parameterState == null)
                                                                {
                                                                    data.parameterState = new ParamInfoForModifyState();
                                                                }
                                                                // Without a formula the parameter needs a fixed
                                                                // value: the value from the original library is
                                                                // taken when a matching family, type and parameter
                                                                // exist there; otherwise the value is emptied and
                                                                // flagged as changed.
                                                                if (!this.RestoreValueFromOriginal(family, type, ref data))
                                                                {
                                                                    data.ParameterValue = string.Empty;
                                                                    data.parameterState.changedValue = true;
                                                                }
                                                                // A formula that was added earlier in this session
                                                                // and is now removed cancels out, so the status
                                                                // returns to NA; removing any other formula is
                                                                // recorded as DeleteFormula.
                                                                if (data.parameterState.parameterStatus == ActionStatus.AddFormula)
                                                                {
                                                                    data.parameterState.parameterStatus = ActionStatus.NA;
                                                                }
                                                                else
                                                                {
                                                                    data.parameterState.parameterStatus = ActionStatus.DeleteFormula;
                                                                }
                                                                // Each cleared parameter gets its own history line,
                                                                // formatted from the shared timestamp and its label.
                                                                historyEntries.Add(string.Format(Mui.Localization.GetString("messageParametersFormulaRemoved"), timestamp, removedFormulaLabel));
                                                                parameterCleared = true;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // parameterCleared covers only this family; if nothing was
                                    // cleared, the family is not handed to UpdateDataTableEntries
                                    // and does not set anyFamilyChanged.
                                    if (!parameterCleared)
                                    {
                                        break;
                                    }
                                    // Passes the edited family to UpdateDataTableEntries, which
                                    // takes the data table and the current grid rows by reference.
                                    Tallenex.Revit.LE.Extentions.FamilyUI.WinForms.DataManager.UpdateDataTableEntries(ref this._dataTable, family, this._document, this.UserFamilies, ref this._currentDataGridRows);
                                    anyFamilyChanged = true;
                                    break;
                                }
                            }
                        }
                    }
                    // Nothing is reloaded and no history is written unless at least one family had
                    // a parameter cleared.
                    if (anyFamilyChanged)
                    {
                        // When steps is 0 the description is emptied first, so the history lines
                        // start fresh instead of following the description already held by the XML
                        // information.
                        if (this.steps == 0)
                        {
                            newXMLInformation.ModificationDescription = string.Empty;
                        }
                        if ((historyEntries != null) && (historyEntries.Count > 0))
                        {
                            // Every entry is prefixed with a blank line; two entries A and B after
                            // an emptied description give "\n\nA\n\nB".
                            for (int i = 0; i < historyEntries.Count; i++)
                            {
                                newXMLInformation.ModificationDescription = newXMLInformation.ModificationDescription + "\n\n" + historyEntries[i];
                            }
                        }
                        // The null first argument passes no parameter list, unlike the
                        // type-and-group change, which passes the edited parameter.
                        this.ReininBrowserData(null, newXMLInformation, false, true);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception outside the per-column try ends the run and its message is shown;
                // edits already made to families stay in place and no reload happens.
                MessageBox.Show(exception.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            this._formulaDelete = false;
        }

        /// <summary>
        /// Finds the family with the same path in the original library, the type with the same name
        /// there, and the parameter with the same name, and copies only its ParameterValue into
        /// paramData. Returns false, leaving paramData unchanged, when the library, family, type or
        /// parameter is missing or when any step throws.
        /// </summary>
        private bool RestoreValueFromOriginal(oFamily family, oType type, ref ParameterData paramData)
        {
            bool restored = false;
            try
            {
                // Original families are loaded on first need and reused on later calls.
                this.LoadOriginalFamilies();
                if ((this._originalFamilies != null) && (this._originalFamilies.OFamily != null))
                {
                    IEnumerable<oFamily> matchingFamilies = from oF in this._originalFamilies.OFamily
                                                  where oF.oPath == family.oPath
                                                  select oF;
                    if (((matchingFamilies != null) && (matchingFamilies.Count<oFamily>() > 0)) && (matchingFamilies != null))
                    {
                        // Only the first original family with the path and the first type with the
                        // name are consulted; a null Types or Parameters list makes the query
                        // throw, and the catch returns false.
                        List<oType> types = matchingFamilies.FirstOrDefault<oFamily>().Types;
                        IEnumerable<oType> matchingTypes = from oT in types
                                                         where oT.TypeName == type.TypeName
                                                         select oT;
                        if (((matchingTypes != null) && (matchingTypes.Count<oType>() > 0)) && (matchingTypes != null))
                        {
                            string parameterName = paramData.ParameterName;
                            IEnumerable<ParameterData> matchingParameters = from oP in matchingTypes.FirstOrDefault<oType>().Parameters
                                                                     where parameterName == oP.ParameterName
                                                                     select oP;
                            if (((matchingParameters != null) && (matchingParameters.Count<ParameterData>() > 0)) && (matchingParameters != null))
                            {
                                paramData.ParameterValue = matchingParameters.FirstOrDefault<ParameterData>().ParameterValue;
                                restored = true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return restored;
        }

        /// <summary>
        /// Opens the library at _originalFilePath only while _originalFamilies is null; if opening
        /// yields null, the next call tries again.
        /// </summary>
        private void LoadOriginalFamilies()
        {
            if (this._originalFamilies == null)
            {
                this._originalFamilies = LoadFamily.XMLDataClases.Families.OpenFamiliesLibraryFromPath(this._originalFilePath, false);
            }
        }

        /// <summary>
        /// Changes whether a parameter is instance or type, and its group, across all types of the
        /// families under the selected cells. The parameter to change is picked from the selected
        /// rows' current type parameters, and FormAddParameter supplies the new settings.
        /// </summary>
        private void menuItemChangeParameterTypeAndGroup_Click(object sender, EventArgs e)
        {
            IEnumerable<ParameterData> columnParameters;
            ParameterData oldParametr;
            string historyEntry;
            List<string> changedFamilyParameters;
            List<string> familyPaths;
            bool anyFamilyChanged;
            try
            {
                List<DataGridViewColumn> columns = base.GetSelectedColumns();
                oldParametr = null;
                // Each selected cell's row holds its FamilyTypeInfo in the
                // column_AGACurrentFamilyTypeInfo cell; per row the first selected column whose
                // name matches a current parameter is taken, and later cells overwrite earlier
                // picks, so the last matching cell decides oldParametr.
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    FamilyTypeInfo info = (FamilyTypeInfo)cell.OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                    if ((info != null) && (info.typeParamsCurrent != null))
                    {
                        using (List<DataGridViewColumn>.Enumerator columnEnumerator = columns.GetEnumerator())
                        {
                            while (columnEnumerator.MoveNext())
                            {
                                DataGridViewColumn column = columnEnumerator.Current;
                                columnParameters = from p in info.typeParamsCurrent
                                         where p.ParameterName.Equals(column.Name)
                                         select p;
                                if (((columnParameters != null) && (columnParameters.Count<ParameterData>() > 0)) && (columnParameters != null))
                                {
                                    try
                                    {
                                        oldParametr = columnParameters.First<ParameterData>();
                                        break;
                                    }
                                    catch
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
                // With no matching parameter under the selection no dialog is shown and nothing
                // changes.
                if (oldParametr != null)
                {
                    FormAddParameter parameter = new FormAddParameter(this._parameterNamesWithAllData, this._document);
                    parameter.InitForParamerModification(oldParametr);
                    parameter.Text = Mui.Localization.GetString("menuItemChangeParameterTypeAndGroup");
                    DialogResult result = parameter.ShowDialog();
                    if ((result == DialogResult.OK) && (parameter.ParameterForCreation != null))
                    {
                        // Families are walked only when the dialog's group or instance flag
                        // differs from the picked parameter; confirming the same values changes
                        // nothing.
                        if ((parameter.ParameterForCreation.ParameterGroup != oldParametr.ParameterGroup) || (parameter.ParameterForCreation.ParameterIsInstance != oldParametr.ParameterIsInstance))
                        {
                            string parameterName = oldParametr.ParameterName;
                            changedFamilyParameters = new List<string>();
                            familyPaths = this.GetFamilyPathsFromSelectedCells();
                            anyFamilyChanged = false;
                            using (List<string>.Enumerator familyPathEnumerator = familyPaths.GetEnumerator())
                            {
                                while (familyPathEnumerator.MoveNext())
                                {
                                    string familyPath = familyPathEnumerator.Current;
                                    // Families are matched by exact, case-sensitive path equality.
                                    IEnumerable<oFamily> families = from f in this.UserFamilies.OFamily
                                                                    where f.oPath.Equals(familyPath)
                                                                    select f;
                                    if (((families != null) && (families.Count<oFamily>() > 0)) && (families != null))
                                    {
                                        foreach (oFamily family in families)
                                        {
                                            bool typeChanged = false;
                                            if (family.Types != null)
                                            {
                                                foreach (oType type in family.Types)
                                                {
                                                    if (type.Parameters != null)
                                                    {
                                                        // Parameters are matched by the name of the chosen
                                                        // parameter, across every type of the family.
                                                        IEnumerable<ParameterData> sameNamedParameters = from p in type.Parameters
                                                                                                 where p.ParameterName.Equals(parameterName)
                                                                                                 select p;
                                                        if (((sameNamedParameters != null) && (sameNamedParameters.Count<ParameterData>() > 0)) && (sameNamedParameters != null))
                                                        {
                                                            // Only the first parameter with the name in each
                                                            // type is checked; it is updated when its instance
                                                            // flag or built-in group differs from the dialog's,
                                                            // and then receives all three of instance flag,
                                                            // group and built-in group and is marked modified.
                                                            ParameterData data = sameNamedParameters.First<ParameterData>();
                                                            if ((data.ParameterIsInstance != parameter.ParameterForCreation.ParameterIsInstance) || (data.BuiltInParamGroup != parameter.ParameterForCreation.BuiltInParamGroup))
                                                            {
                                                                data.ParameterIsInstance = parameter.ParameterForCreation.ParameterIsInstance;
                                                                data.ParameterGroup = parameter.ParameterForCreation.ParameterGroup;
                                                                data.BuiltInParamGroup = parameter.ParameterForCreation.BuiltInParamGroup;
                                                                if (data.parameterState == null)
                                                                {
                                                                    data.parameterState = new ParamInfoForModifyState();
                                                                }
                                                                data.parameterState.modified = true;
                                                                typeChanged = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Only the first family found for a path is
                                            // considered; when none of its types needed a change,
                                            // the path adds no history label and no refresh.
                                            if (typeChanged == false)
                                            {
                                                break;
                                            }
                                            // The "family -> parameter" label is added once per
                                            // family name, so two paths whose families share a
                                            // name give one line.
                                            if (!changedFamilyParameters.Contains(family.oFamilyName + " -> " + parameterName))
                                            {
                                                changedFamilyParameters.Add(family.oFamilyName + " -> " + parameterName);
                                            }
                                            Tallenex.Revit.LE.Extentions.FamilyUI.WinForms.DataManager.UpdateDataTableEntries(ref this._dataTable, family, this._document, this.UserFamilies, ref this._currentDataGridRows);
                                            anyFamilyChanged = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (anyFamilyChanged)
                            {
                                XMLInformation newXMLInformation = XMLInformation.DublicateXMLInformation(this._xmlController.XmlInformation);
                                string changedFamilyParametersText = string.Empty;
                                // Labels are joined with newlines and no trailing newline, e.g.
                                // "Door -> Width\nWindow -> Width".
                                for (int i = 0; i < changedFamilyParameters.Count; i++)
                                {
                                    if (i != (changedFamilyParameters.Count - 1))
                                    {
                                        changedFamilyParametersText = changedFamilyParametersText + changedFamilyParameters[i] + "\n";
                                    }
                                    else
                                    {
                                        changedFamilyParametersText = changedFamilyParametersText + changedFamilyParameters[i];
                                    }
                                }
                                historyEntry = string.Format(Mui.Localization.GetString("messageModifiedParameters"), SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), changedFamilyParametersText);
                                // When steps is 0 the description is emptied, so the new history
                                // line starts fresh.
                                if (this.steps == 0)
                                {
                                    newXMLInformation.ModificationDescription = string.Empty;
                                }
                                newXMLInformation.ModificationDescription = newXMLInformation.ModificationDescription + "\n\n" + historyEntry;
                                // The picked parameter is passed in a one-item list together with
                                // the updated XML information.
                                this.ReininBrowserData(new List<ParameterData> { oldParametr }, newXMLInformation, false, true);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Marks each family under the selected cells for deletion by setting its FamilyStatus
        /// action to DeleteFamily; the family objects stay in UserFamilies. Every exception is
        /// swallowed without a message, both per family and for the whole command.
        /// </summary>
        private void menuItemDeleteFamily_Click(object sender, EventArgs e)
        {
            try
            {
                string deletedFamilyNames;
                IEnumerable<oFamily> matchingFamilies;
                oFamily family;
                // A null or empty selection ends the command before any change.
                List<string> familiesForRemove = this.GetFamilyPathsFromSelectedCells();
                if ((familiesForRemove == null) || (familiesForRemove.Count <= 0))
                {
                    return;
                }
                deletedFamilyNames = string.Empty;
                for (int i = 0; i < familiesForRemove.Count; i++)
                {
                    try
                    {
                        // Only the first family with an equal path is marked, even if several
                        // share it.
                        matchingFamilies = from f in this.UserFamilies.OFamily
                                 where f.oPath == familiesForRemove[i]
                                 select f;
                        if (((matchingFamilies != null) && (matchingFamilies.Count<oFamily>() > 0)) && (matchingFamilies != null))
                        {
                            family = matchingFamilies.First<oFamily>();
                            if (family.FamilyStatus == null)
                            {
                                family.FamilyStatus = new FamilyAndTypeInfo();
                            }
                            family.FamilyStatus.action = ActionStatus.DeleteFamily;
                            Tallenex.Revit.LE.Extentions.FamilyUI.WinForms.DataManager.UpdateDataTableEntries(ref this._dataTable, family, this._document, this.UserFamilies, ref this._currentDataGridRows);
                            // File names without extension are joined with newlines and the last
                            // index gets none; paths Door.rfa and Window.rfa give "Door\nWindow".
                            // A path with no matching family adds no name.
                            if (i != (familiesForRemove.Count - 1))
                            {
                                deletedFamilyNames = deletedFamilyNames + Path.GetFileNameWithoutExtension(familiesForRemove[i]) + "\n";
                            }
                            else
                            {
                                deletedFamilyNames = deletedFamilyNames + Path.GetFileNameWithoutExtension(familiesForRemove[i]);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // History and the browser reload happen only when at least one family was marked.
                if (!string.IsNullOrEmpty(deletedFamilyNames))
                {
                    XMLInformation newXMLInformation = XMLInformation.DublicateXMLInformation(this._xmlController.XmlInformation);
                    string historyEntry = string.Format(Mui.Localization.GetString("messageDeletedFamily"), SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), deletedFamilyNames);
                    if (this.steps == 0)
                    {
                        newXMLInformation.ModificationDescription = string.Empty;
                    }
                    newXMLInformation.ModificationDescription = newXMLInformation.ModificationDescription + "\n\n" + historyEntry;
                    this.ReininBrowserData(null, newXMLInformation, false, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the value of the first selected column into one target column the user picks, for
        /// every selected row. Failures are not reported: with no selected column or any other
        /// exception the method ends silently.
        /// </summary>
        private void menuItemCopyValue_Click(object sender, EventArgs e)
        {
            try
            {
                List<DataGridViewColumn> columns = base.GetSelectedColumns();
                List<DataGridViewRow> selectedRows = this.GetSelectedRows();
                string name = columns[0].Name;
                List<DataGridViewColumn> targetColumns = new List<DataGridViewColumn>();
                foreach (DataGridViewColumn column in this.dataGridView.Columns)
                {
                    // A column qualifies as a target when visible and not a group field; for a
                    // string source any such column qualifies, otherwise its value type must equal
                    // the source's. The source column itself is not excluded.
                    if ((column.Visible && !this.GroupFields.Contains(column.Name)) && ((columns[0].ValueType == typeof(string)) || (column.ValueType == columns[0].ValueType)))
                    {
                        targetColumns.Add(column);
                    }
                }
                if (targetColumns.Count > 0)
                {
                    // Candidate names are offered through a one-column table sorted by name and
                    // shown in a dialog with full-row, single selection.
                    DataTable table = new DataTable();
                    table.Columns.Add(ModifyGlobalConstants.column_ParametrName, typeof(string));
                    foreach (DataGridViewColumn column in targetColumns)
                    {
                        table.Rows.Add(new object[] { column.Name });
                    }
                    table.DefaultView.Sort = ModifyGlobalConstants.column_ParametrName;
                    string caption = Mui.Localization.GetString("globalCaptionSelectWhereToCopy");
                    FormShowData form = new FormShowData(table.DefaultView, caption, DataGridViewSelectionMode.FullRowSelect, new bool[] { true }, new int[] { 300 }, new string[] { Mui.Localization.GetString("globalCaptionParameterName") }, 0);
                    // The double-click handler comes from InstaceTextParametersGetter and is
                    // attached to the dialog's ShowDataCellDoubleClick event.
                    form.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(InstaceTextParametersGetter.FormShowData_CellDoubleClick);
                    form.dataGrid.MultiSelect = false;
                    if (form.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    // Because MultiSelect is off, at most one target name is selected, so the
                    // inner loop writes at most one cell per row.
                    DataGridViewSelectedRowCollection rows = form.dataGrid.SelectedRows;
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        foreach (DataGridViewRow targetColumnRow in rows)
                        {
                            // A row is skipped when its target cell is read-only, is colored as a
                            // missing or absent parameter, or when its source value is DBNull; a
                            // value the cell rejects is swallowed.
                            if (((!row.Cells[targetColumnRow.Cells[ModifyGlobalConstants.column_ParametrName].Value.ToString()].ReadOnly && (row.Cells[targetColumnRow.Cells[ModifyGlobalConstants.column_ParametrName].Value.ToString()].Style.BackColor != ModifyGlobalConstants.color_noParameter)) && ((row.Cells[targetColumnRow.Cells[ModifyGlobalConstants.column_ParametrName].Value.ToString()].Style.BackColor != ModifyGlobalConstants.color_missingParameter) && !(row.Cells[name].Value is DBNull))) && !(row.Cells[name].Value is DBNull))
                            {
                                try
                                {
                                    row.Cells[targetColumnRow.Cells[ModifyGlobalConstants.column_ParametrName].Value.ToString()].Value = row.Cells[name].Value;
                                }
                                catch
                                {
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
        /// Adds a new type, named by the user, to the family of the first selected cell, giving it
        /// copies of the parameters of the family's first type.
        /// </summary>
        private void menuItemAddNewType_Click(object sender, EventArgs e)
        {
            try
            {
                FormGetValue value = new FormGetValue(Mui.Localization.GetString("menuItemAddNewType"), typeof(string));
                // The row of the first selected cell supplies both the FamilyTypeInfo whose
                // typeName seeds the suggested name and the full path used to find the family.
                FamilyTypeInfo info = (FamilyTypeInfo)this.dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                IEnumerable<oFamily> source = from f in this.UserFamilies.OFamily
                                              where f.oPath.Equals(this.dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_FullPath].Value.ToString())
                                              select f;
                // Nothing happens when the row has no FamilyTypeInfo or no family with that path
                // exists.
                if (((info != null) && (source != null)) && (source.Count<oFamily>() > 0))
                {
                    oFamily family = source.First<oFamily>();
                    // Finds the smallest suffix from 1 that makes "type name, space, suffix"
                    // unused in the family; for type "900" with "900 1" already present the
                    // suggestion is "900 2".
                    int suffix = 1;
                    bool searching = true;
                    while (searching)
                    {
                        string suggestedName = info.typeName + " " + suffix.ToString();
                        bool nameIsFree = true;
                        foreach (oType type in family.Types)
                        {
                            if (type.TypeName.Equals(suggestedName))
                            {
                                nameIsFree = false;
                                break;
                            }
                        }
                        if (nameIsFree)
                        {
                            searching = false;
                        }
                        else
                        {
                            suffix++;
                        }
                    }
                    // An invalid name is the only retry path: continue in a do-while(true) reruns
                    // the body, resetting the text box to the suggestion and reopening the dialog.
                    // Cancel, a duplicate name and a successful add all reach the break.
                    do
                    {
                        value.TexBoxValue.Text = info.typeName + " " + suffix.ToString();
                        value.ShowDialog();
                        if (value.DialogResult == DialogResult.OK)
                        {
                            // The trimmed text is checked by CheckForValidName with the localized
                            // empty-name and invalid-symbol messages.
                            if (!FamilySymbolUtilities.CheckForValidName(value.TexBoxValue.Text.Trim(), true, Mui.Localization.GetString("messageEmptyName"), Mui.Localization.GetString("messageValidSymbols")))
                            {
                                continue;
                            }
                            bool nameIsNew = true;
                            foreach (oType type in family.Types)
                            {
                                if (type.TypeName.Equals(value.TexBoxValue.Text.Trim()))
                                {
                                    // A name already used by a type of the family is reported and
                                    // the command ends without adding anything.
                                    MessageBox.Show(string.Format(Mui.Localization.GetString("messageTypeNameExists"), family.oFamilyName, type.TypeName), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    nameIsNew = false;
                                    break;
                                }
                            }
                            if (nameIsNew)
                            {
                                XMLInformation newXMLInformation = XMLInformation.DublicateXMLInformation(this._xmlController.XmlInformation);
                                string addedTypeLabel = family.oFamilyName + " -> " + value.TexBoxValue.Text.Trim();
                                string historyEntry = string.Format(Mui.Localization.GetString("messageAddedTypes"), SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), addedTypeLabel);
                                if (this.steps == 0)
                                {
                                    newXMLInformation.ModificationDescription = string.Empty;
                                }
                                newXMLInformation.ModificationDescription = newXMLInformation.ModificationDescription + "\n\n" + historyEntry;
                                // The new type carries the AddType action in its TypeStatus.
                                oType newType = new oType
                                {
                                    TypeName = value.TexBoxValue.Text.Trim(),
                                    TypeStatus = new FamilyAndTypeInfo
                                    {
                                        action = ActionStatus.AddType
                                    }
                                };
                                // Parameters are cloned through an XML serialize and deserialize
                                // round trip, so the new type gets its own ParameterData objects
                                // taken from Types[0], not from the type on the selected row; a
                                // parameter that fails either step is left out.
                                if ((family.Types[0].Parameters != null) && (family.Types[0].Parameters.Count > 0))
                                {
                                    foreach (ParameterData parameter in family.Types[0].Parameters)
                                    {
                                        string serializedParameter = Serializer.SerializeXml(parameter);
                                        if (!string.IsNullOrEmpty(serializedParameter))
                                        {
                                            ParameterData parameterCopy = (ParameterData)Serializer.DeserializeXml(serializedParameter, typeof(ParameterData));
                                            if (parameterCopy != null)
                                            {
                                                if (newType.Parameters == null)
                                                {
                                                    newType.Parameters = new List<ParameterData>();
                                                }
                                                newType.Parameters.Add(parameterCopy);
                                            }
                                        }
                                    }
                                }
                                // The type is added once its parameters are complete; then the
                                // family goes to UpdateDataTableEntries and the browser is
                                // reloaded with the history line built above.
                                family.Types.Add(newType);
                                Tallenex.Revit.LE.Extentions.FamilyUI.WinForms.DataManager.UpdateDataTableEntries(ref this._dataTable, family, this._document, this.UserFamilies, ref this._currentDataGridRows);
                                this.ReininBrowserData(null, newXMLInformation, false, true);
                            }
                        }
                        break;
                    }
                    while (true);
                }
            }
            catch
            {
            }
        }
    }
}
