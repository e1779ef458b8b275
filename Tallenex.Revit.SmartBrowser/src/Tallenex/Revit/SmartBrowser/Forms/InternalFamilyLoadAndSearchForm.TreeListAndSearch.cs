/*
 * Backs the tree, list, preview and search parts of a family browser form working against the
 * active Revit document. Selecting a tree node fills _currentFamilies and the list view, and
 * selecting list items resolves selectedFamily from FoundFamilies when that holds search results,
 * otherwise from _currentFamilies. The resolved family then drives the type combo, the parameter
 * grid or description box, the 3D preview and which actions are offered. A search stores its
 * matches in FoundFamilies and refills the list, and a later tree selection clears them again. The
 * load-type handler loads or finds a FamilySymbol for selectedFamily inside a transaction and then
 * prompts the user to place it.
 */
using Tallenex.Revit.AcListView;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.Applications;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using Tallenex.Revit.SmartBrowser.Properties;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily;
using Newtonsoft.Json;
using Tallenex.Revit.SmartBrowser.DwfxManager;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.LoggerUtilities;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public partial class InternalFamilyLoadAndSearchForm : Form, F1Help
    {

        #region ModifyFamilies

        /// <summary>
        /// Acts only when list items are selected and passes true to InvokeModifyFamilies. The
        /// button and the tree menu handlers below need any items in the list, selected or not, and
        /// pass false.
        /// </summary>
        private void menuItemModifyFamilies_Click(object sender, EventArgs e)
        {
            if (acListView1.SelectedItems != null && acListView1.SelectedItems.Count > 0)
            {
                InvokeModifyFamilies(true);
            }
        }

        private void buttonModifyFamilies_Click(object sender, EventArgs e)
        {
            if (acListView1.Items != null && acListView1.Items.Count > 0)
            {
                InvokeModifyFamilies(false);
            }
        }

        private void menuItemModifyFamiliesTree_Click(object sender, EventArgs e)
        {
            if (acListView1.Items != null && acListView1.Items.Count > 0)
            {
                InvokeModifyFamilies(false);
            }
        }

        /// <summary>
        /// Uses the same gate as the modify handlers but calls InvokeElementAddition. The tree menu
        /// passes false, and the list menu handler passes true while still checking the item count
        /// rather than the selection.
        /// </summary>
        private void menuItemAddFamiliesForModifyTree_Click(object sender, EventArgs e)
        {
            if (acListView1.Items != null && acListView1.Items.Count > 0)
            {
                InvokeElementAddition(false);
            }
        }

        private void menuItemAddFamiliesForModify_Click(object sender, EventArgs e)
        {
            if (acListView1.Items != null && acListView1.Items.Count > 0)
            {
                InvokeElementAddition(true);
            }
        }

        #endregion

        #region View

        /// <summary>
        /// Nothing happens when details view is already active. Switching to it shows the preview
        /// panel and re-evaluates columns 2 to 5, which depend on whether web families are listed.
        /// </summary>
        private void miDetails_Click(object sender, EventArgs e)
        {
            if (acListView1.View != AcListView.View.Details)
            {
                acListView1.View = AcListView.View.Details;
                tableLayoutPanelPreviewImage.Visible = true;
                CheckDetailViewColumns();
            }
        }

        /// <summary>
        /// Thumbnail view hides the preview panel. Columns are left alone because their visibility
        /// only matters in details view.
        /// </summary>
        private void miViewThumbnails_Click(object sender, EventArgs e)
        {
            if (acListView1.View != AcListView.View.Icons)
            {
                acListView1.View = AcListView.View.Icons;
                tableLayoutPanelPreviewImage.Visible = false;
            }
        }

        #endregion

        #region Tree View

        private void buttonClose_Click(object sender, EventArgs e)
        {
            exitCode = string.Empty;
            Close();
        }

        /// <summary>
        /// Resets the detail pane to a neutral state before listing the node's families. Every
        /// family-specific button and menu item is hidden or disabled, the parameter grid goes back
        /// into its cell, and the type combo, path and grid are cleared.
        /// </summary>
        private void treeViewFamilies_AfterSelect(object sender, TreeViewEventArgs e)
        {
            growingPrice = true;

            this.buttonEditFamily.Visible = false;
            this.buttonGoToLocation.Enabled = false;
            this.buttonLoadFamily.Visible = false;
            this.buttonLoadType.Visible = false;

            this.buttonShare.Visible = false;
            this.buttonBuy.Visible = false;
            this.menuItemAboutSeller.Visible = false;
            this.menuItemBuyIt.Visible = false;
            this.menuItemSellOrShareIt.Visible = false;
            this.menuItemEditFamily.Visible = false;

            this.buttonPreview3d.Enabled = false;
            this.menuItemPreview3D.Visible = false;

            this.buttonAboutSeller.Visible = false;

            // The description box and the parameter grid share cell (0,1) of tableLayoutPanel4.
            // One is removed before the other is added so that only one occupies the cell, and the
            // same swap appears in the list handlers below.
            if (this.tableLayoutPanel4.Controls.Contains(this.richTextBoxDescription))
            {
                this.tableLayoutPanel4.Controls.Remove(this.richTextBoxDescription);
            }

            this.dataGridViewParameters.Visible = true;
            if (!this.tableLayoutPanel4.Controls.Contains(this.dataGridViewParameters))
            {
                this.tableLayoutPanel4.Controls.Add(this.dataGridViewParameters, 0, 1);
            }

            richTextBoxDescription.Visible = false;


            // Clearing FoundFamilies matters because SelectListViewFile looks families up there
            // whenever it has entries. Stale search results would otherwise shadow the families of
            // the newly selected node.
            if (FoundFamilies != null)
            {
                FoundFamilies.Clear();
            }

            comboBoxType.Items.Clear();
            buttonLoadType.Enabled = false;
            comboBoxType.Enabled = false;
            textBoxFileLocation.Clear();
            dataGridViewParameters.DataSource = null;

            // _currentFamilies is reused, not replaced: it is emptied, filled by ViewNodeFamilies
            // for e.Node, and then passed to ImageManager to build the list view.
            _currentFamilies.Clear();
            ViewNodeFamilies(_currentFamilies, e.Node);

            // Exceptions while adjusting columns are swallowed so that a column problem does not
            // stop the list from being populated.
            try
            {
                CheckDetailViewColumns();
            }
            catch { }

            ImageManager.PopulateListView(ref acListView1, _currentFamilies);
        }

        /// <summary>
        /// In details view, columns 2 to 5 are shown when CheckForFamilyFromWebInListView returns
        /// true and hidden otherwise. In any other view the columns are not touched. The fixed
        /// indexes require the list view to have at least six columns.
        /// </summary>
        private void CheckDetailViewColumns()
        {
            if (acListView1.View == AcListView.View.Details)
            {
                if (CheckForFamilyFromWebInListView())
                {
                    acListView1.Columns[2].Visible = true;
                    acListView1.Columns[3].Visible = true;
                    acListView1.Columns[4].Visible = true;
                    acListView1.Columns[5].Visible = true;
                }
                else
                {
                    acListView1.Columns[2].Visible = false;
                    acListView1.Columns[3].Visible = false;
                    acListView1.Columns[4].Visible = false;
                    acListView1.Columns[5].Visible = false;
                }
            }
        }
        #endregion

        #region List View


        /// <summary>
        /// With no selection, it does the same reset as the tree handler. It also nulls
        /// selectedFamily and, in reload mode, restores labelType to black. Any selection is handed
        /// to SelectListViewFile.
        /// </summary>
        private void ListItemSelectedIndexChanged()
        {
            try
            {
                // The preview starts blank on every selection change, and SelectListViewFile
                // replaces it only when a thumbnail file loads.
                this.pictureBoxPreviewImage.Image = Resources._Blank128;
            }
            catch { }

            if (acListView1.SelectedItems.Count == 0)
            {
                if (this.tableLayoutPanel4.Controls.Contains(this.richTextBoxDescription))
                {
                    this.tableLayoutPanel4.Controls.Remove(this.richTextBoxDescription);
                }

                this.dataGridViewParameters.Visible = true;
                if (!this.tableLayoutPanel4.Controls.Contains(this.dataGridViewParameters))
                {
                    this.tableLayoutPanel4.Controls.Add(this.dataGridViewParameters, 0, 1);
                }

                richTextBoxDescription.Visible = false;


                selectedFamily = null;
                comboBoxType.Items.Clear();
                textBoxFileLocation.Clear();
                dataGridViewParameters.DataSource = null;

                this.buttonEditFamily.Visible = false;
                this.buttonGoToLocation.Enabled = false;
                this.buttonLoadFamily.Visible = false;
                this.buttonLoadType.Visible = false;

                this.buttonShare.Visible = false;
                this.buttonBuy.Visible = false;
                this.menuItemAboutSeller.Visible = false;
                this.menuItemBuyIt.Visible = false;
                this.menuItemSellOrShareIt.Visible = false;
                this.menuItemEditFamily.Visible = false;

                this.buttonPreview3d.Enabled = false;
                this.menuItemPreview3D.Visible = false;

                this.buttonAboutSeller.Visible = false;

                if (FamilyReloadMode)
                {
                    this.labelType.ForeColor = System.Drawing.Color.Black;
                }

                return;
            }

            SelectListViewFile();
        }

        /// <summary>
        /// Fills the detail pane from the list selection and does nothing while the progress window
        /// is shown. One item resolves a family and sets preview, path, thumbnail, types and action
        /// buttons. Several items only show Load Family, leaving the other fields as they were. No
        /// items clears the type list, path and grid.
        /// </summary>
        private void SelectListViewFile()
        {
            if (Tallenex.Gui.Forms.Progress.IsShown)
            {
                return;
            }

            // Cleared first so that a symbol from the previous selection does not carry over into
            // the load-type handler.
            selectedFamilySymbol = null;

            if (acListView1.SelectedItems.Count == 1)
            {
                this.comboBoxType.Items.Clear();
                try
                {
                    // Search results take precedence: they are used when FoundFamilies is non-null
                    // and non-empty, otherwise the node's families are used. Both lookups match on
                    // the item text and file name, and any exception leaves selectedFamily null.
                    if ((FoundFamilies == null) ||
                        (FoundFamilies != null && FoundFamilies.Count == 0))
                    {
                        selectedFamily = Families.GetSelectedFamily(acListView1.SelectedItems[0].Text.ToString(),
                            acListView1.SelectedItems[0].FileName, _currentFamilies);
                    }
                    else
                    {
                        selectedFamily = Families.GetSelectedFamily(acListView1.SelectedItems[0].Text.ToString(),
                       acListView1.SelectedItems[0].FileName, FoundFamilies);
                    }

                }
                catch
                {
                    selectedFamily = null;
                }

                if (selectedFamily != null)
                {
                    // The 3D preview is offered when oPathDWFX names an existing file or when
                    // DWFXFiles has at least one entry.
                    if ((!string.IsNullOrEmpty(selectedFamily.oPathDWFX) && System.IO.File.Exists(selectedFamily.oPathDWFX)) ||
                    (selectedFamily.DWFXFiles != null && selectedFamily.DWFXFiles.Count > 0))
                    {
                        this.buttonPreview3d.Enabled = true;
                        this.menuItemPreview3D.Visible = true;
                    }
                    else
                    {
                        this.buttonPreview3d.Enabled = false;
                        this.menuItemPreview3D.Visible = false;
                    }

                    // Fallback when oPathDWFX is empty: a file named after oPath plus ".dwfx" also
                    // enables the preview. For example, C:\Lib\Door.rfa is previewed from
                    // C:\Lib\Door.rfa.dwfx if that file exists.
                    if (string.IsNullOrEmpty(selectedFamily.oPathDWFX) &&
                        System.IO.File.Exists(selectedFamily.oPath + ".dwfx"))
                    {
                        this.buttonPreview3d.Enabled = true;
                        this.menuItemPreview3D.Visible = true;
                    }

                    textBoxFileLocation.Text = selectedFamily.oPath;

                    // The thumbnail is read from oPathPng at 128 by 128 only when that file
                    // exists. A failed read falls back to the blank image.
                    if (!string.IsNullOrEmpty(selectedFamily.oPathPng) && System.IO.File.Exists(selectedFamily.oPathPng))
                    {
                        try
                        {
                            pictureBoxPreviewImage.Image = ThumbnailExtractor.ImageFromFile(selectedFamily.oPathPng, new Size(128, 128));
                        }
                        catch
                        {
                            pictureBoxPreviewImage.Image = Resources._Blank128;
                        }
                    }

                    // In reload mode the type label is colored with color_missingParameter when
                    // the comparison result reports differentSymbolCount, and it is black
                    // otherwise.
                    if (FamilyReloadMode)
                    {
                        if (selectedFamily.comparisionResult != null &&
                            selectedFamily.comparisionResult.differentSymbolCount)
                        {
                            this.labelType.ForeColor = ModifyGlobalConstants.color_missingParameter;
                        }
                        else
                        {
                            this.labelType.ForeColor = System.Drawing.Color.Black;
                        }
                    }
                }

                // With at least one type, type loading is enabled and the grid is put back in its
                // cell by default. The description check below may swap the description box in
                // instead.
                if (selectedFamily != null && selectedFamily.Types != null && selectedFamily.Types.Count > 0)
                {

                    this.comboBoxType.Enabled = true;
                    this.buttonLoadType.Enabled = true;

                    if (this.tableLayoutPanel4.Controls.Contains(this.richTextBoxDescription))
                    {
                        this.tableLayoutPanel4.Controls.Remove(this.richTextBoxDescription);
                    }

                    this.dataGridViewParameters.Visible = true;
                    if (!this.tableLayoutPanel4.Controls.Contains(this.dataGridViewParameters))
                    {
                        this.tableLayoutPanel4.Controls.Add(this.dataGridViewParameters, 0, 1);
                    }

                    richTextBoxDescription.Visible = false;

                    var typeCount = selectedFamily.Types.Count;
                    bool useDescripton = false;
                    // A web family with exactly one type, whose only parameter is named like the
                    // localized description caption, is shown as text. The name comparison ignores
                    // case, and in that case the rich text box replaces the grid.
                    if (selectedFamily.fromWeb && typeCount == 1)
                    {
                        List<ParameterData> parameterDatas = selectedFamily.Types[0].Parameters;
                        if (parameterDatas != null && parameterDatas.Count == 1)
                        {
                            ParameterData prD = parameterDatas[0];
                            if (prD.ParameterName.ToLower().Equals(Localization.GetString("globalCaptionDescription").ToLower()))
                            {
                                if (this.tableLayoutPanel4.Controls.Contains(this.dataGridViewParameters))
                                {
                                    this.tableLayoutPanel4.Controls.Remove(this.dataGridViewParameters);
                                }

                                this.dataGridViewParameters.Visible = false;
                                if (!this.tableLayoutPanel4.Controls.Contains(this.richTextBoxDescription))
                                {
                                    this.tableLayoutPanel4.Controls.Add(this.richTextBoxDescription, 0, 1);
                                }

                                richTextBoxDescription.Visible = true;
                                useDescripton = true;
                            }
                        }
                    }

                    // Types are sorted by name before the dictionary and combo are built, so the
                    // combo is alphabetical. typeCount was read before sorting, but the count is
                    // unchanged.
                    selectedFamily.Types = selectedFamily.Types.OrderBy(x => x.TypeName).ToList();
                    // The dictionary is rebuilt for every selection. For duplicate type names, the
                    // first one in sorted order keeps its parameters and appears once in the
                    // combo. For example, types A, A and B give combo entries A and B.
                    CurrentFamilyTypesParameters = new Dictionary<string, List<ParameterData>>();

                    for (int i = 0; i < typeCount; i++)
                    {
                        if (!CurrentFamilyTypesParameters.ContainsKey(selectedFamily.Types[i].TypeName))
                        {
                            CurrentFamilyTypesParameters.Add(selectedFamily.Types[i].TypeName, selectedFamily.Types[i].Parameters);

                            this.comboBoxType.Items.Add(selectedFamily.Types[i].TypeName);
                        }
                    }

                    // The first type is preselected. The grid is then filled for it unless the
                    // description layout is active, in which case the only parameter's value
                    // becomes the text.
                    if (comboBoxType.Items.Count > 0)
                    {
                        this.comboBoxType.SelectedIndex = 0;
                    }
                    if (!useDescripton)
                    {
                        CommonFunctions.CommonFunctions.PopulateDataGridView(ref parametersDT, this.comboBoxType, CurrentFamilyTypesParameters, this.dataGridViewParameters, this.FamilyReloadMode);
                    }
                    else
                    {
                        richTextBoxDescription.Text = selectedFamily.Types[0].Parameters[0].ParameterValue;
                    }
                }
                else if (selectedFamily != null && selectedFamily.Types != null && selectedFamily.Types.Count == 0)
                {
                    this.buttonLoadType.Enabled = false;
                    this.comboBoxType.Enabled = false;
                    dataGridViewParameters.DataSource = null;
                    this.comboBoxType.Items.Clear();
                }


                // Web families get the web button set and local families get the file-based set. A
                // null family is treated as local.
                if (selectedFamily != null && selectedFamily.fromWeb)
                {
                    DisableEnbleButtons(false);
                }
                else
                {
                    DisableEnbleButtons(true);
                }

                // Keeps an already open DWFX viewer in step with the new selection.
                RefreshViewerWithNewSelectedFamily();

                return;
            }

            if (acListView1.SelectedItems.Count > 1)
            {
                this.buttonLoadFamily.Enabled = true;
                this.buttonLoadFamily.Visible = true;
                return;
            }

            if (acListView1.SelectedItems.Count == 0)
            {
                this.comboBoxType.Items.Clear();
                this.textBoxFileLocation.Clear();
                dataGridViewParameters.DataSource = null;
                return;
            }
        }


        /// <summary>
        /// Reloads the viewer only when a preview is possible and the viewer process is already
        /// visible. A selection change never opens a viewer by itself.
        /// </summary>
        private void RefreshViewerWithNewSelectedFamily()
        {
            if (buttonPreview3d.Enabled &&
                DwfxExternalFormManager.CheckForDwfViewerProcesVisible())
            {
                InvokeShowDWF();
            }
        }

        /// <summary>
        /// Shows selectedFamily in the external DWFX viewer. An existing viewer process has its
        /// window, hWnd, restored. The viewer form is shut down first when its process is not
        /// visible. If no process existed beforehand, the new window handle is fetched and stored
        /// in hWnd for later ShowWindow calls. All exceptions are swallowed.
        /// </summary>
        private void InvokeShowDWF()
        {
            try
            {
                if (selectedFamily != null)
                {
                    var isStarted = false;

                    if (DwfxExternalFormManager.CheckForDwfViewerProces())
                    {
                        isStarted = true;
                        ShowWindow(hWnd, SW_SHOWNORMAL);
                    }

                    if (!DwfxExternalFormManager.CheckForDwfViewerProcesVisible())
                    {
                        Utilities.DWFViewerFormShutDown();
                    }

                    DwfxExternalFormManager.ShowDwfxViewForm(selectedFamily);

                    if (!isStarted)
                    {
                        // 5000 is passed to the helper that loops until the started process yields
                        // a handle. A null result leaves the previous hWnd in place.
                        var h = DwfxExternalFormManager.GetStartedProcessWithProceseCountCheckLoopHWND(5000);

                        if (h != null)
                        {
                            hWnd = (int)h;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// true selects the layout for local files (edit, go to location, load, share) and false
        /// selects the web layout (buy and seller items). The load buttons are left alone in reload
        /// mode, and all selling items are left alone when StartUp.HideSell is set. Buy and seller
        /// visibility is always the inverse of status.
        /// </summary>
        private void DisableEnbleButtons(bool status)
        {
            this.buttonEditFamily.Visible = status;
            this.buttonGoToLocation.Enabled = status;
            if (!FamilyReloadMode)
            {
                this.buttonLoadFamily.Visible = status;
                this.buttonLoadType.Visible = status;
            }

            if (!StartUp.HideSell)
            {
                this.buttonShare.Visible = status;
                this.buttonBuy.Visible = !status;
                this.menuItemAboutSeller.Visible = !status;
                this.buttonAboutSeller.Visible = !status;
                this.menuItemBuyIt.Visible = !status;
                this.menuItemSellOrShareIt.Visible = status;
            }

            this.menuItemEditFamily.Visible = status;
        }

        /// <summary>
        /// Rebuilds the grid, through parametersDT passed by reference, from
        /// CurrentFamilyTypesParameters for the type now chosen in the combo.
        /// </summary>
        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            CommonFunctions.CommonFunctions.PopulateDataGridView(ref parametersDT, comboBoxType, CurrentFamilyTypesParameters, dataGridViewParameters, FamilyReloadMode);
        }
        #endregion

        #region Button panel 1

        /// <summary>
        /// Hides the progress window before the modal dialog. Only an OK result rereads the tree
        /// configuration and rebuilds the tree with UpdateTree(true).
        /// </summary>
        private void buttonConfigureFilter_Click(object sender, EventArgs e)
        {
            exitCode = string.Empty;

            Progress.Hide(true);

            ConfigureTreeForm configureTreeViewForm = new ConfigureTreeForm();
            configureTreeViewForm.ShowDialog();
            if (configureTreeViewForm.DialogResult == DialogResult.OK)
            {
                _cofiguration = TreeViewFamiliesConfigurationManager.GetTreeViewFamiliesConfiguration();
                UpdateTree(true);
            }
        }

        private void buttonGoToLocation_Click(object sender, EventArgs e)
        {
            exitCode = string.Empty;

            // Acts only when the path box holds a file that still exists. An empty box or a moved
            // file leaves this doing nothing.
            if (textBoxFileLocation.Text.Length > 0 &&
                System.IO.File.Exists(textBoxFileLocation.Text))
            {
                Tallenex.Revit.LE.Extentions.Utilities.InputOutputUtilities.GotoLocationAndSelectFile(textBoxFileLocation.Text);
            }
        }

        #endregion

        #region Button panel 2

        #region Search and Seller

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            growingPrice = true;
            exitCode = string.Empty;
            InitialiezeSearch();
        }

        /// <summary>
        /// Builds a request from the first criterion, adding the second when its text box is
        /// non-empty. The scope is the current node's families, or with Search All checked, every
        /// non-null family in _families. Results go into FoundFamilies, which then drives selection
        /// lookup until the next tree selection.
        /// </summary>
        private void InitialiezeSearch()
        {
            if (textBoxSearch.Text.Length > 0)
            {
                SearchRequestManager searchRequestManager = new SearchRequestManager();

                searchRequestManager.SearchType = comboBoxSearchType.SelectedItem.ToString();

                searchRequestManager.SearchCondition = comboBoxFilterTerm.SelectedItem.ToString();

                searchRequestManager.SearchText = textBoxSearch.Text;

                if (textBoxSearchAnd.Text.Length > 0)
                {
                    searchRequestManager.SearchTextAnd = comboBoxSearchTypeAnd.SelectedItem.ToString();
                    searchRequestManager.SearchConditionAnd = comboBoxFilterTermAnd.SelectedItem.ToString();
                    searchRequestManager.SearchTextAnd = textBoxSearchAnd.Text;
                }

                SearchManager searchManager = null;
                if (!checkBoxSearchAll.Checked)
                {
                    searchManager = new SearchManager(_currentFamilies, searchRequestManager);
                }
                else
                {
                    // Null entries are skipped and per-entry exceptions are ignored, so one bad
                    // entry does not abort collecting. A null _families leaves the list empty.
                    List<oFamily> willSearchFamilies = new List<oFamily>();
                    if (_families != null)
                    {
                        for (int i = 0; i < _families.OFamily.Count; i++)
                        {
                            try
                            {
                                if (_families.OFamily[i] != null)
                                    willSearchFamilies.Add(_families.OFamily[i]);
                            }
                            catch
                            { }
                        }
                    }

                    searchManager = new SearchManager(willSearchFamilies, searchRequestManager);
                }

                // A null result shows the no-family message and keeps the current list. Any
                // non-null result, even an empty one, clears the list and detail fields before
                // repopulating.
                this.FoundFamilies = searchManager.Search();

                if (this.FoundFamilies != null)
                {
                    this.acListView1.Items.Clear();
                    this.comboBoxType.Items.Clear();
                    this.textBoxFileLocation.Clear();
                    dataGridViewParameters.DataSource = null;

                    this.PopulateListViewWithSearchRezults();
                }
                else
                {
                    MessageBox.Show(Localization.GetString("messageNoFamily"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                // An empty primary search text shows a prompt and runs no search.
                MessageBox.Show(Localization.GetString("messageEnterValue"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void comboBoxSearchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetAndFilterFields();
        }

        #endregion

        #region Other

        /// <summary>
        /// Loads the chosen type into the active document and prompts placement. It needs a
        /// resolved family whose file exists, an active document and a selected type. It tries
        /// three ways in order: load the chosen type, find a matching symbol already in the
        /// project, then load the first of the family's types that succeeds.
        /// </summary>
        private void buttonLoadType_Click(object sender, EventArgs e)
        {

            try
            {
                exitCode = string.Empty;

                if (selectedFamily != null &&
                    _commandData != null &&
                    _commandData.Application != null &&
                    _commandData.Application.ActiveUIDocument != null &&
                    _commandData.Application.ActiveUIDocument.Document != null &&
                    !string.IsNullOrEmpty(selectedFamily.oPath) &&
                    System.IO.File.Exists(selectedFamily.oPath) &&
                    !string.IsNullOrEmpty(comboBoxType.SelectedItem.ToString()))
                {
                    selectedFamilySymbol = null;
                    // The transaction, named with the component display name, is opened before any
                    // attempt because loading a symbol changes the document.
                    Transaction transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document);
                    transaction.Start(ConfigAppDomain.GetComponentDisplayName());
                    try
                    {
                        bool isFound = false;
                        if (_commandData.Application.ActiveUIDocument.Document != null)
                        {
                            // Commits only when the load reports success and the transaction is
                            // still in the started state.
                            if ((_commandData.Application.ActiveUIDocument.Document.LoadFamilySymbol(selectedFamily.oPath, comboBoxType.SelectedItem.ToString(), out selectedFamilySymbol)) &&
                                transaction != null &&
                                transaction.GetStatus() == TransactionStatus.Started)
                            {
                                transaction.Commit();
                                isFound = true;
                            }

                            // If loading did not succeed, the project's FamilySymbols are searched
                            // for one whose type name and family name both match after trimming. A
                            // match is used without loading anything or committing.
                            if (!isFound)
                            {
                                try
                                {
                                    FilteredElementCollector collector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                                    collector = collector.OfClass(typeof(FamilySymbol));
                                    var typeInstances = from element in collector where element.Name.Trim().Equals(comboBoxType.SelectedItem.ToString().Trim()) select element;
                                    List<Element> elements = typeInstances.ToList();
                                    if (elements != null)
                                    {
                                        foreach (Element elelemt in elements)
                                        {
                                            FamilySymbol symbol = elelemt as FamilySymbol;
                                            if (symbol != null)
                                            {
                                                Family family = symbol.Family;
                                                if (family.Name.Trim().Equals(selectedFamily.oFamilyName.Trim()))
                                                {
                                                    selectedFamilySymbol = symbol;
                                                    isFound = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // The collector is disposed once the search ends, whether or
                                    // not a match was found.
                                    if (collector != null)
                                        collector.Dispose();
                                }
                                catch
                                { }
                            }

                            // As a last resort, the family's types are tried in stored order and
                            // the first that loads is committed. The placed symbol can then differ
                            // from the chosen type: with types A and B chosen as B, a failed B
                            // load followed by a successful A load places A.
                            if (!isFound)
                            {
                                if (selectedFamily.Types.Count > 0)
                                {
                                    foreach (oType oType in selectedFamily.Types)
                                    {
                                        if (_commandData.Application.ActiveUIDocument.Document.LoadFamilySymbol(selectedFamily.oPath, oType.TypeName, out selectedFamilySymbol))
                                        {
                                            if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                                            {
                                                transaction.Commit();
                                            }

                                            break;
                                        }
                                    }
                                }
                            }

                            // A transaction still in the started state here means nothing was
                            // committed. It is rolled back so the document is left unchanged.
                            if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                            {
                                transaction.RollBack();
                            }
                        }
                    }
                    catch
                    {
                        // Any exception during the attempts also rolls back an open transaction.
                        // selectedFamilySymbol keeps whatever value the failed step assigned.
                        if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                        {
                            transaction.RollBack();
                        }
                    }

                    // Only a committed transaction, which means a fresh load, writes a log entry.
                    // A symbol found already in the project is not logged.
                    if (StartUp.OnFamilyLoadWriteToLog &&
                        transaction != null && transaction.GetStatus() == TransactionStatus.Committed)
                    {
                        LoggingUtilities.WriteEntryOfLoadedFamily(selectedFamily.oFamilyName + Environment.NewLine);
                    }

                    try
                    {
                        // Disposal errors are ignored so that placement can still run afterwards.
                        if (transaction != null)
                        {
                            transaction.Dispose();
                        }
                    }
                    catch
                    { }

                    // Placement starts only after the transaction is closed and disposed. It runs
                    // both for a newly loaded symbol and for one found in the project. If
                    // placement throws, other than by the user cancelling it, the user gets a
                    // message instead of the placement prompt.
                    if (selectedFamilySymbol != null &&
                        _commandData != null &&
                        _commandData.Application != null &&
                        _commandData.Application.ActiveUIDocument != null)
                    {
                        try
                        {
                            _commandData.Application.ActiveUIDocument.PromptForFamilyInstancePlacement(selectedFamilySymbol);
                        }
                        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                        {
                        }
                        catch
                        {
                            MessageBox.Show(Localization.GetString("messageElementCannotBePlacedByMouse"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            catch
            { }
        }
        #endregion
        #endregion

    }
}
