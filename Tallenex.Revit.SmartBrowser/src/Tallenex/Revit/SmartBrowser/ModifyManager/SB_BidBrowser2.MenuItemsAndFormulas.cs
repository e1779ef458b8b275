/*
 * Adds family, type, parameter and formula commands to the grid's context menu and handles the
 * value-change and the add- and change-formula commands. The value command picks an input type
 * from the first selected cell's parameter and writes the entered value into every editable
 * selected cell. The formula commands show a formula dialog, then match the selected cells' family
 * paths, type names and column names against UserFamilies and update each matching parameter in
 * memory. Each formula change is logged with a shared timestamp into the description of the XML
 * information from XMLInformation.DublicateXMLInformation. That information goes to
 * ReininBrowserData after the data table rows of each changed family are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.FamilyUI.WinForms;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Tallenex.Revit.SmartBrowser.CgTraderWeb;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily;
using ParameterData = LoadFamily.ParameterData;
using LoadFamily.XMLDataClases;
using System.Text;


namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        /// <summary>
        /// Adds fifteen commands and four separators to the grid's context menu, keeping each
        /// command in its own field and wiring it to its Click handler. Every insert position comes
        /// from one separator index read before any insert, so the offsets rely on the list
        /// shifting by exactly one item after each insert.
        /// </summary>
        private void AddNewMenuItems()
        {
            // Without a context menu nothing is added and the command fields stay unset.
            if (cmGrid != null)
            {
                // If the separator index is zero, the first Insert gets -1 and throws; the empty
                // catch then ends the method, keeping any items already inserted, and a later
                // failure likewise leaves a partial menu.
                try
                {
                    // Index k of the first separator before any change; with items [A, B, Sep] it
                    // is 2 and is not re-read while items are inserted.
                    int indxFirstSeperator = cmGrid.Items.GetFirstMenuSeparatorIndex();

                    menuItemCopyValue = new ToolStripMenuItem
                    {
                        Name = "menuItemCopyValue",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemCopyValue")
                    };
                    menuItemCopyValue.Click += new EventHandler(menuItemCopyValue_Click);
                    // Goes one slot before the separator, which is in front of the last original
                    // item B: [A, Copy, B, Sep]. Each later index k, k+1, … also lands just before
                    // B, so the whole new block sits between Copy and B, and B stays directly
                    // above the original separator.
                    cmGrid.Items.Insert(indxFirstSeperator - 1, menuItemCopyValue);

                    // At index k this separator falls between Copy and B: [A, Copy, NewSep, B,
                    // Sep], which puts the copy command apart from the family commands.
                    cmGrid.Items.Insert(indxFirstSeperator, new ToolStripSeparator());

                    menuItemRenameFamilyName = new ToolStripMenuItem
                    {
                        Name = "menuItemRenameFamilyName",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemRenameFamilyName")
                    };
                    menuItemRenameFamilyName.Click += new EventHandler(menuItemRenameFamilyName_Click);
                    // k+1 is again the slot in front of B, so the family commands follow the new
                    // separator in the order they are inserted.
                    cmGrid.Items.Insert(indxFirstSeperator + 1, menuItemRenameFamilyName);

                    menuItemDeleteFamily = new ToolStripMenuItem
                    {
                        Name = "menuItemDeleteFamily",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemDeleteFamily")
                    };
                    menuItemDeleteFamily.Click += new EventHandler(menuItemDeleteFamily_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 2, menuItemDeleteFamily);

                    // Closes the family group; the type commands follow at k+4 to k+6.
                    cmGrid.Items.Insert(indxFirstSeperator + 3, new ToolStripSeparator());

                    menuItemAddNewType = new ToolStripMenuItem
                    {
                        Name = "menuItemAddNewType",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemAddNewType")
                    };
                    menuItemAddNewType.Click += new EventHandler(menuItemAddNewType_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 4, menuItemAddNewType);

                    menuItemRenameTypeName = new ToolStripMenuItem
                    {
                        Name = "menuItemRenameTypeName",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemRenameTypeName")
                    };
                    menuItemRenameTypeName.Click += new EventHandler(menuItemRenameTypeName_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 5, menuItemRenameTypeName);

                    menuItemDeleteType = new ToolStripMenuItem
                    {
                        Name = "menuItemDeleteType",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemDeleteType")
                    };
                    menuItemDeleteType.Click += new EventHandler(menuItemDeleteType_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 6, menuItemDeleteType);

                    // Closes the type group; the six parameter commands follow at k+8 to k+13.
                    cmGrid.Items.Insert(indxFirstSeperator + 7, new ToolStripSeparator());

                    menuItemCreateSharedParameters = new ToolStripMenuItem
                    {
                        Name = "menuItemCreateSharedParameters",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemCreateSharedParameters")
                    };
                    menuItemCreateSharedParameters.Click += new EventHandler(menuItemCreateSharedParameters_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 8, menuItemCreateSharedParameters);

                    menuItemAddSelectedParameters = new ToolStripMenuItem
                    {
                        Name = "menuItemAddSelectedParameters",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemAddSelectedParameters")
                    };
                    menuItemAddSelectedParameters.Click += new EventHandler(menuItemAddSelectedParameters_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 9, menuItemAddSelectedParameters);

                    menuItemCreateFamilyParameters = new ToolStripMenuItem
                    {
                        Name = "menuItemCreateFamilyParameters",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemCreateFamilyParameters")
                    };
                    menuItemCreateFamilyParameters.Click += new EventHandler(menuItemCreateFamilyParameters_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 10, menuItemCreateFamilyParameters);

                    menuItemRenameParameters = new ToolStripMenuItem
                    {
                        Name = "menuItemRenameParameters",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemRenameParameters")
                    };
                    menuItemRenameParameters.Click += new EventHandler(menuItemRenameParameters_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 11, menuItemRenameParameters);

                    menuItemChangeParameterTypeAndGroup = new ToolStripMenuItem
                    {
                        Name = "menuItemChangeParameterTypeAndGroup",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemChangeParameterTypeAndGroup")
                    };
                    menuItemChangeParameterTypeAndGroup.Click += new EventHandler(menuItemChangeParameterTypeAndGroup_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 12, menuItemChangeParameterTypeAndGroup);

                    menuItemDeleteParameter = new ToolStripMenuItem
                    {
                        Name = "menuItemDeleteParameter",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemDeleteParameter")
                    };
                    menuItemDeleteParameter.Click += new EventHandler(menuItemDeleteParameter_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 13, menuItemDeleteParameter);

                    // Closes the parameter group; the three formula commands at k+15 to k+17 end
                    // the block, right above B.
                    cmGrid.Items.Insert(indxFirstSeperator + 14, new ToolStripSeparator());

                    menuItemAddFormula = new ToolStripMenuItem
                    {
                        Name = "menuItemAddFormula",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemAddFormula")
                    };
                    menuItemAddFormula.Click += new EventHandler(menuItemAddFormula_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 15, menuItemAddFormula);

                    menuItemChangeFormula = new ToolStripMenuItem
                    {
                        Name = "menuItemChangeFormula",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemChangeFormula")
                    };
                    menuItemChangeFormula.Click += new EventHandler(menuItemChangeFormula_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 16, menuItemChangeFormula);

                    menuItemRemoveFormula = new ToolStripMenuItem
                    {
                        Name = "menuItemRemoveFormula",
                        Size = new System.Drawing.Size(203, 22),
                        Text = Localization.GetString("menuItemRemoveFormula")
                    };
                    menuItemRemoveFormula.Click += new EventHandler(menuItemRemoveFormula_Click);
                    cmGrid.Items.Insert(indxFirstSeperator + 17, menuItemRemoveFormula);
                }
                catch
                {
                }
            }
        }

      
        /// <summary>
        /// Only the first selected cell decides the input type, yet the entered value is written
        /// into every selected editable cell, whatever column that cell belongs to.
        /// </summary>
        public override void miChangeValue_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                // The row's FamilyTypeInfo column supplies the current type parameters of that
                // row's family type.
                FamilyTypeInfo familyTypeInfo = (FamilyTypeInfo)dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                // The parameter is found by exact, case-sensitive equality with the column name;
                // when no parameter matches, no dialog is shown and nothing changes.
                var paramsE = from p in familyTypeInfo.typeParamsCurrent where p.ParameterName.Equals(dataGridView.SelectedCells[0].OwningColumn.Name) select p;
                if (paramsE != null && paramsE.Count() > 0)
                {
                    ParameterData parameterDataFirst = paramsE.First();

                    // The type defaults to string. It becomes double when the parameter is flagged
                    // as double, bool for integer storage of a Yes/No parameter, and int for any
                    // other integer storage. A text parameter therefore stays string.
                    var type = typeof(string);
                    if (parameterDataFirst.ParameterIsDouble)
                    {
                        type = typeof(double);
                    }
                    else
                        if (parameterDataFirst.BuiltInStorageType != Autodesk.Revit.DB.StorageType.None && parameterDataFirst.BuiltInStorageType == Autodesk.Revit.DB.StorageType.Integer)
                        {
                            if (parameterDataFirst.BuiltInParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                            {
                                type = typeof(bool);
                            }
                            else
                            {
                                type = typeof(int);
                            }
                        }

                    // ShowDialog blocks until the form closes, and the form's DialogResult is read
                    // afterwards.
                    var formGetValue = new FormGetValue(Localization.GetString("menuItemChangeValue"), type);
                    formGetValue.ShowDialog();

                    // Cancelling the dialog leaves every cell unchanged.
                    if (formGetValue.DialogResult == DialogResult.OK)
                    {
                        foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                        {
                            // Read-only cells are skipped without notice, so a mixed selection
                            // updates only its editable cells.
                            if (!cell.ReadOnly)
                            {
                                cell.Value = formGetValue.ReturnValue;
                            }
                        }

                        // Focus moves off the grid to the export button once the values are
                        // written.
                        buttonExport2Excel.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Makes the selected parameters formula-driven. The chosen formula goes into both Formula
        /// and ParameterValue, IsDeterminedByFormula is set, the state is tagged AddFormula, and a
        /// log entry is written per parameter.
        /// </summary>
        private void menuItemAddFormula_Click(object sender, EventArgs e)
        {
            try
            {
                // Offers the selected cells' existing formulas together with their current values
                // turned into literals, so a value can be picked as a constant formula.
                List<string> valuesAndFormulas = GetAvailableValuesInFromSelectedCellsAssFormulas();

                FormFormulaManager formFM = new FormFormulaManager(Localization.GetString("menuItemChangeFormula"), valuesAndFormulas);
                if (formFM.ShowDialog() == DialogResult.OK)
                {
                    // Family paths map to the type names of the selected rows, while the selected
                    // columns name the parameters. Every selected type therefore gets every
                    // selected column's parameter changed, even where that exact cell was not
                    // selected.
                    Dictionary<string, List<string>> familiesPathAndTypeNameFromSelectedCells = GetFamilyPathsAndTypeNamesFromSelectedCells();
                    List<DataGridViewColumn> selectedColumns = GetSelectedColumns();

                    bool updated = false;
                    // The log text is appended to this returned object, which is later handed to
                    // ReininBrowserData.
                    XMLInformation xmlInformation = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);
                    List<string> errorsList = new List<string>();
                    // One timestamp, taken before the loops, is shared by every log entry of this
                    // command.
                    string timeStamp = Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false);

                    foreach (KeyValuePair<string, List<string>> familyPathTypes in familiesPathAndTypeNameFromSelectedCells)
                    {
                        if (familyPathTypes.Value != null)
                        {
                            // Families are matched by exact path equality. Several entries may
                            // share a path, but only the first one with a non-null Types list is
                            // examined, because both exits below break out of this loop.
                            var familiesInDB = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPathTypes.Key));
                            if (familiesInDB != null && familiesInDB.Count() > 0)
                            {
                                foreach (LoadFamily.XMLDataClases.oFamily family in familiesInDB)
                                {
                                    // Set once any parameter of any selected type in this family
                                    // is changed; it decides whether the data table is refreshed.
                                    bool isTypeModified = false;
                                    if (family.Types != null)
                                    {
                                        foreach (string typeName in familyPathTypes.Value)
                                        {
                                            foreach (LoadFamily.XMLDataClases.oType oType in family.Types)
                                            {
                                                // Type names are compared with ==, which is ordinal
                                                // and case-sensitive; two types with the same name
                                                // in one family would both be changed.
                                                if (oType.TypeName == typeName)
                                                {
                                                    foreach (DataGridViewColumn column in selectedColumns)
                                                    {
                                                        // An exception for one column is swallowed so the
                                                        // next column is still processed; fields assigned
                                                        // before the failure stay assigned.
                                                        try
                                                        {
                                                            // Only the first parameter whose name equals the
                                                            // column name is updated.
                                                            var paramsE = from p in oType.Parameters where p.ParameterName.Equals(column.Name) select p;
                                                            if (paramsE != null && paramsE.Count() > 0)
                                                            {
                                                                ParameterData parameterDataFirst = paramsE.First();
                                                                parameterDataFirst.IsDeterminedByFormula = true;
                                                                parameterDataFirst.Formula = formFM.ResultFormula;
                                                                parameterDataFirst.ParameterValue = formFM.ResultFormula;

                                                                // A parameter without state gets a new
                                                                // ParamInfoForModifyState so the action can be
                                                                // recorded on it.
                                                                if (parameterDataFirst.parameterState == null)
                                                                {
                                                                    parameterDataFirst.parameterState = new ParamInfoForModifyState();
                                                                }
                                                                parameterDataFirst.parameterState.parameterStatus = Tallenex.Revit.SmartBrowser.ModifyManager.ActionStatus.AddFormula;

                                                                // One log entry per changed parameter. For family
                                                                // Door, type 900, parameter Width and formula a*2
                                                                // the text is "Door:900 -  -> Width -> a*2", with
                                                                // two spaces from the joined parts, and it is placed
                                                                // with the timestamp into the localized
                                                                // formula-added message.
                                                                string errorMessage1 = family.oFamilyName + ":" + oType.TypeName + " - ";
                                                                string errorMessage2 = parameterDataFirst.ParameterName + " -> " + formFM.ResultFormula;
                                                                string fullErrorMessage = errorMessage1 + " -> " + errorMessage2;
                                                                errorsList.Add(string.Format(Localization.GetString("messageParametersFormulaAdded"), timeStamp, fullErrorMessage));

                                                                isTypeModified = true;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // No parameter of this family changed: the loop ends
                                        // without a refresh, which also skips any later families
                                        // sharing the path.
                                        if (!isTypeModified)
                                        {
                                            break;
                                        }

                                        // Refreshes the data table rows for the changed family;
                                        // _dataTable and _currentDataGridRows are passed by ref,
                                        // so the call may replace either reference.
                                        DataManager.UpdateDataTableEntries(ref _dataTable, family, _document, UserFamilies, ref _currentDataGridRows);
                                        updated = true;
                                        // After one refresh the loop ends, so at most one family
                                        // per path is refreshed.
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // With no parameter changed, the description is left alone and the browser is
                    // not rebuilt.
                    if (updated)
                    {
                        // When steps is zero, the description is cleared first so it holds only
                        // this command's entries; otherwise the entries extend the existing text.
                        if (steps == 0)
                        {
                            xmlInformation.ModificationDescription = string.Empty;
                        }

                        if (errorsList != null && errorsList.Count > 0)
                        {
                            for (int i = 0; i < errorsList.Count; i++)
                            {
                                // Each entry is preceded by two line breaks, so two entries on an
                                // empty start give break, break, entry1, break, break, entry2.
                                xmlInformation.ModificationDescription = xmlInformation.ModificationDescription + "\n\n" + errorsList[i];
                            }
                        }

                        // The browser is rebuilt from the updated information with the same
                        // arguments the change-formula command uses.
                        ReininBrowserData(null, xmlInformation, false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the per-column blocks ends the command and is shown in an
                // error box titled with the component's display name. Parameter fields changed
                // before the failure keep their new values.
                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Builds the formula dialog's candidates: formulas from the selected cells plus the
        /// selected values after AddDoubleQuotesInStartAndEndOfValues, sorted together. A null
        /// formula list becomes empty, and duplicates are kept.
        /// </summary>
        private List<string> GetAvailableValuesInFromSelectedCellsAssFormulas()
        {
            List<string> formulasFromSelectedCells = GetFormulasFromSelectedCells();
            List<string> valuesFromSelectedCells = GetValuesFromSelectedCells();
            // The value list is passed by ref, so the call may replace it; the null check below
            // runs on whatever list it leaves.
            AddDoubleQuotesInStartAndEndOfValues(ref valuesFromSelectedCells);

            if (formulasFromSelectedCells == null)
            {
                formulasFromSelectedCells = new List<string>();
            }

            if (valuesFromSelectedCells != null && valuesFromSelectedCells.Count > 0)
            {
                formulasFromSelectedCells.AddRange(valuesFromSelectedCells);
                // Sorting uses the default string comparer and happens only when values were
                // added, so a list holding only formulas keeps the order
                // GetFormulasFromSelectedCells produced.
                formulasFromSelectedCells = formulasFromSelectedCells.OrderBy(x => x).ToList();
            }

            return formulasFromSelectedCells;
        }

        /// <summary>
        /// Walks the same family, type and column paths as the add command. It offers only existing
        /// formulas, leaves IsDeterminedByFormula and the action status untouched, flags the state
        /// as a changed value, and logs both the old and the new formula.
        /// </summary>
        private void menuItemChangeFormula_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the add command, current cell values are not offered as candidates, and
                // an empty or null list goes to the dialog as it is.
                List<string> formulasFromSelectedCells = GetFormulasFromSelectedCells();

                FormFormulaManager formFM = new FormFormulaManager(Localization.GetString("menuItemChangeFormula"), formulasFromSelectedCells);
                if (formFM.ShowDialog() == DialogResult.OK)
                {
                    Dictionary<string, List<string>> familiesPathAndTypeNameFromSelectedCells = GetFamilyPathsAndTypeNamesFromSelectedCells();
                    List<DataGridViewColumn> selectedColumns = GetSelectedColumns();

                    bool updated = false;
                    XMLInformation xmlInformation = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);
                    List<string> errorsList = new List<string>();
                    string timeStamp = Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false);

                    // The traversal and its break rules match the add command: at most the first
                    // family with a non-null Types list per path is examined.
                    foreach (KeyValuePair<string, List<string>> familyPathTypes in familiesPathAndTypeNameFromSelectedCells)
                    {
                        if (familyPathTypes.Value != null)
                        {
                            var familiesInDB = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPathTypes.Key));
                            if (familiesInDB != null && familiesInDB.Count() > 0)
                            {
                                foreach (LoadFamily.XMLDataClases.oFamily family in familiesInDB)
                                {
                                    bool isTypeModified = false;
                                    if (family.Types != null)
                                    {
                                        foreach (string typeName in familyPathTypes.Value)
                                        {
                                            foreach (LoadFamily.XMLDataClases.oType oType in family.Types)
                                            {
                                                // Type names are matched ordinally and
                                                // case-sensitively, and every selected column is
                                                // tried for the matched type.
                                                if (oType.TypeName == typeName)
                                                {
                                                    foreach (DataGridViewColumn column in selectedColumns)
                                                    {
                                                        // Per-column failures are swallowed so the remaining
                                                        // columns still change.
                                                        try
                                                        {
                                                            var paramsE = from p in oType.Parameters where p.ParameterName.Equals(column.Name) select p;
                                                            if (paramsE != null && paramsE.Count() > 0)
                                                            {
                                                                ParameterData parameterDataFirst = paramsE.First();
                                                                // The message is built before the assignments below
                                                                // so it holds the previous formula. Changing Width
                                                                // from a*2 to a*3 on Door:900 logs "Door:900 -  ->
                                                                // Width -> a*2->a*3".
                                                                string errorMessage1 = family.oFamilyName + ":" + oType.TypeName + " - ";
                                                                string errorMessage2 = parameterDataFirst.ParameterName + " -> " + parameterDataFirst.Formula + "->" + formFM.ResultFormula;
                                                                string fullErrorMessage = errorMessage1 + " -> " + errorMessage2;
                                                                parameterDataFirst.Formula = formFM.ResultFormula;
                                                                parameterDataFirst.ParameterValue = formFM.ResultFormula;
                                                                if (parameterDataFirst.parameterState == null)
                                                                {
                                                                    parameterDataFirst.parameterState = new ParamInfoForModifyState();
                                                                }
                                                                // Only the changed-value flag is set here, so a
                                                                // parameter earlier tagged AddFormula keeps that
                                                                // status.
                                                                parameterDataFirst.parameterState.changedValue = true;

                                                                errorsList.Add(string.Format(Localization.GetString("messageParametersFormulaChanged"), timeStamp, fullErrorMessage));

                                                                isTypeModified = true;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // No parameter changed in this family: stop without
                                        // refreshing its rows.
                                        if (!isTypeModified)
                                        {
                                            break;
                                        }

                                        // Same refresh as in the add command; the by-ref fields
                                        // may be replaced by the call.
                                        DataManager.UpdateDataTableEntries(ref _dataTable, family, _document, UserFamilies, ref _currentDataGridRows);
                                        updated = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (updated)
                    {
                        // A zero step count clears the description before the new entries are
                        // appended.
                        if (steps == 0)
                        {
                            xmlInformation.ModificationDescription = string.Empty;
                        }

                        if (errorsList != null && errorsList.Count > 0)
                        {
                            for (int i = 0; i < errorsList.Count; i++)
                            {
                                // Entries are joined with two leading line breaks each, the same
                                // as in the add command.
                                xmlInformation.ModificationDescription = xmlInformation.ModificationDescription + "\n\n" + errorsList[i];
                            }
                        }

                        // The rebuild happens only when at least one family's rows were refreshed.
                        ReininBrowserData(null, xmlInformation, false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-column blocks are reported in a message box; parameters
                // already changed keep their new formula.
                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
