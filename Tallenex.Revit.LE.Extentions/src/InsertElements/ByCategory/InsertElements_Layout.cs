/*
 * Builds the family-type side of the insert-elements UI: an empty dialog shell, plus a browser
 * that lists family types and shows a preview of the selected one. On its generic button, that
 * browser runs the insert rules for each selected type against elements picked in a second
 * browser. The expected call order is InitControls, then InitData, then SetData. InitControls
 * creates the preview control and hooks the grid events. InitData creates the
 * FamilySymbolController, stores it in both controller fields and calls Init to build and show the
 * table. SetData links the related-elements browser and hides unused controls. GenericButton_Click
 * depends on all three having run, and SetRowData relies on the table and controller that Init and
 * InitData leave behind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory
{
    public partial class InsertElements_Layout : System.Windows.Forms.Form
    {
        public InsertElements_Layout()
        {
            InitializeComponent();
        }
        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
        }


    }

    /// <summary>
    /// Grid of family types whose rows carry an ElementInfoCS in the AGAElementHid column; it reads
    /// the target elements from a separate browser held in _elementBrowser4RelatedElements.
    /// </summary>
    public class ElementBrowser4Symbols : ElementBrowserModify2
    {
        /// <summary>
        /// Set only by SetData; GenericButton_Click reads its selection, so it stays null until
        /// SetData gets past the category lookup.
        /// </summary>
        private ElementBrowserModify2 _elementBrowser4RelatedElements;

        /// <summary>
        /// Holds the same instance as the inherited controler after InitData; SetData and
        /// SetRowData use it, so both need InitData to have run first.
        /// </summary>
        public FamilySymbolController controler4FamilySymbol;
        /// <summary>
        /// Created in InitControls; before that it is null, which makes InitData throw and the
        /// preview handler fail silently.
        /// </summary>
        private FamilySymbolManagementControl familySymbolManagementControl1;


        /// <summary>
        /// The configure event handler.
        /// </summary>
        protected override void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            // Narrows the grid to rows whose AGAElementHid cell is one of the elements already
            // chosen; with no such elements, the handler does nothing.
            if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
            {
                // Any failure while filtering, such as a row whose cell is not an ElementInfoCS
                // and so fails the cast, is discarded without a message.
                try
                {
                    bidBrowser.FilterRows(new BidBrowserModify2.ShowRow<object>(row =>
                        selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)row)["AGAElementHid"])));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// this is the UI for the family browser alone. does not use the floaring ui
        /// </summary>
        public void InitControls()
        {
            // Builds the preview control by hand and places it in cell (0,0) of the browser's
            // tableLayoutPanel1.
            familySymbolManagementControl1 = new FamilySymbolManagementControl();
            this.familySymbolManagementControl1.Location = new System.Drawing.Point(0, 0);
            this.familySymbolManagementControl1.Name = "familySymbolManagementControl1";
            this.familySymbolManagementControl1.Size = new System.Drawing.Size(104, 187);
            this.familySymbolManagementControl1.TabIndex = 0;
            this.bidBrowser.tableLayoutPanel1.Controls.Add(this.familySymbolManagementControl1, 0, 0);

            // These handlers are attached on each call, so calling InitControls twice makes every
            // selection change and double click run its handler twice.
            this.bidBrowser.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            this.bidBrowser.dataGridView.DoubleClick += new System.EventHandler(this.dataGridView_DoubleClick);
            

        }

        /// <summary>
        /// when a user slects a family symbol from the grid view
        /// this event grabs that value and updates the preview image accordingly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void dataGridView_SelectionChanged(object sender, System.EventArgs args)
        {
         
            // Every failure, including a null CurrentCell when the selection is cleared, is
            // swallowed and leaves the previous image in place.
            try
            {
                
                System.Windows.Forms.DataGridView dataGridView = sender as System.Windows.Forms.DataGridView;

                if (dataGridView != null)
                {
                    // Uses the row of the current cell, not SelectedRows, so with several rows
                    // selected the preview follows the focused row.
                    DataGridViewRow currentRow = dataGridView.CurrentCell.OwningRow;
                    ElementInfoCS elementInfoCS = currentRow.Cells[GlobalConstantsBid.BidBrowserField_AGAElementHid].Value as ElementInfoCS;
                    ElementType elementType = elementInfoCS.Element as ElementType;

                    // Only ElementType elements have a preview here; for any other element the
                    // picture box keeps the image it already showed.
                    if (elementType != null)
                    {

                        Bitmap bitmap = elementType.GetPreviewImage(new Size(88, 88));

                        familySymbolManagementControl1.pictureBoxPicture.Image = bitmap;
                    }
                }
               
            }
            catch
            {

            }
            
        }

        /// <summary>
        /// event handler for double clicks on the grid view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void dataGridView_DoubleClick(object sender, System.EventArgs args)
        {
            
            try
            {

                // The handler acts only when the sender is a DataGridView; any exception is logged
                // through DebugUtilities and not shown to the user.
                System.Windows.Forms.DataGridView dataGridView = sender as System.Windows.Forms.DataGridView;

                if (dataGridView != null)
                {
                    DataGridViewCell currentCell = dataGridView.CurrentCell;

                    if (currentCell.OwningColumn.Name == FamilySymbolController.InsertRule_ParameterName)
                    {
                    }


                }

            }
            catch(Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            
        }
        /// <summary>
        /// Every family type selected in this grid is paired with the full list of elements
        /// selected in the related browser, and RulesMain applies that type's rules to them.
        /// </summary>
        public override void GenericButton_Click(object sender, EventArgs e)
        {
            
            try
            {

                // get selected elements from related element browser
                System.Collections.Generic.List<ElementInfoCS> relatedElements = _elementBrowser4RelatedElements.GetSelectedElementInfoCSList(true);
                // The related browser is read with the true argument, and this grid's own
                // selection without it; an empty or null related list stops here with a warning
                // before any insertion starts.
                if (relatedElements == null || relatedElements.Count <= 0)
                {
                    MessageBoxUtilities.ShowMessage("messageNoRelatedElements", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }


                // get selected elements from this form
                System.Collections.Generic.List<ElementInfoCS> hostElement = GetSelectedElementInfoCSList(); // do not return clones
                if (hostElement != null && hostElement.Count > 0)
                {
                    // call rulse manager
                    foreach (ElementInfoCS symbolElement in hostElement)
                    {
                        // A new RulesMain is built per family type, each given the same
                        // relatedElements list; for example, 3 selected types and 5 related
                        // elements give 3 InsertElements calls, each over all 5.
                        Rules.RulesMain rulesMain = new ByCategory.Rules.RulesMain(symbolElement, relatedElements);
                        bool success = rulesMain.InsertElements();

                        // The first failed insertion ends the loop: later types are not processed,
                        // and whatever earlier types inserted stays in place.
                        if (!success)
                            break;
                        
                    }

                }
                else
                {
                    // Reached when no family type is selected in this grid.
                    MessageBoxUtilities.ShowMessage("messageNoRules", System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                              
            }
            catch (Exception ex)
            {
                // A null _elementBrowser4RelatedElements, meaning SetData has not linked a
                // browser, ends up here and is only logged.
                DebugUtilities.WriteLine(" aaaa  ", ex);

            }
            
            
            
            


        }


        /// <summary>
        /// Initializes the form.
        /// </summary>
        /// <param name="allDocuments">The all documents.</param>
        /// <param name="elements">The elements.</param>
        /// <param name="selectedElements">The selected elements.</param>
        /// <param name="categoryIds">The category ids.</param>
        public override bool Init(ExternalCommandData commandData, List<Document> allDocuments, System.Collections.Generic.List<ElementInfoCS> elements, System.Collections.Generic.HashSet<ElementInfoCS> selectedElements,
            HashSet<int> categoryIds, bool temp, ref string selectedCategory, bool useModlessBem = false)
        {

            // Resets the per-call state, so a second Init starts from an empty category list,
            // empty parameter maps and no hidden columns; the element list and documents are kept
            // by reference, not copied.
            _selectedCategories = new System.Collections.Generic.List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;

            this.commandData = commandData;
            this.selectedElements = selectedElements;
            allParameters = new System.Collections.Generic.Dictionary<string, ParameterInfo>();
            hiddenColumns = new System.Collections.Generic.HashSet<string>();
            // allParameters was created empty one line above, so commonParameters also starts
            // empty; BuildTable fills both through ref.
            commonParameters = new System.Collections.Generic.Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new System.Collections.Generic.Dictionary<string, ParameterInfo>();

            ElementsToDataTable4Symbols elementsToDataTable4Symbols = new ElementsToDataTable4Symbols(false);

            // Close the progress dialog if it is opened
            if (Gui.Forms.Progress.IsShown)
                Gui.Forms.Progress.Hide();

            // Determine selected cateogry if there is one and only one category selected
            if (categoryIds != null && categoryIds.Count == 1)
            {
                int categoryId = categoryIds.FirstOrDefault();

                List<Category> selectedCategories = new List<Category>();
                selectedCategories.Add(commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item((BuiltInCategory)categoryId));

            }


            // The cast needs controler to be a BidBrowserControler already; InitData assigns the
            // FamilySymbolController before calling this method, and a controler of another type
            // would throw here.
            bidBrowser._controler = (BidBrowserControler)this.controler;

            bidBrowser.GetSelectedGroups();
            // A null result means no saved column list was found; the default columns are then
            // built and saved at once, so the next Init loads them instead of rebuilding.
            SelectedParametersInfoList = LoadSelectedParameters();
            if (SelectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(SelectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                SelectedParametersInfoList = DefaultColumnsInitialization(SelectedParametersInfoList);
                SaveSelectedParameters(SelectedParametersInfoList);
                selectedParameters = new List<string>(SelectedParametersInfoList.Select(x => x.Name));
            }
            AddSpecialColumns();

            _dataTable = elementsToDataTable4Symbols.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters,
                allDocuments, false, true, ref groupingParameters);
            // A null table makes Init return false before the grid, its handlers or the element
            // manager are touched, which tells the caller that the browser was not filled.
            if (_dataTable == null)
                return false;

            bidBrowser.Init(commandData, _dataTable, selectedParameters, (BidBrowserControler)this.controler, elements, allDocuments);
            bidBrowser.AfterConfigure += new System.EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);
            // Calls the tree's AfterSelect handler directly with the first node, which needs the
            // tree to hold at least one node after bidBrowser.Init.
            System.Windows.Forms.TreeViewEventArgs selectNodeEvent = new System.Windows.Forms.TreeViewEventArgs(bidBrowser.treeView.Nodes[0]);
            bidBrowser.treeView_AfterSelect(null, selectNodeEvent);

            // The element manager is created once and kept across calls; when _bem already exists,
            // it is reused and GenerateElementSelectionFunction is not called again.
            if (_bem == null)
            {
                if (!useModlessBem)
                {
                    _bem = new BidBrowserElementManagerModify2(bidBrowser, "AGAElementHid", commandData, pnDynamicSection);
                }

                _bem.GenerateElementSelectionFunction();
            }

            return true;
        }


        /// <summary>
        /// used to populate the browser alone, not the mini ui.
        /// /// </summary>
        /// <param name="commandData"></param>
        public void InitData(ExternalCommandData commandData)
        {
            // Must follow InitControls, because familySymbolManagementControl1 is created there
            // and used on the next line.
            this.commandData = commandData;

            familySymbolManagementControl1.Init(commandData, this); // initialize family symbol board

            // Initialize the rules configuration
            FamilySymbolController controler4Sym = new FamilySymbolController();
            // The same controller goes into the inherited controler field, which Init casts to
            // BidBrowserControler, and into controler4FamilySymbol, which SetData and SetRowData
            // use.
            controler = controler4Sym;
            controler4FamilySymbol = controler4Sym;

            String filePath = "";
            string filterFilePath = null;

            // filePath and filterFilePath are filled by reference; the returned file name is used
            // with a grouping_ prefix for the aggregated groups and the controller's Init, and
            // without it as the rules configuration name.
            string graupingSelectedParameterXmlFileName = controler4Sym.GetCategorySelectedParameterXmlFile(null, null, ref filePath, ref filterFilePath, null, null);
            controler4Sym.GetAgregattedGroups(graupingSelectedParameterXmlFileName, false, controler4Sym, "grouping_");
            controler4Sym.Init("grouping_" + graupingSelectedParameterXmlFileName, graupingSelectedParameterXmlFileName);

            Common.Controls.DataSerializations.ElementFilter filter;
            ElementFilterSelected filterSelected;
            controler4Sym.GetFilter(out filter, out filterSelected);

            string rulesConfigFileName = graupingSelectedParameterXmlFileName;
            Init(rulesConfigFileName);

            // remove control now in ModelBrowser
            bidBrowser.TreeAfterSelect -= new System.EventHandler(bidBrowser_TreeAfterSelect);

            // display all elements of project
            List<Document> allDocuments = new List<Document>();
            allDocuments.Add(commandData.Application.ActiveUIDocument.Document);
            // The element list starts empty and categoryIds is null, so Init skips the
            // single-category lookup; filePath is passed as the selectedCategory ref argument.
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<int> categoryIds = null;
            Init(commandData, allDocuments, elements, this.selectedElements, categoryIds, true, ref filePath, false);

        }
        /// <summary>
        /// sets the element browser that holds the related elements that will recieve host
        /// this is used to empty out the un used controls in the family sybmols ui panel
        /// </summary>
        /// <param name="elementBrowser4RelatedElements"></param>
        public void SetData(ElementBrowserModify2 elementBrowser4RelatedElements)
        {
            try
            {
                // The lookup runs before the field is assigned, so if it throws,
                // _elementBrowser4RelatedElements keeps its old value and GenericButton_Click may
                // still find no related browser.
                Dictionary<int, Autodesk.Revit.DB.Category> categoryDictionary = elementBrowser4RelatedElements.GetAllElementsCategories();
                _elementBrowser4RelatedElements = elementBrowser4RelatedElements;
                // RelatedCategory is set only when the related elements span exactly one category;
                // with none or several, it is left unchanged.
                if (categoryDictionary != null && categoryDictionary.Count == 1)
                {
                    controler4FamilySymbol.RelatedCategory = categoryDictionary.FirstOrDefault().Value;
                }
                ;
                // An exception on any of the following steps, such as a missing insert-rule column
                // at the width line, skips the steps after it and is only logged.
                this.pnDynamicSection123.Visible = false;
                this.bidBrowser.treeView.Visible = false;
                this.bidBrowser.tableLayoutPanelGrouping.Visible = false;
                this.bidBrowser.dataGridView.ContextMenuStrip = null;
                this.bidBrowser.buttonExport2Excel.Visible = false;
                this.bidBrowser.buttonDrawTable.Visible = false;
                this.bidBrowser.btGeneric1.Visible = false;
                this.bidBrowser.dataGridView.Columns[FamilySymbolController.InsertRule_ParameterName].Width = 350;
                this.bidBrowser.btGeneric.Text = Mui.Localization.GetString("buttonInsert2Model");

            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }
            

        }
   

        /// <summary>
        /// to add the rule and the corresponding parameters to table of elements that will be static referenced
        /// to insert elements as model in place
        /// </summary>
        public System.Data.DataRow SetRowData(System.Data.DataRow row)
        {
            try
            {
                // NewRow gives a row with this grid's schema but does not add it to _dataTable;
                // the caller gets it back detached.
                System.Data.DataRow tmpRow = _dataTable.NewRow();
                
                ElementInfoCS elementInfoCS = row[GlobalConstantsBid.AGAElementHid_ParameterName] as ElementInfoCS;
                if (elementInfoCS != null)
                {
                    // Rows without an ElementInfoCS, and elements that are not a FamilySymbol,
                    // skip the rule logic and are copied as they are.
                    FamilySymbol familySymbol = elementInfoCS.Element as FamilySymbol;

                    if (familySymbol != null)
                    {
                        // The hosting behavior is stored on the ElementInfoCS and also written as
                        // text into the source row's HostType column, so the later copy carries it
                        // into the new row when _dataTable has that column.
                        FamilyHostingBehavior familyHostingBehavior = Common.ElementInfoCS.GetFamilyHostingBehavior(familySymbol);
                        elementInfoCS.AddOrRefreshAdditionalProperty(GlobalConstantsBid.FamilyHostingBehavior_ParameterName, familyHostingBehavior);

                        row[FamilySymbolController.HostType_ParameterName] = familyHostingBehavior.ToString();

                        // The element is passed by ref; the rule list is then read back from its
                        // additional properties under the ConfigurationRulesList key.
                        controler4FamilySymbol.SetRulesConfiguration(ref elementInfoCS, familyHostingBehavior);
                        List<Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.RulesConfiguration.RulesConfigurationItem> rules =
                            elementInfoCS.AdditionalProperties.GetValue(FamilySymbolController.ConfigurationRulesList_ParameterName)
                                as List<Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.RulesConfiguration.RulesConfigurationItem>;

                        // The first rule becomes the default: its name goes into the insert-rule
                        // column and the item itself is stored as the selected rule. A family
                        // symbol with no rules yields null and gets no row.
                        if (rules != null && rules.Count > 0)
                        {
                            row[FamilySymbolController.InsertRule_ParameterName] = rules[0].RuleName;
                            elementInfoCS.AddOrRefreshAdditionalProperty(FamilySymbolController.SelectedConfigurationRule_ParameterName,
                                rules[0]);
                        }
                        else
                            return null;
                    }
                }
                // Copies by column name from the source row; a column of _dataTable that the
                // source row lacks throws inside the inner try and is skipped, leaving the new
                // row's default value there.
                foreach (DataColumn dataColumn in _dataTable.Columns)
                {

                    try
                    {
                        tmpRow[dataColumn.ColumnName] = row[dataColumn.ColumnName];
                    }
                    catch
                    {

                    }
                }

                return tmpRow;
            }
            catch (Exception ex)
            {
                // Any other failure, such as _dataTable still being null before Init, is logged
                // and gives null, as in the no-rules case.
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }
            return null;


        }

    }
}
