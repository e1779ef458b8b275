/*
 * Enables or disables the grid's context menu items from the current cell and row selection,
 * paints each cell by the state of its parameter, and keeps the displayed rows and columns stable
 * when the grid is rebuilt. The menu checks read the FamilyTypeInfo stored in each row's
 * column_AGACurrentFamilyTypeInfo cell and the background colors that ColorCels painted, so they
 * give correct answers only after ColorCels has run on the current rows. Before a grouping or
 * parameter-selection change, the GUIDs of the shown rows are collected into _currentDataGridRows.
 * After the grid is rebuilt, the rows are filtered back to that set and the set is emptied. The
 * chosen parameter list is saved as XML, pruned of names no longer present in any loaded family,
 * and turned into the visible column list before the base grid is initialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


using Tallenex.Revit.SmartBrowser.CommonFunctions;
using LoadFamily;
using LoadFamily.XMLDataClases;


namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {

        #region MenuItems
      
        #region Rename parameters menu item
        /// <summary>
        /// Enables Rename Parameters only when all selected cells sit in one column that is not a
        /// grouping field. That column must also not be a built-in parameter in any selected row,
        /// and at least one selected cell must show a real parameter rather than the no-parameter
        /// color. Example: three cells in "Width", one painted no-parameter, gives 1 != 3, so the
        /// item stays enabled; with all three painted no-parameter it is disabled.
        /// </summary>
        private void ManageRenameParametersMenuItem()
        {
            string firstColumn;
            bool sameColumnSelection;
            if (menuItemRenameParameters != null)
            {
                if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
                {
                    menuItemRenameParameters.Enabled = true;
                    firstColumn = dataGridView.SelectedCells[0].OwningColumn.Name;
                    sameColumnSelection = true;
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        // A cell from a second column, or any cell in a grouping column, disables
                        // the item and clears sameColumnSelection, so the built-in check below is
                        // skipped.
                        if (!firstColumn.Equals(cell.OwningColumn.Name) || GroupFields.Contains(cell.OwningColumn.Name))
                        {
                            menuItemRenameParameters.Enabled = false;
                            sameColumnSelection = false;
                            break;
                        }
                    }
                    if (sameColumnSelection)
                    {
                        foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                        {
                            // Rows with no FamilyTypeInfo, or with no current type parameter list,
                            // are skipped and cannot disable the item here.
                            var famInfo = (FamilyTypeInfo)cell.OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                            if (famInfo != null && famInfo.typeParamsCurrent!=null)
                            {

                                List<ParameterData> pds = famInfo.typeParamsCurrent;
                                // The first selected cell's column name serves for every row,
                                // because the previous loop already proved that all selected cells
                                // share one column.
                                var specialPds = pds.Where(p => p.ParameterName.Equals(dataGridView.SelectedCells[0].OwningColumn.Name));
                                // BuiltInParam of -1 is Revit's INVALID value, so any other value
                                // marks a built-in parameter; one such row disables renaming for
                                // the whole selection and ends the scan.
                                if (specialPds != null && specialPds.Count() > 0 && (int)specialPds.First().BuiltInParam != -1)
                                {
                                    menuItemRenameParameters.Enabled = false;
                                    break;
                                }
                            }
                        }
                    }
                  
                    if (menuItemRenameParameters.Enabled)
                    {
                        int noParameterCount = 0;
                        foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                        {
                            // Counts cells that ColorCels painted with the no-parameter
                            // background, meaning the row's type has no parameter of this column's
                            // name.
                            if (cell.Style.BackColor == ModifyGlobalConstants.color_noParameter)
                            {
                                noParameterCount += 1;
                            }
                        }
                        // Disabled only when every selected cell is a no-parameter cell; a single
                        // cell holding a real parameter keeps the item enabled.
                        menuItemRenameParameters.Enabled = noParameterCount == dataGridView.SelectedCells.Count ? false : true;
                    }
                }
                else
                {
                    menuItemRenameParameters.Enabled = false;
                }
            }
        }
        #endregion

        #region AddSelectedParameters menu item
        /// <summary>
        /// Enabled only when the selection is non-empty and every selected cell has the
        /// no-parameter background, so parameters are offered for adding only where all chosen rows
        /// lack them. One cell with any other background disables the item and stops the scan.
        /// </summary>
        private void ManageAddSelectedParametersMenuItem()
        {
            if (menuItemAddSelectedParameters != null)
            {
                menuItemAddSelectedParameters.Enabled = (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0) ? true : false;
                if (menuItemAddSelectedParameters.Enabled)
                {
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        if (cell.Style.BackColor != ModifyGlobalConstants.color_noParameter)
                        {
                            menuItemAddSelectedParameters.Enabled = false;
                            break;
                        }
                    }
                }

            }
        }
        #endregion

        #region CreateFamilyParameters menu item
        /// <summary>
        /// Any non-empty cell selection enables the item, whatever the columns or rows involved.
        /// </summary>
        private void ManageCreateFamilyParametersMenuItem()
        {
            if (menuItemCreateFamilyParameters != null)
            {
                menuItemCreateFamilyParameters.Enabled = (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0) ? true : false;
            }
        }
        #endregion

        #region CreateSharedParameters menu item
        /// <summary>
        /// Same rule as Create Family Parameters: enabled for any non-empty cell selection.
        /// </summary>
        private void ManageCreateSharedParametersMenuItem()
        {
            if (menuItemCreateSharedParameters != null)
            {
                menuItemCreateSharedParameters.Enabled = (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0) ? true : false;
            }
        }
        #endregion

        #region DeleteType menu item
        /// <summary>
        /// Acts only when the item exists and is already enabled; an item that is already disabled
        /// is left untouched. An empty or null row list disables it. More than one row leaves it
        /// enabled. For one row, the family is looked up and the item is disabled when that family
        /// has exactly one type.
        /// </summary>
        private void ManageDeleteTypeMenuItem(List<DataGridViewRow> selectedRows)
        {
            if (menuItemDeleteType != null && menuItemDeleteType.Enabled)
            {
                menuItemDeleteType.Enabled = true;
                if (selectedRows != null && selectedRows.Count > 0)
                {
                    if (selectedRows.Count == 1)
                    {
                        // Matches families in UserFamilies.OFamily by oPath against the
                        // column_FullPath value of the first selected cell's row; if no family
                        // matches, the item stays enabled.
                        IEnumerable<oFamily> iE = from f in UserFamilies.OFamily
                                                  where
                                                      f.oPath.Equals(dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_FullPath].Value.ToString
                                                          ())
                                                  select f;
                        if (iE != null && iE.Count() > 0)
                        {
                            oFamily of = iE.First();
                            if (of.Types.Count == 1)
                            {
                                menuItemDeleteType.Enabled = false;
                            }

                        }
                    }

                }
                else
                {
                    menuItemDeleteType.Enabled = false;
                }
            }
        }
        #endregion

        #region Rename Type Name MenuItem

        /// <summary>
        /// Enables Rename Type only when the grid has a type name column. For one row, it is
        /// disabled when the type name equals the family name. For several rows, it is disabled
        /// when two rows share a family file path. It is also disabled when every selected family's
        /// type name equals its family name, and in that case Delete Type is disabled too.
        /// </summary>
        private void ManageRenameTypeAndDeleteTypeMenuItems(List<DataGridViewRow> selectedRows)
        {
            if (menuItemRenameTypeName != null)
            {
                if (selectedRows != null && selectedRows.Count > 0)
                {
                    menuItemRenameTypeName.Enabled = dataGridView.Columns.Contains(ModifyGlobalConstants.column_TypeName) ? true : false;
                    if (menuItemRenameTypeName.Enabled)
                    {
                        if (selectedRows.Count == 1)
                        {
                            var famInfo = (FamilyTypeInfo)dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                            if (famInfo.typeName.Equals(famInfo.familyName))
                            {
                                menuItemRenameTypeName.Enabled = false;
                                return;
                            }
                        }
                        else if (selectedRows.Count > 1)
                        {
                            // Keyed by file path so that two selected rows from the same family
                            // file are detected; the value holds the family name and the type name
                            // for the comparison below.
                            Dictionary<string, string[]> filePathFamTypeDictionary=new Dictionary<string, string[]>();
                            foreach (DataGridViewRow row in selectedRows)
                            {
                                var famInfo = (FamilyTypeInfo)row.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                                if (famInfo != null )
                                {
                                    // The first row seen for a path is recorded; a second row with
                                    // the same path disables renaming and stops the scan.
                                    if (!filePathFamTypeDictionary.ContainsKey(famInfo.filePath))
                                    {
                                        filePathFamTypeDictionary.Add(famInfo.filePath, new string[] { famInfo.familyName, famInfo.typeName });
                                    }
                                    else
                                    {
                                        menuItemRenameTypeName.Enabled = false;
                                        break;
                                    }
                                }
                            }

                            //check if famName is equals with typeName for each selected family
                            if (menuItemRenameTypeName.Enabled)
                            {
                                int familyNamTypeNameEqualSum =0;
                                foreach (var de in filePathFamTypeDictionary)
                                {
                                    if (de.Value[0].Equals(de.Value[1]))
                                    {
                                        familyNamTypeNameEqualSum++;
                                    }
                                }
                                // Example: rows (p1, "Door", "Door") and (p2, "Win", "W1") give a
                                // sum of 1 against a count of 2, so renaming stays enabled. If
                                // every selected row lacked FamilyTypeInfo, the dictionary is
                                // empty and 0 == 0, which disables it.
                                if (familyNamTypeNameEqualSum==filePathFamTypeDictionary.Count)
                                {
                                    menuItemRenameTypeName.Enabled = false;
                                    // Delete Type is switched off alongside Rename Type here,
                                    // overriding whatever ManageDeleteTypeMenuItem set, so the
                                    // order in which these two methods are called matters.
                                    if (menuItemDeleteType!=null)
                                    {
                                        menuItemDeleteType.Enabled = false;
                                        return;
                                    }
                                }

                            }


                        }
                    }
                }
                else
                {
                    menuItemRenameTypeName.Enabled = false;
                }
            }
        }

        #endregion

        #region AddNewType

        /// <summary>
        /// Enables Add New Type only when every selected row has the same family name as the first
        /// selected cell's row. The loop stops at the first mismatch. Example: rows Door, Door,
        /// Window stay enabled for two passes, then index 2 sets it false and the loop exits. An
        /// empty or null row list disables it.
        /// </summary>
        private void ManageAddNewTypeMenuItem(List<DataGridViewRow> selectedRows)
        {
            if (menuItemAddNewType != null)
            {
                menuItemAddNewType.Enabled = true;
                if (selectedRows != null && selectedRows.Count > 0)
                {
                    int count = 0;
                    while (menuItemAddNewType.Enabled && count < selectedRows.Count)
                    {
                        var famInfo = (FamilyTypeInfo)selectedRows[count].Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                        // The reference family name comes from the first selected cell's row and
                        // is read again on every pass.
                        String famName = ((FamilyTypeInfo)dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value).familyName;
                        menuItemAddNewType.Enabled = famName.Equals(famInfo.familyName) ? true : false;
                        count++;
                    }
                }
                else
                {
                    menuItemAddNewType.Enabled = false;
                }
            }
        }
        #endregion

        #region DeleteFamily
        /// <summary>
        /// Delete Family is enabled for any non-empty cell selection and disabled when nothing is
        /// selected.
        /// </summary>
        private void ManageDeleteFamilyMenuItem()
        {
            if (menuItemDeleteFamily != null && menuItemDeleteFamily != null)
            {
                menuItemDeleteFamily.Enabled = true;
                // A null selection and an empty selection are treated alike.
                if (dataGridView.SelectedCells == null || (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count == 0))
                {
                    menuItemDeleteFamily.Enabled = false;
                }
            }

        }
        #endregion

        #region Rename Family MenuItem
        /// <summary>
        /// Enables Rename Family only when the grid has a family name column and every selected
        /// row's family name cell, compared as text, equals the first row's. The loop ends at the
        /// first different name, and an empty or null row list disables it.
        /// </summary>
        private void MangeRenameFamilyMenuItem(List<DataGridViewRow> selectedRows)
        {
            if (menuItemRenameFamilyName != null)
            {
                if (selectedRows != null && selectedRows.Count > 0)
                {
                    menuItemRenameFamilyName.Enabled = dataGridView.Columns.Contains(ModifyGlobalConstants.column_FamilyName) ? true : false;

                    if (menuItemRenameFamilyName.Enabled)
                    {
                        // The first entry of selectedRows supplies the reference name, which is
                        // converted with ToString, so the cell must hold a value.
                        string firstFamilyName = selectedRows[0].Cells[ModifyGlobalConstants.column_FamilyName].Value.ToString();
                        int count = 0;
                        while (menuItemRenameFamilyName.Enabled && count < selectedRows.Count)
                        {
                            menuItemRenameFamilyName.Enabled = firstFamilyName.Equals(selectedRows[count].Cells[ModifyGlobalConstants.column_FamilyName].Value.ToString())
                                                               ? true
                                                               : false;
                            count++;
                        }
                        
                    }
                }
                else
                {
                    menuItemRenameFamilyName.Enabled = false;
                }
            }
        }
        #endregion

        #endregion


        /// <summary>
        /// Repaints after sorting so that the cell colors and read-only flags follow the reordered
        /// rows.
        /// </summary>
        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            ColorCels();
        }

        /// <summary>
        /// After grouping is reconfigured, limits the rows to those whose GUIDs were collected
        /// before the change.
        /// </summary>
        private void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            FilterRowsByCollectedGUIDS();
        }

        /// <summary>
        /// Does nothing when no GUIDs were collected, so all rows stay visible. Otherwise it keeps
        /// only rows whose GUID value is in the set, then empties the set so that a later call
        /// without a fresh collection does not filter again. If clearing fails, a new empty set
        /// replaces the old one, so the set always ends empty.
        /// </summary>
        public void FilterRowsByCollectedGUIDS()
        {
            if (_currentDataGridRows != null && _currentDataGridRows.Count > 0)                
            {
                // The predicate sees the underlying DataRow, reads its GUID column as a string,
                // and keeps the row only when that string is in the collected set.
                base.FilterRows(row => _currentDataGridRows.Contains((string)((DataRow)row)[ModifyGlobalConstants.column_GUID]));
                try
                {
                    _currentDataGridRows.Clear();
                }
                catch
                {
                    _currentDataGridRows = new HashSet<string>();
                }
              
            }
        }

        /// <summary>
        /// Records the shown rows before grouping is reconfigured, so the matching AfterConfigure
        /// handler can restore them.
        /// </summary>
        private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            CollectCurrentGridRowsGUIDS();
        }

        /// <summary>
        /// Rebuilds the GUID set from every current grid row, creating it on first use. If the grid
        /// has no GUID column, the set ends empty and a later FilterRowsByCollectedGUIDS leaves all
        /// rows visible. Duplicate GUIDs collapse into one entry.
        /// </summary>
        public void CollectCurrentGridRowsGUIDS()
        {
            if (_currentDataGridRows == null)
            {
                _currentDataGridRows = new HashSet<string>();
            }
            if (_currentDataGridRows != null)
            {
                _currentDataGridRows.Clear();
            }
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (dataGridView.Columns.Contains(ModifyGlobalConstants.column_GUID))
                {
                    _currentDataGridRows.Add((string)row.Cells[ModifyGlobalConstants.column_GUID].Value);
                }
            }
        }

        /// <summary>
        /// Adds the GUIDs of current rows to the existing set without clearing it, so earlier
        /// entries survive. It does nothing when the set has never been created, and nothing when
        /// there is no GUID column.
        /// </summary>
        public void CollectCurrentMissingGridRowsGUIDS()
        {
            if (_currentDataGridRows != null)
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    if (dataGridView.Columns.Contains(ModifyGlobalConstants.column_GUID))
                    {
                        if (!_currentDataGridRows.Contains((string)row.Cells[ModifyGlobalConstants.column_GUID].Value))
                        {
                            _currentDataGridRows.Add((string)row.Cells[ModifyGlobalConstants.column_GUID].Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the parameter cache if needed and loads the saved parameter selection. When
        /// that load returns null, it falls back to the controller's defaults. It then turns the
        /// chosen parameter names into visible columns, adds the special columns, and runs Init. An
        /// empty list from the load does not trigger the fallback and yields no parameter columns
        /// beyond the special ones.
        /// </summary>
        public void InitForBrowser(ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {

            if (allParameters == null && commonParameters == null)
            {
                FillParameters();

            }
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList == null)
            {
                if (controler != null)
                {
                    // Defaults are taken only from an SB_CommonControlers controller whose
                    // FormDefaultParameters list is non-empty; any other controller leaves the
                    // list null.
                    SB_CommonControlers sb_cc = controler as SB_CommonControlers;
                    if (sb_cc != null)
                    {
                        if (sb_cc.FormDefaultParameters != null && sb_cc.FormDefaultParameters.Count > 0)
                        {
                            _selectedParametersInfoList = sb_cc.FormDefaultParameters;
                        }
                    }
                }
            }
            if (_selectedParametersInfoList != null)
            {
                // Column names are the parameter names, in the order they were saved.
                _visibleColumns = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                _visibleColumns = new List<string>();
            }
            AddSpecialColumns();
            Init(commandData, dataTable, controler);
        }

        /// <summary>
        /// When the data source changes, columns listed in _hiddenColumns are hidden and all others
        /// shown, then the cells are repainted. Visibility must come first, because ColorCels
        /// paints editable columns only while they are visible.
        /// </summary>
        private void SB_BidBrowser2_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;
            foreach (DataGridViewColumn dgvc in dataGridView.Columns)
            {
                dgvc.Visible = _hiddenColumns.Contains(dgvc.Name) ? false : true;
            }
            ColorCels();
        }

        /// <summary>
        /// Lets the user pick which parameters appear as columns. It first builds the parameter
        /// cache if needed, saves the tree's expansion state and collects the shown row GUIDs, then
        /// opens the dialog with the saved selection. Whether or not the user accepts, the rows are
        /// filtered back to the collected GUIDs afterwards and the tree state is restored.
        /// </summary>
        private void GenericButton_Click(object sender, EventArgs e)
        {
            if (allParameters == null && commonParameters == null)
            {
                FillParameters();
            }
            _treeStates = TreeViewUtilities.SaveTreeState(base.TreeView);
            CollectCurrentGridRowsGUIDS();
            SelectElementsForm selectElements = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            // Only the full parameter list is offered in this dialog; the common-parameters option
            // is hidden.
            selectElements.CheckBoxCommonParameters.Visible = false;
            selectElements.ShowDialog();


            
            if (selectElements.DialogResult == DialogResult.OK)
            {
                // The selection is written to the default file before RefreshConfiguration,
                // because RefreshConfiguration reloads the selection from that file.
                SaveSelectedParameters(selectElements.SelectedParameters, "");

                //salvez setarile in config
                if (_configurationController != null)
                {
                    // Also saves the named configuration selected in the combo box, so the new
                    // columns persist with it. Any error while doing so is swallowed and the new
                    // selection still applies.
                    try
                    {
                        DataRowView dataRowView = _configurationController.ComboBoxSavedConfiguration.SelectedItem as DataRowView;
                        if (dataRowView != null)
                        {
                            string configName =
                                dataRowView[_configurationController.ComboBoxSavedConfiguration.DisplayMember].ToString
                                    ();
                            // An empty name or the localized "please select configuration"
                            // placeholder means no real configuration is selected, so nothing is
                            // saved.
                            if (!string.IsNullOrEmpty(configName) &&
                                !configName.Equals(Tallenex.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                            {
                                _configurationController.SaveClick();
                            }
                        }

                    }
                    catch
                    {
                    }
                }
                _selectedParametersInfoList = selectElements.SelectedParameters;
                _visibleColumns = new List<string>(selectElements.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();
                // Reloads the list just saved, drops names absent from all parameters, rebuilds
                // the visible columns and reinitializes the base grid with them.
                RefreshConfiguration();
            }
            // Runs on cancel too, which empties the GUID set collected above; with an empty set
            // this call leaves all rows visible.
            FilterRowsByCollectedGUIDS();
            TreeViewUtilities.RestoreTreeState(base.TreeView, _treeStates);
            // The saved tree state is only needed for the single restore, so it is discarded here.
            if (_treeStates != null)
            {
                _treeStates.Clear(); _treeStates = null;
            }
        }

        /// <summary>
        /// Builds the parameter dictionary from all loaded families; allParameters and
        /// commonParameters refer to the same instance, so the two lists always match.
        /// </summary>
        private void FillParameters()
        {
            allParameters = CommonFunctions.CommonFunctions.GetAllParameterAsParameterInfo(UserFamilies.OFamily);
            commonParameters = allParameters;

        }

        /// <summary>
        /// A null or empty file name writes to the shared default file that LoadSelectedParameters
        /// and the configuration refreshes read.
        /// </summary>
        public void SaveSelectedParameters(List<ParameterInfo> selectedParameters, string tmpFileName = "")
        {
            if (string.IsNullOrEmpty(tmpFileName))
            {
                ApplicationData.SerializeXml(selectedParameters, SB_CommonControlers.selectedParametersFileName);
            }
            else
            {
                ApplicationData.SerializeXml(selectedParameters, tmpFileName);
            }
        }
        /// <summary>
        /// Reads the saved selection from the default file and removes entries whose name is no
        /// longer a key in allParameters. Whenever the list is non-empty, the pruned list is
        /// written back. Example: saved [Width, Height, Old] with "Old" gone returns [Width,
        /// Height] and rewrites the file. A null result from deserialization is returned as is, and
        /// any exception yields an empty list.
        /// </summary>
        public List<ParameterInfo> LoadSelectedParameters()
        {
          
            
            try
            {
                if (allParameters == null)
                {
                    FillParameters();
                }
                List<ParameterInfo> selectedParameters =
                ((List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), SB_CommonControlers.selectedParametersFileName));
                if (selectedParameters != null && selectedParameters.Count > 0 && allParameters != null)
                {
                    List<ParameterInfo> deleted = new List<ParameterInfo>();
                    foreach (var item in selectedParameters)
                    {
                        if (!allParameters.ContainsKey(item.Name))
                        {
                            deleted.Add(item);
                        }
                    }
                    // Removal happens after the scan, because removing items from a List while a
                    // foreach walks it throws.
                    if (deleted != null && deleted.Count > 0)
                    {
                        foreach (var del in deleted)
                        {
                            selectedParameters.Remove(del);
                        }
                    }
                    SaveSelectedParameters(selectedParameters);

                }
                return selectedParameters;
            }
            catch
            {
                List<ParameterInfo> selectedParameters = new List<ParameterInfo>();
                return selectedParameters;
            }
        }

        /// <summary>
        /// Raises BeforeConfigure before anything changes, then shows the grouping dialog with the
        /// filter read from the controller and the button's text. On OK it collects the UI data,
        /// takes the chosen grouping fields, rebuilds the tree, raises AfterConfigure and
        /// AfterConfigureQuantity, and then restores the UI data. On cancel ConfigureGroupingOK
        /// stays false and neither after-event is raised.
        /// </summary>
        protected override void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            if (BeforeConfigure != null)
            {
                BeforeConfigure(sender, e);
            }
            // Reset first, so that handlers and callers see false unless the dialog was accepted.
            ConfigureGroupingOK = false;
            _controler.GetFilter(out _filter, out _filterSelected);
            FormConfgirueFilterModify2 form = new FormConfgirueFilterModify2(_filter, _filterSelected,  (sender as Button).Text);
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                CollectUiData();
                // The grouping fields come from the filter's deserialized selection after the
                // dialog has updated _filter.
                _groupFields = _filter.DeserializeSelected().Fields;
                UpdateTree();
                ConfigureGroupingOK = true;
                if (AfterConfigure != null)
                {
                    AfterConfigure(sender, e);
                }
                if (AfterConfigureQuantity != null)
                {
                    // The data table is passed as the sender, unlike AfterConfigure, which
                    // receives the original button.
                    AfterConfigureQuantity(_dataTable, e);
                }
                SetUiData();

            }
        } 



        /// <summary>
        /// Reloads the saved parameter selection, rebuilds the visible column list with the special
        /// columns, and reinitializes the base grid with them. It then reapplies the current sort
        /// and filter when a sort-filter controller exists. A null selection gives only the special
        /// columns.
        /// </summary>
        public void RefreshConfiguration()
        {
            _selectedParametersInfoList = LoadSelectedParameters();
            if (allParameters == null && commonParameters == null)
            {
                FillParameters();
            }

            
            _visibleColumns = _selectedParametersInfoList != null ? new List<string>(_selectedParametersInfoList.Select(x => x.Name)) : new List<string>();
            AddSpecialColumns();
            base.Init(_commandData, _dataTable, _visibleColumns,_controler);
            if (ConfigurationController!=null && ConfigurationController.SortFilterController!=null)
            {
                ConfigurationController.SetSortFilter();
            }
        }

        /// <summary>
        /// Refreshes the selection and visible column list like the overload above, but does not
        /// reinitialize the base grid. It applies sort and filter settings from sfsPath only when
        /// that file exists and a sort-filter controller is present.
        /// </summary>
        public void RefreshConfiguration(string sfsPath)
        {
            _selectedParametersInfoList = LoadSelectedParameters();


            _visibleColumns = _selectedParametersInfoList != null ? new List<string>(_selectedParametersInfoList.Select(x => x.Name)) : new List<string>();
            AddSpecialColumns();
            if (ConfigurationController != null && ConfigurationController.SortFilterController != null)
            {
                if (File.Exists(sfsPath))
                    ConfigurationController.SetSortFilter(sfsPath);
            }
        }

        /// <summary>
        /// Paints every row cell of visible editable columns and of the type and family name
        /// columns. A missing parameter wins first. Otherwise shared-state colors are tried, then
        /// general state colors, then the type or shared background. After that, changed-value
        /// text, formula colors and read-only greying are layered on, each able to override earlier
        /// choices. Any exception ends the painting of all remaining cells silently.
        /// </summary>
        private void ColorCels()
        {
            try
            {
                foreach (DataGridViewColumn col in dataGridView.Columns)
                {
                    // && binds tighter than ||, so the type and family name columns are painted
                    // even when read-only or hidden, while other columns need to be both editable
                    // and visible.
                    if (!col.ReadOnly && col.Visible || col.Name.Equals(ModifyGlobalConstants.column_TypeName) || col.Name.Equals(ModifyGlobalConstants.column_FamilyName))
                    {
                        foreach (DataGridViewRow dgvi in dataGridView.Rows)
                        {
                            FamilyTypeInfo famInfo = (FamilyTypeInfo)dgvi.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                            
                            if (!col.Name.Equals(ModifyGlobalConstants.column_TypeName) && !col.Name.Equals(ModifyGlobalConstants.column_FamilyName))
                            {
                                #region special color
                                List<LoadFamily.ParameterData> pds = famInfo.typeParamsCurrent;
                                // The row's parameter is found by matching the parameter name to
                                // the column name, and the first match is used.
                                var specialPds = pds.Where(p => p.ParameterName.Equals(col.Name));
                                if (specialPds != null && specialPds.Count() > 0)
                                {
                                    var specialPD = specialPds.First();

                                    // A parameter marked missing becomes read-only with the
                                    // missing color and skips all state and background coloring;
                                    // the formula and greying steps below still run.
                                    if (specialPD.parameterState != null && specialPD.parameterState.missingParam)
                                    {
                                        dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_missingParameter;
                                        dgvi.Cells[col.Name].ReadOnly = true;
                                    }
                                    else
                                    {
                                        bool stateColored = false;
                                        #region bold parameters
                                        // Shared parameters with a state are checked first:
                                        // CreateShared gets the new-shared color and any other
                                        // modified status gets the modified color. An unmodified
                                        // shared parameter falls through to the general check
                                        // below.
                                        if (specialPD.isShared && specialPD.parameterState!=null)
                                        {
                                            switch (specialPD.parameterState.parameterStatus)
                                            {
                                                case ActionStatus.CreateShared:
                                                    dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_newSharedParameter;
                                                    stateColored = true;
                                                    break;
                                                default:
                                                    if (specialPD.parameterState.modified)
                                                    {
                                                        dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_modifiedParameter;
                                                        stateColored = true;
                                                    }
                                                    break;
                                            }
                                        }
                                        // Non-shared parameters, and shared ones left uncolored
                                        // above, take the new-parameter color for
                                        // CreateFamilyParameter or the modified color when flagged
                                        // modified.
                                        if (!stateColored && specialPD.parameterState != null)
                                        {
                                            switch (specialPD.parameterState.parameterStatus)
                                            {
                                                case ActionStatus.CreateFamilyParameter:
                                                    dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_newParameter;
                                                    stateColored = true;
                                                    break;
                                                default:
                                                    if (specialPD.parameterState.modified)
                                                    {
                                                        dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_modifiedParameter;
                                                        stateColored = true;
                                                    }
                                                    break;
                                            }
                                        }
                                        #endregion

                                        #region background colors
                                        // Type (non-instance) parameters only: non-shared ones
                                        // with no state or one of the listed rename or
                                        // value-change states, plus any type parameter, shared
                                        // included, whose Empty state has every flag false and no
                                        // old names. Example: a non-shared type parameter with no
                                        // state gets the type-parameter color. Instance parameters
                                        // never get this background.
                                        if (!stateColored &&
                                            ((!specialPD.isShared && 
                                            ((!specialPD.ParameterIsInstance && specialPD.parameterState == null)
                                        || (!specialPD.ParameterIsInstance && specialPD.parameterState != null && specialPD.parameterState.parameterStatus == ActionStatus.Empty && specialPD.parameterState.renamedParameter)
                                        || (!specialPD.ParameterIsInstance && specialPD.parameterState != null && specialPD.parameterState.parameterStatus == ActionStatus.ChangeValue && specialPD.parameterState.changedValue)
                                        || (!specialPD.ParameterIsInstance && specialPD.parameterState != null && specialPD.parameterState.parameterStatus == ActionStatus.Empty && specialPD.parameterState.changedValue)
                                        || (!specialPD.ParameterIsInstance && specialPD.parameterState != null && specialPD.parameterState.parameterStatus == ActionStatus.RenameParameter && specialPD.parameterState.renamedParameter)))
                                        || (!specialPD.ParameterIsInstance && specialPD.parameterState != null && specialPD.parameterState.parameterStatus == ActionStatus.Empty && !specialPD.parameterState.changedValue && !specialPD.parameterState.missingParam && !specialPD.parameterState.modified && !specialPD.parameterState.newParameter && !specialPD.parameterState.renamedParameter && (specialPD.parameterState.oldParameterName == null || (specialPD.parameterState.oldParameterName != null && specialPD.parameterState.oldParameterName.Count == 0)))))
                                        {
                                            dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_typeParameter;
                                        }
                                        else if (!stateColored &&
                                            ((specialPD.parameterState == null && specialPD.isShared) ||
                                            (specialPD.parameterState != null && specialPD.isShared && specialPD.parameterState.parameterStatus == ActionStatus.Empty && specialPD.parameterState.renamedParameter)))
                                        {
                                            dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_sharedParameter;
                                        }
                                        

                                        
                                        #endregion
                                    }
                                    
                                    // Changed values get the changed-value text color whatever
                                    // background was chosen, except for missing parameters.
                                    if (specialPD.parameterState!=null && !specialPD.parameterState.missingParam && specialPD.parameterState.changedValue)
                                    {
                                        dgvi.Cells[col.Name].Style.ForeColor = ModifyGlobalConstants.color_changedValue;
                                    }
                                    #region determined by formula color
                                    // A formula-driven parameter takes the formula background,
                                    // replacing any color set above, including the missing color.
                                    if (specialPD.IsDeterminedByFormula)
                                    {
                                        dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_definedByFormula;
                                    }

                                    // A pending formula add or delete overrides again with the
                                    // modified background; only an add also recolors the text.
                                    if (specialPD.parameterState != null)
                                    {
                                        if (specialPD.parameterState.parameterStatus == ActionStatus.AddFormula ||
                                            specialPD.parameterState.parameterStatus == ActionStatus.DeleteFormula)
                                        {
                                            dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_modifiedParameter;
                                            if (specialPD.parameterState.parameterStatus == ActionStatus.AddFormula)
                                            {
                                                dgvi.Cells[col.Name].Style.ForeColor = ModifyGlobalConstants.color_changedValue;
                                            }
                                        }
                                    }
                                    #endregion
                                    #region color grey for non edit parameters
                                    // ElementId storage, FamilyType or Material parameter types,
                                    // and one specific built-in parameter id become read-only with
                                    // grey text. Formula-driven values are always read-only but
                                    // get grey text only when the formula is non-blank and fails
                                    // ValidateFormula. An exception here skips only this cell's
                                    // greying.
                                    try
                                    {
                                        if (specialPD.BuiltInStorageType == Autodesk.Revit.DB.StorageType.ElementId)
                                        {
                                            dgvi.Cells[col.Name].ReadOnly = true;
                                            dgvi.Cells[col.Name].Style.ForeColor = ModifyGlobalConstants.color_readOnlyValue;
                                        }
                                        else if (specialPD.BuiltInParameterType == Autodesk.Revit.DB.ParameterType.FamilyType
                                            || specialPD.BuiltInParameterType == Autodesk.Revit.DB.ParameterType.Material)
                                        {
                                            dgvi.Cells[col.Name].ReadOnly = true;
                                            dgvi.Cells[col.Name].Style.ForeColor = ModifyGlobalConstants.color_readOnlyValue;
                                        }
                                        else if ((int)specialPD.BuiltInParam == -1012843)
                                        {
                                            dgvi.Cells[col.Name].ReadOnly = true;
                                            dgvi.Cells[col.Name].Style.ForeColor = ModifyGlobalConstants.color_readOnlyValue;
                                        }
                                        if (specialPD.IsDeterminedByFormula)
                                        {
                                            dgvi.Cells[col.Name].ReadOnly = true;
                                            if (!string.IsNullOrWhiteSpace(specialPD.Formula) && CommonFunctions.CommonFunctions.ValidateFormula(specialPD.Formula) == false)
                                            {
                                                dgvi.Cells[col.Name].Style.ForeColor = ModifyGlobalConstants.color_readOnlyValue;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // The row's type has no parameter named like this column, so
                                    // the cell is locked and given the no-parameter color that the
                                    // menu checks count.
                                    dgvi.Cells[col.Name].Style.BackColor = ModifyGlobalConstants.color_noParameter;
                                    dgvi.Cells[col.Name].ReadOnly = true;
                                }
                                #endregion
                            }
                            else
                            {
                                #region color group parameters
                                // Name columns keep their background and only change text color: a
                                // renamed family or type, or a type whose oType status is AddType,
                                // gets the changed-value color.
                                if (col.Name.Equals(ModifyGlobalConstants.column_FamilyName))
                                {
                                    if (famInfo.renamedFamily)
                                    {
                                        dgvi.Cells[col.Name].Style.ForeColor = ModifyGlobalConstants.color_changedValue;
                                    }
                                }
                                if (col.Name.Equals(ModifyGlobalConstants.column_TypeName))
                                {
                                    if (famInfo.renamedType)
                                    {
                                        dgvi.Cells[col.Name].Style.ForeColor = ModifyGlobalConstants.color_changedValue;
                                    }
                                    try
                                    {
                                        // The oType comes from the row's column_AGAoType cell; a
                                        // failed cast or lookup is swallowed, so the type name
                                        // cell keeps its renamed-only coloring.
                                        oType oT = (oType)dgvi.Cells[ModifyGlobalConstants.column_AGAoType].Value;
                                        if (oT != null)
                                        {
                                            if (oT.TypeStatus != null)
                                            {
                                                if (oT.TypeStatus.action == ActionStatus.AddType)
                                                {
                                                    dgvi.Cells[col.Name].Style.ForeColor = ModifyGlobalConstants.color_changedValue;
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }
                                    
                                }
                                
                                #endregion
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            
           
        }
    }
}
