/*
 * Event handlers and helpers of the family browser form that turn list selections into Revit
 * family loads, keep the folder tree in order, and drive the web marketplace, sell and buy
 * actions. Selected list items are resolved to family records against FoundFamilies when a search
 * has produced entries, and against _currentFamilies otherwise; the web-family check picks its
 * list the same way. LoadSelectedFamilies loads families inside one transaction and then prompts
 * placement of one symbol: either the type chosen in the detail panel or the first symbol of the
 * first family. Selling hides this form and uses Revit's Idling event to show the modeless sell
 * form and later bring this form back. Tree and tool-tab contents are rebuilt from shared fields
 * such as _families, _treeFamilies and the tab panels, and the Leave handlers clear what the Enter
 * handlers refill.
 */
using Tallenex.Revit.AcListView;
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Linq;
using System.Text;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;

using LoadFamily.XMLDataClases;

using Tallenex.Products;
using Tallenex.Products.Licence;
using Tallenex.Mui;
using Tallenex.Gui.Forms;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.SmartBrowser.Applications;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

using Tallenex.Revit.SmartBrowser.DwfxManager;
using Tallenex.Revit.SmartBrowser.LoggerUtilities;
using Tallenex.Revit.SmartBrowser.Tool4RevitManager;
using Tallenex.Revit.SmartBrowser.CgTraderWeb;
using Tallenex.Revit.SmartBrowser.Core;


using Tallenex.Revit.SmartBrowser.Forms;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    /// <summary>
    /// Class for load || search interface
    /// </summary>
    public partial class InternalFamilyLoadAndSearchForm : System.Windows.Forms.Form, F1Help
    {
        #region Implementing private methods

        private void LoadSelectedFamilies()
        {
            exitCode = string.Empty;
            List<oFamily> familiesForLoad = new List<oFamily>();

            if (acListView1.SelectedItems.Count > 0)
            {
                // Each selected item is matched to a family record by its display text and file
                // name. A non-empty FoundFamilies is the list PopulateListViewWithSearchRezults
                // filled the view from, so lookup goes there; otherwise the view shows the tree
                // node's _currentFamilies.
                foreach (AcListViewItem lvi in acListView1.SelectedItems)
                {
                    try
                    {
                        oFamily oFamily = null;
                        // A lookup that throws counts as no match, so that item is skipped and the
                        // other selected items still load.
                        try
                        {
                            if (FoundFamilies == null || (FoundFamilies != null && FoundFamilies.Count == 0))
                            {
                                oFamily = LoadFamily.XMLDataClases.Families.GetSelectedFamily(lvi.Text.ToString(), lvi.FileName, _currentFamilies);
                            }
                            else
                            {
                                oFamily = LoadFamily.XMLDataClases.Families.GetSelectedFamily(lvi.Text.ToString(), lvi.FileName, FoundFamilies);
                            }
                        }
                        catch
                        {
                            oFamily = null;
                        }
                        if (oFamily != null)
                        {
                            familiesForLoad.Add(oFamily);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // With no resolved family nothing starts: no transaction, no progress window, and
            // selectedFamilySymbol keeps its old value.
            if (familiesForLoad != null && familiesForLoad.Count > 0)
            {
                // selectedFamilySymbol is the placement target, reset so that only a symbol found
                // in this run is offered for placement.
                selectedFamilySymbol = null;
                // One transaction, named after the component display name, wraps every load of
                // this call. The per-type SubTransactions below nest inside it, and it is
                // committed only after all families are processed.
                Transaction tr = new Transaction(_commandData.Application.ActiveUIDocument.Document);
                tr.Start(ConfigAppDomain.GetComponentDisplayName());

                // The progress window runs as a marquee, and SetComment updates its text with each
                // family or type as it loads.
                Progress.Show(Localization.GetString("messageLoadingData"), true);
                Progress.ProgressMargue();

                string itemToCheck = string.Empty;
                try
                {
                    // itemToCheck and typeToCheck come from the file in textBoxFileLocation and
                    // the type chosen in comboBoxType, and decide which loaded symbol is placed.
                    // Example: a location of C:\Lib\Desk.rfa with type 1200x600 gives "Desk" and
                    // "1200x600". A path that makes GetFileNameWithoutExtension throw leaves
                    // itemToCheck empty, and an empty value turns the match off.
                    itemToCheck = Path.GetFileNameWithoutExtension(textBoxFileLocation.Text.Trim());
                }
                catch
                {
                    itemToCheck = string.Empty;
                }
                string typeToCheck = string.Empty;
                if (comboBoxType.SelectedItem != null)
                {
                    typeToCheck = comboBoxType.SelectedItem.ToString();
                }

                try
                {
                    // One line per family name is collected for the optional load log. The line is
                    // added before the load is tried, so families that fail to load are listed
                    // too.
                    string familyLoadMessageLines = string.Empty;
                    foreach (oFamily oFamily in familiesForLoad)
                    {
                        if (oFamily != null)
                        {
                            Progress.SetComment(oFamily.oFamilyName);
                            familyLoadMessageLines += (oFamily.oFamilyName + Environment.NewLine);

                            Family loadedFamily = null;
                            // LoadFamily loads the whole family file and returns the new Family
                            // through loadedFamily. The symbol match runs only while
                            // selectedFamilySymbol is still null, so in this branch the first
                            // matching family wins. Here the family name must equal itemToCheck
                            // exactly, without trimming.
                            if (_commandData.Application.ActiveUIDocument.Document.LoadFamily(oFamily.oPath, out loadedFamily))
                            {
                                if (selectedFamilySymbol == null && loadedFamily != null && loadedFamily.Symbols != null && loadedFamily.Symbols.Size > 0 &&
                                    !string.IsNullOrEmpty(itemToCheck) && !string.IsNullOrEmpty(typeToCheck) && loadedFamily.Name.Equals(itemToCheck))
                                {
                                    foreach (FamilySymbol tmpSymbol in loadedFamily.Symbols)
                                    {
                                        if (tmpSymbol != null && tmpSymbol.Name.Equals(typeToCheck))
                                        {
                                            selectedFamilySymbol = tmpSymbol;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // When LoadFamily returns false, each type listed in the family
                                // record is loaded separately with LoadFamilySymbol, each in its
                                // own SubTransaction. A type that fails is rolled back on its own,
                                // while the other types and the outer transaction are kept.
                                for (int i = 0; i < oFamily.Types.Count; i++)
                                {
                                    SubTransaction t = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
                                    t.Start();

                                    Progress.SetComment(oFamily.Types[i].TypeName);
                                    try
                                    {
                                        // Only the type matching itemToCheck and typeToCheck,
                                        // compared after trimming, uses the overload with an out
                                        // symbol, which sets selectedFamilySymbol; every other
                                        // type loads without returning one. Example: a record
                                        // named "Desk " with type "1200x600" matches itemToCheck
                                        // "Desk" once both sides are trimmed.
                                        if (!string.IsNullOrEmpty(itemToCheck) && !string.IsNullOrEmpty(typeToCheck) && oFamily.oFamilyName.Trim().Equals(itemToCheck.Trim()) && oFamily.Types[i].TypeName.Trim().Equals(typeToCheck.Trim()))
                                        {
                                            if (!_commandData.Application.ActiveUIDocument.Document.LoadFamilySymbol(oFamily.oPath, oFamily.Types[i].TypeName, out selectedFamilySymbol))
                                            {
                                                if (t != null && t.GetStatus() == TransactionStatus.Started)
                                                {
                                                    t.RollBack();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (!_commandData.Application.ActiveUIDocument.Document.LoadFamilySymbol(oFamily.oPath, oFamily.Types[i].TypeName))
                                            {
                                                if (t != null && t.GetStatus() == TransactionStatus.Started)
                                                {
                                                    t.RollBack();
                                                }
                                            }
                                        }
                                        // Also reached after a failed load. The status check skips
                                        // Commit when the RollBack above has already ended the
                                        // SubTransaction.
                                        if (t != null && t.GetStatus() == TransactionStatus.Started)
                                        {
                                            t.Commit();
                                        }
                                    }
                                    catch
                                    {
                                        // An exception rolls back only this type's SubTransaction,
                                        // and the loop goes on with the next type.
                                        if (t != null && t.GetStatus() == TransactionStatus.Started)
                                        {
                                            t.RollBack();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Fallback when no detail-panel match was found. The document's Family
                    // elements are searched for one whose trimmed name equals the first family in
                    // the load list, and the first symbol it enumerates is taken. The collector
                    // sees every Family in the document, whether this run loaded it or not.
                    // Example: loading "Desk" then "Chair" with no match places a type of "Desk".
                    if (selectedFamilySymbol == null)
                    {
                        FilteredElementCollector collector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                        collector = collector.OfClass(typeof(Autodesk.Revit.DB.Family)) as FilteredElementCollector;
                        IEnumerable<Element> familyElements = from element in collector
                            where element.Name.Trim().Equals(familiesForLoad[0].oFamilyName)
                            select element;
                        List<Element> families = familyElements.ToList();
                        if (families != null)
                        {
                            foreach (Element fam in families)
                            {
                                Autodesk.Revit.DB.Family familyNew = fam as Autodesk.Revit.DB.Family;
                                if (familyNew != null)
                                {
                                    if (familyNew.Symbols != null && familyNew.Symbols.Size > 0)
                                    {
                                        foreach (FamilySymbol tmpSymbol in familyNew.Symbols)
                                        {
                                            selectedFamilySymbol = tmpSymbol;
                                            break;
                                        }
                                    }
                                }

                                // Stops at the first family element that yielded a symbol.
                                if (selectedFamilySymbol != null)
                                {
                                    break;
                                }
                            }
                        }
                        if (collector != null)
                        {
                            collector.Dispose();
                        }
                    }

                    if (Progress.IsShown)
                    {
                        Progress.Hide();
                    }
                    // Committed before the placement prompt below, so placement starts with this
                    // method's loads already committed.
                    if (tr != null && tr.GetStatus() == TransactionStatus.Started)
                    {
                        tr.Commit();
                    }

                    // A log entry is written only when load logging is switched on in StartUp and
                    // at least one family name was collected.
                    if (StartUp.OnFamilyLoadWriteToLog && !string.IsNullOrWhiteSpace(familyLoadMessageLines))
                    {
                        LoggingUtilities.WriteEntryOfLoadedFamily(familyLoadMessageLines);
                    }
                    
                    // Placement is offered for at most one symbol. Cancelling placement raises
                    // OperationCanceledException, which is ignored. Any other failure is taken to
                    // mean the type cannot be placed with the mouse, and a message says so.
                    if (selectedFamilySymbol != null &&
                        _commandData != null && _commandData.Application != null && _commandData.Application.ActiveUIDocument != null)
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
                            //then wanted element is not placebable by mouse from UI
                            MessageBox.Show(Localization.GetString("messageElementCannotBePlacedByMouse"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }

                    try
                    {
                        if (tr != null)
                        {
                            tr.Dispose();
                        }
                    }
                    catch 
                    {
                    }
                }
                catch
                {
                    // An exception escaping the steps above closes the progress window and rolls
                    // back the transaction, which undoes this call's loads if they were not yet
                    // committed.
                    if (Progress.IsShown)
                    {
                        Progress.Hide();
                    }
                    tr.RollBack();
                }
            }
        }

        /// <summary>
        /// Load single family
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void buttonLoadFamily_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception that escapes LoadSelectedFamilies is swallowed here, so the form
                // stays open.
                LoadSelectedFamilies();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Create Treeview depends on root folder
        /// </summary>
        private void CreateTree(bool update = false)
        {
            // CreateTree and UpdateTree make this same call. The shared helper receives the tree
            // state fields by reference and can reassign them. The update flag is passed through
            // unchanged.
            CommonFunctions.CommonFunctions.UpdateTree(ref _families, XMLFilePath, ref _treeFamilies, ref treeViewFamilies, ref pathIndex, ref _parentNode, _cofiguration, update);
        }

        /// <summary>
        /// Method for Tree update
        /// </summary>
        private void UpdateTree(bool update = false)
        {
            CommonFunctions.CommonFunctions.UpdateTree(ref _families, XMLFilePath, ref _treeFamilies, ref treeViewFamilies, ref pathIndex, ref _parentNode, _cofiguration, update);
            // After the local tree is rebuilt, web families are added again when selling is not
            // hidden and the web checkbox is checked. The last argument is true here, while the
            // checkbox click handler passes false.
            if (!StartUp.HideSell && checkBoxShowCgTrader.Checked)
            {
                CgTraderWeb.Functions.RetrieveWebFamilies(ref _familiesWeb, ref _families, ref webFamiliesRoot, _cofiguration, treeViewFamilies, ref _treeFamilies, checkBoxShowCgTrader, true);
            }
        }

        private void SortTreeWithFamilies()
        {
        }

        /// <summary>
        /// Method for Reorder the Tree
        /// </summary>
        private void ReorderAllChildren()
        {
            // Sorts the descendants of every root. The roots themselves keep their order, and
            // roots without children are skipped.
            if (treeViewFamilies.Nodes != null && treeViewFamilies.Nodes.Count > 0)
            {
                foreach (TreeNode root in treeViewFamilies.Nodes)
                {
                    if (root != null && root.Nodes != null && root.Nodes.Count > 0)
                    {
                        ReorderAllChildren(root);
                    }
                }
            }
        }

        /// <summary>
        /// Method for Reorder the Tree
        /// </summary>
        /// <param name="node">node</param>
        private void ReorderAllChildren(TreeNode node)
        {
            if (node != null && node.Nodes != null && node.Nodes.Count > 0)
            {
                // Children are keyed by their Text. A child whose Text repeats an earlier
                // sibling's is not re-added, so it leaves the tree when Nodes is cleared. Example:
                // children B, A, B become A, B.
                Dictionary<string, TreeNode> tempNodes = new Dictionary<string, TreeNode>();

                foreach (TreeNode childNode in node.Nodes)
                {
                    if (!tempNodes.ContainsKey(childNode.Text))
                    {
                        tempNodes.Add(childNode.Text, childNode);
                    }
                }

                // Orders by key with OrderBy's default string comparison, which follows the
                // current culture.
                tempNodes = tempNodes.OrderBy(k => k.Key).ToDictionary(kv => kv.Key, kv => kv.Value);

                // The nodes are cleared and re-added rather than sorted in place. The TreeNode
                // objects themselves, with their tags and subtrees, are kept.
                node.Nodes.Clear();

                foreach (KeyValuePair<string, TreeNode> keyValue in tempNodes)
                {
                    node.Nodes.Add(keyValue.Value);
                }

                // Recursion descends only after this level is ordered, so the whole subtree ends
                // up sorted level by level.
                foreach (TreeNode child in node.Nodes)
                {
                    if (child != null && child.Nodes != null && child.Nodes.Count > 0)
                    {
                        ReorderAllChildren(child);
                    }
                }
            }
        }


        /// <summary>
        /// Method for populating families list
        /// </summary>
        /// <param name="families">families</param>
        /// <param name="node">node</param>
        private void ViewNodeFamilies(List<LoadFamily.XMLDataClases.oFamily> families, TreeNode node)
        {
            // Walks the subtree depth-first and appends to _currentFamilies the families that
            // _treeFamilies maps to each node, children before their parent. Example: root R with
            // child C adds C's families, then R's. Nothing is cleared here, so anything already in
            // _currentFamilies stays.
            foreach (TreeNode childNode in node.Nodes)
            {
                ViewNodeFamilies(_currentFamilies, childNode);
            }

            if (_treeFamilies.ContainsKey(node))
            {
                foreach (oFamily oFamily in _treeFamilies[node])
                {
                    _currentFamilies.Add(oFamily);
                }
            }
        }

        #endregion

        private void PopulateListViewWithSearchRezults()
        {
            // Refills the list view from FoundFamilies, then runs CheckDetailViewColumns on the
            // refilled list.
            ImageManager.PopulateListView(ref acListView1, FoundFamilies);
            CheckDetailViewColumns();
        }

        /// <summary>
        /// list for advance search fields adding or removing
        /// </summary>
        private void SetAndFilterFields()
        {
            // The second search row applies only when the search type is the parameter-name item.
            // For any other type the row is disabled and its text cleared, so no value stays in
            // the disabled box.
            if (comboBoxSearchType.SelectedItem.ToString() == Localization.GetString("comboBoxItemSearchParameterName"))
            {
                this.comboBoxSearchTypeAnd.Enabled = true;
                this.comboBoxFilterTermAnd.Enabled = true;
                this.textBoxSearchAnd.Enabled = true;
            }
            else
            {
                this.comboBoxSearchTypeAnd.Enabled = false;
                this.comboBoxFilterTermAnd.Enabled = false;
                this.textBoxSearchAnd.Clear();
                this.textBoxSearchAnd.Enabled = false;
            }
        }

        private void EditFamily()
        {
            exitCode = string.Empty;
            // Opens selectedFamily's file as the active Revit document for editing. An error is
            // shown with the Edit button's text as the caption. Without a selected family or
            // command data nothing happens.
            if (selectedFamily != null && _commandData != null && _commandData.Application != null)
            {
                try
                {
                    _commandData.Application.OpenAndActivateDocument(selectedFamily.oPath);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, buttonEditFamily.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private static void OpenFamily(object stateInfo)
        {
            // Starts the path passed in stateInfo through the shell, which opens it with the
            // program associated with its extension. The object parameter matches the thread-pool
            // WaitCallback signature.
            Process.Start((string)stateInfo);
        }

         /// <summary>
        /// Removing Directory branch from tree
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void menuItemDeleteDirectoryFromXML_Click(object sender, System.EventArgs e)
        {
            // Clears every view of the current selection first: the family list, the location
            // text, the search results, the type list and the parameter grid.
            if (_currentFamilies != null)
            {
                _currentFamilies.Clear();
            }
            if (acListView1.Items != null && acListView1.Items.Count > 0)
            {
                acListView1.Items.Clear();
            }
            if (textBoxFileLocation.Text.Length > 0)
            {
                textBoxFileLocation.Text = string.Empty;
            }
            if (FoundFamilies != null)
            {
                FoundFamilies.Clear();
            }
            comboBoxType.Items.Clear();
            textBoxFileLocation.Clear(); ;
            dataGridViewParameters.DataSource = null;
            // Removes every family whose folder path starts or ends with the selected node's text,
            // plus every web family. Example: with oFolderParentName "Furniture\Chairs", selecting
            // "Chairs" matches the last segment and selecting "Furniture" matches the first. After
            // each removal i is set to -1, and the loop's i++ restarts the scan at index 0.
            for (int i = 0; i < _families.OFamily.Count; i++) 
            {
                oFamily tempFmly = _families.OFamily[i];
                string[] parentsFolderArr = tempFmly.oFolderParentName.Split('\\');

                if (parentsFolderArr[parentsFolderArr.Length - 1].Equals(treeViewFamilies.SelectedNode.Text) || parentsFolderArr[0].Equals(treeViewFamilies.SelectedNode.Text) || tempFmly.fromWeb == true)
                {
                    _families.OFamily.RemoveAt(i);
                    i = -1;
                }
            }
            // The tree maps and nodes are emptied, the reduced list is written back to the XML
            // file, and the tree is rebuilt from it. Web families are left out of the saved list,
            // and UpdateTree adds them again if the web option is on.
            _treeFamilies.Clear();
            treeViewFamilies.Nodes.Clear();
            ApplicationData.SerializeXmlWithPath(_families, XMLFilePath);
            UpdateTree(true);
        }

        private void cmTree_Opened(object sender, EventArgs e)
        {
            // Menu state is set from the selected node each time the menu opens. With no node
            // selected, the items keep their previous state.
            if (treeViewFamilies.SelectedNode != null)
            {
                // The tree modify actions are offered only for local data with _pro set, and only
                // while the list holds no web family.
                if (_fromLocal && _pro)
                {
                    if (menuItemModifyFamiliesTree != null)
                    {
                        menuItemModifyFamiliesTree.Enabled = !CheckForFamilyFromWebInListView();
                    }
                    if (menuItemAddFamiliesForModifyTree != null)
                    {
                        menuItemAddFamiliesForModifyTree.Enabled = !CheckForFamilyFromWebInListView();
                    }
                }
                // Deleting a branch is allowed only on folder nodes, recognised by a Tag starting
                // with "mlFolder". It is never allowed on the root families node, while the list
                // holds a web family, or in family reload mode.
                if (treeViewFamilies.SelectedNode.Tag != null && treeViewFamilies.SelectedNode.Tag.ToString().StartsWith("mlFolder") && !treeViewFamilies.SelectedNode.Text.Equals(GlobalParameters.treeRootFamilies)
                    )
                {
                    menuItemDeleteDirectoryFromXMLToolStripMenuItem.Enabled = !CheckForFamilyFromWebInListView();
                    if (FamilyReloadMode)
                    {
                        menuItemDeleteDirectoryFromXMLToolStripMenuItem.Enabled = false;
                    }
                }
                else
                {
                    menuItemDeleteDirectoryFromXMLToolStripMenuItem.Enabled = false;
                }

                #region API module


                // Data not loaded locally can never be deleted from the XML, whatever the checks
                // above decided.
                if (!_fromLocal && menuItemDeleteDirectoryFromXMLToolStripMenuItem != null)
                {
                    menuItemDeleteDirectoryFromXMLToolStripMenuItem.Enabled = false;
                }

                #endregion
            }
        }

        private void dataGridViewParameters_Sorted(object sender, EventArgs e)
        {
            // The instance-parameter coloring is applied again after each sort of the grid, using
            // the current reload-mode flag.
            CommonFunctions.CommonFunctions.ColorInstanceParameters(dataGridViewParameters, FamilyReloadMode);
        }

        private void acListView1_SelectionChanged(object sender, EventArgs e)
        {
            ListItemSelectedIndexChanged();
        }

        private void InitializeItemDrag()
        {
            // Dragging loads the selection through LoadSelectedFamilies, which ends in the
            // placement prompt. An empty selection does nothing.
            if (acListView1.SelectedItems != null && acListView1.SelectedItems.Count > 0)
            {
                LoadSelectedFamilies();
            }
        }

        private void acListView1_ItemDrag(object sender, Tallenex.Revit.AcListView.ItemDragEventArgs e)
        {
            // A drag counts only once the cursor has left the form's bounds. If the DWF viewer
            // window is visible, the window held in hWnd is hidden first.
            if (OutsideOfForm())
            {
                if (DwfxExternalFormManager.CheckForDwfViewerProcesVisible())
                {
                    ShowWindow(hWnd, SW_HIDE);
                }
                InitializeItemDrag();
            }
        }

        /// <summary>
        /// Checks whether the mouse cursor is outside of the form
        /// </summary>
        /// <returns></returns>
        public bool OutsideOfForm()
        {
            // Compares the screen cursor position with the form's Location and size, counting the
            // edges as inside. Example: a form at (100,100) sized 400 by 300 spans x 100 to 500,
            // so x 500 is inside and x 501 is outside. Any exception gives false.
            bool retValue = false;
            try
            {
                if (!(Control.MousePosition.X >= this.Location.X &&
                    Control.MousePosition.X <= (this.Location.X + this.Width) &&
                    Control.MousePosition.Y >= this.Location.Y &&
                    Control.MousePosition.Y <= (this.Location.Y + this.Height)))
                {
                    retValue = true;
                }
            }
            catch 
            {
                retValue = false;
            }

            return retValue;
        }

        private void checkBoxShowCgTrader_Click(object sender, EventArgs e)
        {
            // The progress window covers both branches. Checking fetches the web families into the
            // tree. Unchecking removes the web root node, drops _familiesWeb and removes every
            // family marked fromWeb from _families.
            Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
            if (checkBoxShowCgTrader.Checked)
            {
                RetrieveWebFamilies();
            }
            else
            {
                // Clean-up runs only when the web root node is in the tree; otherwise unchecking
                // leaves the data as it is.
                if (treeViewFamilies.Nodes.Contains(webFamiliesRoot))
                {
                    treeViewFamilies.Nodes.Remove(webFamiliesRoot);
                    try
                    {
                        if (_familiesWeb != null)
                        {
                            _familiesWeb = null;
                        }
                        if (_families != null && _families.OFamily != null && _families.OFamily.Count > 0)
                        {
                            _families.OFamily.RemoveAll(item => item.fromWeb);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            Progress.Hide(true);
        }

        private void RetrieveWebFamilies()
        {
            Functions.RetrieveWebFamilies(ref _familiesWeb, ref _families, ref webFamiliesRoot, _cofiguration, treeViewFamilies, ref _treeFamilies, checkBoxShowCgTrader, false);
        }

        /// <summary>
        /// Sells family
        /// </summary>
        private void SellItems()
        {
            try
            {
                // Selling needs an active Revit document; without one nothing happens and no
                // message is shown. Any exception in the whole method is swallowed.
                if (_commandData != null && _commandData.Application != null && _commandData.Application.ActiveUIDocument != null && _commandData.Application.ActiveUIDocument.Document != null)
                {
                    if (DwfxExternalFormManager.CheckForDwfViewerProcesVisible())
                    {
                        ShowWindow(hWnd, SW_HIDE);
                    }

                    // familiesForSale is rebuilt from the selection with the same lookup rule used
                    // for loading. OpenFamilyWithWait reads it by index.
                    familiesForSale = new List<oFamily>();

                    if (acListView1.SelectedItems.Count > 0)
                    {
                        foreach (AcListViewItem lvi in acListView1.SelectedItems)
                        {
                            try
                            {
                                oFamily oFamily = null;
                                try
                                {
                                    if (FoundFamilies == null || (FoundFamilies != null && FoundFamilies.Count == 0))
                                    {
                                        oFamily = LoadFamily.XMLDataClases.Families.GetSelectedFamily(lvi.Text.ToString(), lvi.FileName, _currentFamilies);
                                    }
                                    else
                                    {
                                        oFamily = LoadFamily.XMLDataClases.Families.GetSelectedFamily(lvi.Text.ToString(), lvi.FileName, FoundFamilies);
                                    }
                                }
                                catch
                                {
                                    oFamily = null;
                                }
                                if (oFamily != null)
                                {
                                    familiesForSale.Add(oFamily);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    if (familiesForSale != null && familiesForSale.Count > 0)
                    {
                        foreach (oFamily oFamily in familiesForSale)
                        {
                            // A family gets a DWFX export when it has no DWFX path or that file is
                            // missing. Its family file is then opened as the active document.
                            if (string.IsNullOrEmpty(oFamily.oPathDWFX) || (!string.IsNullOrEmpty(oFamily.oPathDWFX) && !File.Exists(oFamily.oPathDWFX)))
                            {
                                CommonFunctions.CommonFunctions.ExportDWFXFileForFamily(oFamily, _commandData);
                            }
                            _commandData.Application.OpenAndActivateDocument(oFamily.oPath);
                        }

                        // The sell form is not shown here. The Idling handler shows it on Revit's
                        // next idle cycle, CanShowForm marks that it is still pending, and this
                        // form stays hidden until the handler brings it back. OnModelessStart
                        // pairs with the OnModelessEnd call in that handler.
                        _commandData.Application.Idling += new EventHandler<IdlingEventArgs>(app_Idling1);
                        Core.Core.OnModelessStart("SmartBrowserSell");
                        sellForm = new SellForm(familiesForSale, _commandData);
                        winWrap = new FormWrapper();
                        CanShowForm = true;
                        this.Hide();
                    }
                    else
                    {
                        // With no resolvable selection, a message is shown instead.
                        MessageBox.Show(Localization.GetString("message000"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Idle event handler for modeless SellForm displaying
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">IdlingEventArgs</param>
        private void app_Idling1(object sender, IdlingEventArgs e)
        {
            // Runs on each Idling event while subscribed, and acts only when the sell form exists
            // and is not visible. On the first pass CanShowForm is true, so it is cleared and the
            // form is shown. Once the sell form is no longer visible, CanShowForm is false, so the
            // handler releases the form, unsubscribes, ends the modeless session and shows this
            // form again.
            if (sellForm != null && !sellForm.Visible)
            {
                if (CanShowForm)
                {
                    CanShowForm = false;
                    sellForm.Show(new FormWrapper());
                }
                else
                {
                    sellForm = null;
                    // Unsubscribing with a new delegate instance works because delegates compare
                    // equal by target and method.
                    _commandData.Application.Idling -= new EventHandler<IdlingEventArgs>(app_Idling1);
                    Core.Core.OnModelessEnd("SmartBrowserSell");
                    Show();
                }
                // Processes pending window messages before control returns to Revit.
                System.Windows.Forms.Application.DoEvents();
            }
        }

        private static void OpenFamilyWithWait(object stateInfo)
        {
            // stateInfo carries an index into familiesForSale. The family file is started through
            // the shell, and resetEvents[0] is signalled afterwards, so code waiting on that event
            // continues once the start call returns.
            int familyIndex = (int)stateInfo;
            Process.Start(familiesForSale[familyIndex].oPath);
            resetEvents[0].Set();
        }

        /// <summary>
        /// Fill tools 4 revit from web
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void tabPageEvbeVik_Enter(object sender, EventArgs e)
        {
            // The panel is filled only when it is empty. The Leave handler empties it, so each
            // visit to the tab fetches the products again.
            if (flowLayoutPanelForToolsAdds.Controls.Count == 0)
            {
                EvbeVikItemManager.FillEvbeVikProducts(ref flowLayoutPanelForToolsAdds, ref comboBoxCategories, ref allToolsExtentions);
            }
        }

        /// <summary>
        /// Clean tools 4 revit from web
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void tabPageEvbeVik_Leave(object sender, EventArgs e)
        {
            if (flowLayoutPanelForToolsAdds.Controls.Count > 0)
            {
                try
                {
                    if (allToolsExtentions != null)
                    {
                        // Clears the cached product list, the category combo and the panel, which
                        // makes the next Enter refill them. Errors during clean-up are ignored.
                        allToolsExtentions.Clear();
                    }
                    if (comboBoxCategories != null && comboBoxCategories.Items != null && comboBoxCategories.Items.Count > 0)
                    {
                        comboBoxCategories.Items.Clear();
                    }
                    if (flowLayoutPanelForToolsAdds != null && flowLayoutPanelForToolsAdds.Controls != null && flowLayoutPanelForToolsAdds.Controls.Count > 0)
                    {
                        flowLayoutPanelForToolsAdds.Controls.Clear();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Fill tools 4 revit from web
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void tabPageBIMSolutions_Enter(object sender, EventArgs e)
        {
            // Same lazy fill as the EvbeVik tab, for the BIM panel.
            if (flowLayoutPanelForBIMToolsAdds.Controls.Count == 0)
            {
                EvbeVikItemManager.FillBIMEvbeVikProducts(ref flowLayoutPanelForBIMToolsAdds, ref comboBoxBIMCategories, ref allToolsBimExtentions);
            }
        }

        /// <summary>
        /// Clean tools 4 revit from web
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void tabPageBIMSolutions_Leave(object sender, EventArgs e)
        {
            if (flowLayoutPanelForBIMToolsAdds.Controls.Count > 0)
            {
                try
                {
                    // Mirrors the other tab's Leave handler: the BIM product list, category combo
                    // and panel are cleared so the next Enter refills them.
                    if (allToolsBimExtentions != null)
                    {
                        allToolsBimExtentions.Clear();
                    }
                    if (comboBoxBIMCategories != null && comboBoxBIMCategories.Items != null && comboBoxBIMCategories.Items.Count > 0)
                    {
                        comboBoxBIMCategories.Items.Clear();
                    }
                    if (flowLayoutPanelForBIMToolsAdds != null && flowLayoutPanelForBIMToolsAdds.Controls != null && flowLayoutPanelForBIMToolsAdds.Controls.Count > 0)
                    {
                        flowLayoutPanelForBIMToolsAdds.Controls.Clear();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Chande category type
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void comboBoxCategories_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Refilters the panel to the chosen category, using the product list cached on
                // Enter. With no item selected, ToString throws, and the ignored exception leaves
                // the panel unchanged.
                EvbeVikItemManager.FillFlowLayoutPanelByCategory(ref flowLayoutPanelForToolsAdds, comboBoxCategories.SelectedItem.ToString(), allToolsExtentions);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chande category type
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void comboBoxBIMCategories_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same filtering for the BIM panel, using allToolsBimExtentions.
                EvbeVikItemManager.FillFlowLayoutPanelByCategory(ref flowLayoutPanelForBIMToolsAdds, comboBoxBIMCategories.SelectedItem.ToString(), allToolsBimExtentions);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens help on image clik
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            ConfigAppDomain.ShowHelp();
        }

        /// <summary>
        /// Edit family in Revit
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void menuItemEditFamily_Click(object sender, EventArgs e)
        {
            EditFamily();
        }

        /// <summary>
        /// Edit family in Revit
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void buttonEditFamily_Click(object sender, EventArgs e)
        {
            EditFamily();
        }

        private void menuItemPreview3D_Click(object sender, EventArgs e)
        {
            InvokeShowDWF();
        }

        private void buttonPreview3d_Click(object sender, EventArgs e)
        {
            InvokeShowDWF();
        }

        /// <summary>
        /// Sell the family
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void buttonSell_ClickButtonArea(object Sender, System.Windows.Forms.MouseEventArgs e)
        {
            SellItems();
        }

        /// <summary>
        /// Sell the family
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void menuItemSellOrShareIt_Click(object sender, EventArgs e)
        {
            SellItems();
        }

        /// <summary>
        /// Post the  button click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void buttonBuy_ClickButtonArea(object Sender, System.Windows.Forms.MouseEventArgs e)
        {
            BuyItem();
        }

        /// <summary>
        /// Post the  context menu item click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void menuItemBuyIt_Click(object sender, EventArgs e)
        {
            BuyItem();
        }

        /// <summary>
        /// Open link for buy family
        /// </summary>
        private void BuyItem()
        {
            // Only web families with a non-empty WEBID react, and WEBID itself is handed to the
            // link launcher as the link. Local families do nothing.
            if (selectedFamily != null && selectedFamily.fromWeb && !string.IsNullOrEmpty(selectedFamily.WEBID))
            {
                Tallenex.Gui.Controls.HttpLinkLauncher.OpenLink(selectedFamily.WEBID);
            }
        }

        /// <summary>
        /// About seller form
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void buttonAboutSeller_Click(object sender, EventArgs e)
        {
            // Both seller handlers check selectedFamily because ShowSellerForm reads its fields
            // without a null check.
            if (selectedFamily != null)
            {
                ShowSellerForm();
            }
        }

        /// <summary>
        /// About seller form
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void menuItemAboutSeller_Click(object sender, EventArgs e)
        {
            if (selectedFamily != null)
            {
                ShowSellerForm();
            }
        }

        /// <summary>
        /// Show seller info
        /// </summary>
        private void ShowSellerForm()
        {
            // Shows the seller's name, profile link, products link and status from the selected
            // family in a modal dialog, and this form waits until the dialog closes.
            SellerInformation sellInfo = new SellerInformation(selectedFamily.oUserName, selectedFamily.oUserProfileUrl, selectedFamily.oUserProductsUrl, selectedFamily.oUserStatus);
            sellInfo.ShowDialog();
        }

        private void cmFiles_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // In Details view the thumbnails item is disabled; in any other view the details item
            // is disabled. The list item stays enabled in both.
            if (acListView1.View == Tallenex.Revit.AcListView.View.Details)
            {
                menuItemViewList.Enabled = true;
                menuItemDetails.Enabled = true;
                menuItemViewThumbnails.Enabled = false;
            }
            else
            {
                menuItemViewList.Enabled = true;
                menuItemDetails.Enabled = false;
                menuItemViewThumbnails.Enabled = true;
            }

            // Sort-by is offered only while the list holds a web family. When something is
            // selected, the modify items take the opposite state; otherwise they are disabled.
            menuItemSortBy.Enabled = CheckForFamilyFromWebInListView();
            if (_fromLocal && _pro && menuItemModifyFamilies != null)
            {
                if (acListView1.SelectedItems != null && acListView1.SelectedItems.Count > 0)
                {
                    menuItemModifyFamilies.Enabled = !menuItemSortBy.Enabled;
                    menuItemAddFamiliesForModify.Enabled = !menuItemSortBy.Enabled;
                }
                else
                {
                    menuItemModifyFamilies.Enabled = false;
                    menuItemAddFamiliesForModify.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Check for item is it from Web
        /// </summary>
        /// <returns></returns>
        private bool CheckForFamilyFromWebInListView()
        {
            try 
            {
                oFamily currOFamily = null;

                // Uses the same list rule as loading: FoundFamilies if it has entries, otherwise
                // _currentFamilies. Returns true when GetFamilyFromWeb finds a family there; a
                // null result or any exception gives false.
                if (FoundFamilies == null || (FoundFamilies != null && FoundFamilies.Count == 0))
                {
                    currOFamily = Functions.GetFamilyFromWeb(_currentFamilies);
                }
                else
                {
                    currOFamily = Functions.GetFamilyFromWeb(FoundFamilies);
                }

                if (currOFamily == null)
                {
                    return false;
                }
                currOFamily = null;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sort items by price
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItemSortByPrice_Click(object sender, EventArgs e)
        {
            ImageManager.SortListViewByPrice(ref acListView1, FoundFamilies, _currentFamilies, true);
        }

        private void menuItemLowestPrice_Click(object sender, EventArgs e)
        {
            ImageManager.SortListViewByPrice(ref acListView1, FoundFamilies, _currentFamilies, true);
        }

        private void menuItemHighestPrice_Click(object sender, EventArgs e)
        {
            // The lowest-price item passes true and the highest-price item passes false as the
            // direction flag.
            ImageManager.SortListViewByPrice(ref acListView1, FoundFamilies, _currentFamilies, false);
        }

        private void acListView1_ColumnClick(object sender, Tallenex.Revit.AcListView.ColumnClickEventArgs e)
        {
            // Only the Price column sorts. The current growingPrice value is used and then
            // flipped, so successive clicks alternate direction. Example: while growingPrice is
            // true the click sorts as the lowest-price item does, and the next click passes false.
            if (e.Column.Text.Equals("Price"))
            {
                ImageManager.SortListViewByPrice(ref acListView1, FoundFamilies, _currentFamilies, growingPrice);
                growingPrice = !growingPrice;
            }
        }
    }
}
