/*
 * Sets up the element browser grid and handles its menu and dialog events. The Init variants store
 * the command data, element lists and documents in shared fields, load or create the
 * selected-parameter list, gather hidden column names, build a DataTable and pass it to bidBrowser
 * together with controler. When no saved parameter list loads, a default list is saved so that the
 * next load finds one. InitNew falls back to InitFromEmptySelection when it gets no elements; that
 * method asks for categories, replaces the controller and collects elements before InitData builds
 * the table. The event handlers edit parameters of the selected rows inside a sub-transaction,
 * track delete completion on _bem, and preselect category rows in a FormShowData dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Tallenex.BID;
using Tallenex.Revit.Launch;
using Tallenex.Revit.LorroZo.Common.Classes;
using Tallenex.Revit.LorroZo.Common.Forms;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.BID;
using Tallenex.Revit.LorroZo.Common.Controls.DataReader;
using Tallenex.Revit.LorroZo.Common.Line;
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Utilities.Families.Parameters;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
     public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl
     {
        #region Methods

        /// <summary>
        /// Occurs when user press "Edit parameters in the selected elements" menu item.
        /// </summary>
        /// <param name="sender">Menu item .</param>
        /// <param name="e">Menu item event arguments.</param>
        private void menuItemShowGeneralParameterCreationForm_Click(object sender, EventArgs e)
        {
            // The handler only acts when the hosting form is a MODIFY2_TEST, because
            // LibraryLocation is read from that form below. In any other form the menu item does
            // nothing.
            var frm = FindForm() as MODIFY2_TEST;

            if (frm == null)
            {
                return;
            }

            var selectedElementInfoCSList = GetSelectedElementInfoCSList();

            // A null or empty selection goes straight to the "select one row" message at the end,
            // and nothing else runs.
            if (selectedElementInfoCSList != null && selectedElementInfoCSList.Count > 0)
            {
                var elements = new List<Element>();
                // Holds the distinct category ids of the selection. For example, two walls and a
                // door give a set of two ids, so the method stops with the one-category message.
                var selectedCategoryIds = new HashSet<int>();

                foreach (var e2 in selectedElementInfoCSList)
                {
                    // Null entries and entries without an element are skipped, so elements can be
                    // shorter than the selection list.
                    if (e2 != null && e2.Element != null)
                    {
                        elements.Add(e2.Element);

                        // An element without a category is still added to elements but adds no id.
                        // A selection made only of such elements passes the category check with a
                        // count of 0.
                        if (e2.Element.Category != null && e2.Element.Category.Id != null)
                        {
                            if (!selectedCategoryIds.Contains(e2.Element.Category.Id.IntegerValue))
                            {
                                selectedCategoryIds.Add(e2.Element.Category.Id.IntegerValue);
                            }
                        }
                        
                    }
                }

                // A selection spanning more than one category is refused before any transaction or
                // dialog starts.
                if (selectedCategoryIds.Count > 1)
                {
                    MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneCartegory"), Localization.GetString("messageBoxCaptionMessage"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    return;
                }

                // With a library location the normative-data path runs inside a sub-transaction.
                // Without one, the generic parameter creator dialog is shown instead.
                if (frm.LibraryLocation != null)
                {

                    // A Revit SubTransaction can only be started while a Transaction is open on
                    // the same document, so this path relies on one being open around the command.
                    var st = new SubTransaction(commandData.Application.ActiveUIDocument.Document);

                    try
                    {
                        // This check uses the categories of all browsed data, not the selection's
                        // id set. The normative path runs only when that data holds exactly one
                        // category; otherwise the sub-transaction is never started and nothing
                        // changes.
                        var categories = GetAllElementsCategories();

                        if (categories != null && categories.Count == 1)
                        {
                            st.Start();

                            var nd = new Common.Normatives.NormativeData(commandData, frm.LibraryLocation, null);

                            // The category id comes from the key of the single dictionary entry.
                            nd.CategoryId = categories.ElementAt(0).Key;

                            nd.Elements = elements;

                            string message = Localization.GetString("menuItemShowGeneralParameterCreationForm");

                            // The Result returned by ManageData decides the outcome: Succeeded
                            // commits and any other value rolls back.
                            var result = nd.ManageData("PV_M_", message);

                            if (result == Result.Succeeded)
                            {
                                // The document is regenerated before and after RefreshAllData, so
                                // the model reflects the edits both when the grid reloads and when
                                // the sub-transaction commits.
                                Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                                RefreshAllData(false);
                                Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                                SubTransactionUtilities.Commit(st);
                            }
                            else
                            {
                                SubTransactionUtilities.RollBack(st);
                            }

                        }
                    }
                    catch
                    {
                        // Any exception in the block is swallowed after the rollback, so the user
                        // sees no error and the grid is not refreshed.
                        SubTransactionUtilities.RollBack(st);
                    }
                }
                else
                {
                    var fr = new GeneralParameterCreatorForm(commandData, Localization.GetString("commandCreateParametes"), elements, true);

                    // The grid is reloaded only when the dialog closes with OK; a cancelled dialog
                    // leaves the rows as they were.
                    if (fr.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        RefreshAllData(false);
                    }
                }


            }
            else
            {
                MessageBox.Show(Localization.GetString("messagePleaseSelectOneDataRow"), Localization.GetString("messageBoxCaptionMessage"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }


        /// <summary>
        /// Initializes the DataGrid with values using the default parameters list to the selected parameters.
        /// </summary>
        /// <param name="specifiedParametersFileName">File name containing parameters that will be initially displayed.</param>
        /// <param name="defaultParametersList">Parameters displayed by default when specified parameters file is not found.</param>
        public virtual void InitWithDefaultSelectedParameters(string specifiedParametersFileName, List<ParameterInfo> defaultParametersList)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            try
            {
                // A load that throws is treated the same as finding no saved list.
                _selectedParametersInfoList = LoadSelectedParameters();
            }
            catch
            {
                _selectedParametersInfoList = null;
            }
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                // With no saved list, the defaults are saved first and then used. If saving
                // throws, the list stays null and selectedParameters keeps its earlier value,
                // because the assignments after the save are never reached.
                try
                {
                    SaveSelectedParameters(defaultParametersList);
                    _selectedParametersInfoList = defaultParametersList;
                    selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
                }
                catch
                {
                    _selectedParametersInfoList = null;
                }
            }
            
            // Init runs in every case, even when both the load and the save failed.
            Init(specifiedParametersFileName);
        }
        #endregion
        /// <summary>
        /// Returns the index of the first ToolStripSeparator. It also returns 0 when there is no
        /// separator or the collection is empty, so that case looks the same as a separator in
        /// first place. For example, items [A, B, separator] give 2.
        /// </summary>
        internal int GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
        {
            for (int i = 0; i < toolStripItemCollection.Count; i++)
            {
                if (toolStripItemCollection[i] is ToolStripSeparator)
                {
                    return i;
                }
            }
            return 0;
        }
        #region Events

        protected void bidBrowser_AfterDelete(object sender, EventArgs e)
        {
            // Together with BeforeDelete, this keeps _deleteCompleted false from the start of a
            // delete until the grid reports that it finished.
            _bem._deleteCompleted = true;
        }

        protected virtual void bidBrowser_BeforeDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = false;
        }
        /// <summary>
        /// Unlike InitWithDefaultSelectedParameters, this method does not catch load or save
        /// errors; they propagate to the caller.
        /// </summary>
        public virtual void RefreshSelectedParameters(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                // DefaultColumnsInitialization receives the null list here. Its result is saved
                // right away, so a later load of the same file name returns a list.
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }

            // Called after selectedParameters is set, so the special columns are handled with the
            // new list in place.
            AddSpecialColumns();
        }

        /// <summary>
        /// Passes null for the category dialog; the longer overload creates one only if no elements
        /// are given.
        /// </summary>
        public virtual bool Init(System.Windows.Forms.Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            return Init(form, commandData, allDocuments, elements, selectedElements, null);
        }

        public virtual bool Init(System.Windows.Forms.Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 formSelectCategory)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;

            // Each Init restarts these collections empty. commonParameters is a separate empty
            // dictionary copied from the new allParameters, and BuildTable fills both through ref.
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            var builder = new ElementsToDataTable(false);

            // With no elements, the category dialog supplies them. A cancelled dialog returns
            // false before any table is built or any field beyond the ones above is changed.
            if (elements.Count == 0)
            {
                if (formSelectCategory == null)
                {
                    formSelectCategory = new SelectCategoryModify2(commandData);
                }
                formSelectCategory.ShowDialog();

                if (formSelectCategory.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    elements = formSelectCategory.CategoryElements;

                    foreach (var elementInfoCS in elements)
                    {
                        // The selectedElements field holds the caller's set (assigned above), so
                        // the elements of the chosen categories also appear in the caller's set.
                        selectedElements.Add(elementInfoCS);
                    }
                }
                else
                {
                    return false;
                }

            }

            // Created on first use so that BuildTable never receives a null set of hidden
            // parameters.
            if (HiddenParameters == null)
            {
                HiddenParameters = new HashSet<string>();
            }

            _dataTable = builder.BuildTable(elements, hiddenColumns, HiddenParameters, ref allParameters, ref commonParameters, allDocuments, AddBidGoupingParameters);

            // A null table returns false, and the grid is not initialized.
            if (_dataTable == null)
            {
                return false;
            }

            try
            {
                // A controller that implements IBidBrowserDataProceeder can adjust the table and
                // allParameters before the grid sees them. A failure there is only logged, and the
                // grid still gets the table as it stands.
                var iBDP = controler as Common.Interfaces.IBidBrowserDataProceeder;
                if (iBDP != null)
                {
                    iBDP.PrepareBidBrowserData(_dataTable, ref allParameters);
                }
            }
            catch (System.Exception x)
            {
                Utilities.DebugUtilities.WriteLine(" public virtual bool Init(System.Windows.Forms.Form form ", x);
            }

            // The cast throws InvalidCastException if controler is not a BidBrowserControler.
            bidBrowser.Init(commandData, _dataTable, selectedParameters, (BidBrowserControler)controler);

            return true;
        }

        /// <summary>
        /// The grid receives the caller's dtEPP table directly instead of a table built from
        /// elements.
        /// </summary>
        public virtual bool InitOpenings(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<Int32> categoryIds, System.Data.DataTable dtEPP, ref string selectedCategory, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, bool useModlessBem = false)
        {
            this.commandData = commandData;

            _selectedCategories = new List<Category>();

            _allElements = elements;
            _allDocuments = allDocuments;

            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            groupingParameters = new Dictionary<string, ParameterInfo>();

            var builder = new ElementsToDataTable(false);

            _selectedParametersInfoList = LoadSelectedParameters();

            if (_selectedParametersInfoList != null)
            {
                // When a saved list exists, the visible columns are replaced by Family, Type and
                // Name. _selectedParametersInfoList still holds the saved entries.
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));

                //Default Columns
                selectedParameters.Clear();
                selectedParameters.Add("Family");
                selectedParameters.Add("Type");
                selectedParameters.Add("Name");
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }

            AddSpecialColumns();

            // Categories are appended to CategoryNames without clearing it first.
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }

            // Exactly one entry gives a title suffix such as " - Doors"; more than one gives an
            // empty suffix and sets the multiple-category flag. With no entries, CategoryName and
            // _isMultipleCategories keep their previous values.
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }
            // hiddenColumns was just recreated as an empty set, so these names are added without
            // the checks used in the other variants.
            hiddenColumns.Add("AGAElementHid");
            hiddenColumns.Add("AGAElementHIDParameters");

            // Besides the table and columns, the grid gets the active document and the
            // linked-document information.
            bidBrowser.InitOpenings(commandData, dtEPP, selectedParameters, controler, commandData.Application.ActiveUIDocument.Document, SelectedLinkedDocumentInformationData);

            return true;
        }
        /// <summary>
        /// Builds the table from the prepared element and row pairs instead of reading parameters
        /// from elements. An empty set of hidden parameters is passed, and groupingParameters is
        /// filled through ref.
        /// </summary>
        public virtual bool InitOpenings2(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<Int32> categoryIds, List<Tuple<ElementInfoCS, DataRow>> dTuples, ref string selectedCategory, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<Openings.OpeningInfo> allOpenings, DataTable ElementRelations = null, DataTable AditionalInfo = null, bool useModlessBem = false)
        {
            this.commandData = commandData;

            _selectedCategories = new List<Category>();

            _allElements = elements;
            _allDocuments = allDocuments;

            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            groupingParameters = new Dictionary<string, ParameterInfo>();

            var builder = new ElementsToDataTable(false);
            _selectedParametersInfoList = LoadSelectedParameters();

            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }

            AddSpecialColumns();
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            // The table is built after the category title is set and before the hidden names below
            // are added. The builder therefore only sees the hidden columns it puts there itself.
            _dataTable = builder.BuildTableOpenings2(dTuples, hiddenColumns, new HashSet<string>(), ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);

            // The element manager is created only on the first call and then reused, so the
            // element-selection function is generated only once for the control. It is keyed on
            // the "AGAElementHid" column.
            if (_bem == null)
            {
                _bem = new InterFerenceCheck_BidBrowserElementManager(this.bidBrowser, "AGAElementHid", commandData, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName());

                _bem.GenerateElementSelectionFunction();
            }

            // The builder may already have added names to hiddenColumns through its argument, so
            // each extra name is added only when it is absent.
            if (!hiddenColumns.Contains("AGAElementHid"))
            {
                hiddenColumns.Add("AGAElementHid");
            }

            if (!hiddenColumns.Contains("AGAElementHIDParameters"))
            {
                hiddenColumns.Add("AGAElementHIDParameters");
            }
            if (!hiddenColumns.Contains(bidBrowser.UNIQUEID))
            {
                hiddenColumns.Add(bidBrowser.UNIQUEID);
            }

            if (!hiddenColumns.Contains("OpeningInfo"))
            {
                hiddenColumns.Add("OpeningInfo");
            }

            if (!hiddenColumns.Contains(GlobalConstantsBid.AGARowVisible_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.AGARowVisible_ParameterName);
            }

            if (!hiddenColumns.Contains("PelreLiaHasWHParam"))
            {
                hiddenColumns.Add("PelreLiaHasWHParam");
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.VIRTUAL_ROW))
            {
                hiddenColumns.Add(GlobalConstantsBid.VIRTUAL_ROW);
            }

            if (!hiddenColumns.Contains(Tallenex.Revit.LorroZo.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName))
            {
                hiddenColumns.Add(Tallenex.Revit.LorroZo.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            }

            // The openings, relations and extra information are assigned before InitOpenings, so
            // they are already on the grid when it initializes.
            bidBrowser.allOpenings = allOpenings;
            bidBrowser.ElementRelations = ElementRelations;
            bidBrowser.AdditionalInfo = AditionalInfo;
            bidBrowser.GenericButton1.Visible = false;

            bidBrowser.InitOpenings(commandData, _dataTable, selectedParameters, controler, commandData.Application.ActiveUIDocument.Document, SelectedLinkedDocumentInformationData);

            return true;
        }

        public virtual bool InitCutOpening(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, List<string> defaultVisibleParametersCutOpening)
        {
            this.commandData = commandData;

            _selectedCategories = new List<Category>();

            _allElements = elements;
            _allDocuments = allDocuments;

            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            groupingParameters = new Dictionary<string, ParameterInfo>();

            var builder = new ElementsToDataTable(false);

            _selectedParametersInfoList = LoadSelectedParameters();

            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                // With no saved list, two built-in parameters, named through LabelUtils and given
                // by their numeric ids, become the default string columns. This list is then
                // saved.
                _selectedParametersInfoList = new List<ParameterInfo>();

                ParameterInfo fpiColumns = new ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter)(-1150431)), StorageType.String);

                fpiColumns.ParameterId = -1150431;

                ParameterInfo fpiColumns2 = new ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter)(-1150430)), StorageType.String);

                fpiColumns2.ParameterId = -1150430;

                _selectedParametersInfoList.Add(fpiColumns);

                _selectedParametersInfoList.Add(fpiColumns2);

                SaveSelectedParameters(_selectedParametersInfoList);

                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }

            AddSpecialColumns();

            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }

            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }
            // Here the hidden names are collected before the table is built, so BuildTable
            // receives the full set.
            if (!hiddenColumns.Contains("AGAElementHid"))
            {
                hiddenColumns.Add("AGAElementHid");
            }
            if (!hiddenColumns.Contains("AGAElementHIDParameters"))
            {
                hiddenColumns.Add("AGAElementHIDParameters");
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.AGAElementHID_All_Parameters_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.AGAElementHID_All_Parameters_ParameterName);
            }
            if (!hiddenColumns.Contains(bidBrowser.VIRTUAL_ROW))
            {
                hiddenColumns.Add(bidBrowser.VIRTUAL_ROW);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.AGARowVisible_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.AGARowVisible_ParameterName);
            }
            if (!hiddenColumns.Contains("globalCaptionOriginalShape"))
            {
                hiddenColumns.Add("globalCaptionOriginalShape");
            }
            if (!hiddenColumns.Contains("globalCaptionShapeLock"))
            {
                hiddenColumns.Add("globalCaptionShapeLock");
            }
            if (!hiddenColumns.Contains(bidBrowser.UNIQUEID))
            {
                hiddenColumns.Add(bidBrowser.UNIQUEID);
            }
            if (!hiddenColumns.Contains("COPseudoUID"))
            {
                hiddenColumns.Add("COPseudoUID");
            }
            if (!hiddenColumns.Contains("Selected"))
            {
                hiddenColumns.Add("Selected");
            }
            if (!hiddenColumns.Contains("PelreLiaElementPair"))
            {
                hiddenColumns.Add("PelreLiaElementPair");
            }
            if (!hiddenColumns.Contains("PelreLiaCutOut"))
            {
                hiddenColumns.Add("PelreLiaCutOut");
            }
            // The selected names are appended to the caller's list, which then becomes the grid's
            // visible columns. Calling twice with the same list appends them a second time.
            defaultVisibleParametersCutOpening.AddRange(selectedParameters);
            // _dataTable is rebuilt here from the passed elements before it is given to the grid.
            _dataTable = builder.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);

            // A null table returns false, and the grid keeps its previous state.
            if (_dataTable == null)
            {
                return false;
            }

            bidBrowser.InitCutOpening(commandData, _dataTable, defaultVisibleParametersCutOpening, controler, commandData.Application.ActiveUIDocument.Document);

            return true;
        }

        /// <summary>
        /// Rebuilds the table from _allElements and _allDocuments, reusing hiddenColumns, the
        /// parameter dictionaries and selectedParameters. Those fields must be set first, as
        /// InitNew does before calling it.
        /// </summary>
        protected bool InitData()
        {
            var builder = new ElementsToDataTable(false);

            _dataTable = builder.BuildTable(_allElements, hiddenColumns, ref allParameters, ref commonParameters, _allDocuments, false, true, ref groupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            // The same cast as in Init applies: controler must be a BidBrowserControler.
            bidBrowser.Init(commandData, _dataTable, selectedParameters, (BidBrowserControler)controler);

            return true;
        }

        protected virtual bool InitFromEmptySelection(List<Document> allDocuments, ref List<ElementInfoCS> elements)
        {
            GC.Collect();
            // The category prompt starts with the current _selectedCategories and allows several
            // categories to be picked.
            var says = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document, null, _selectedCategories);
            says.multiSelect = true;
            bool dg = says.PromptSelectCategoryWithCategoryGroupingTabs();

            // A cancelled prompt returns false and leaves elements untouched. Confirming with no
            // categories returns true with an empty elements list.
            if (dg)
            {
                var ets = says.selectedCategories;
                _selectedCategories = new List<Category>();
                elements = new List<ElementInfoCS>();
                if (ets != null && ets.Count > 0)
                {
                    // The name-keyed selectedCategories dictionary is rebuilt along with the list.
                    // A second category with the same name makes Add throw; that is only logged,
                    // and the category is still kept in _selectedCategories.
                    selectedCategories.Clear();

                    foreach (var category in ets)
                    {
                        try
                        {
                            _selectedCategories.Add(category);

                            try
                            {
                                selectedCategories.Add(category.Name, category);
                            }
                            catch (Exception x)
                            {
                                Utilities.DebugUtilities.WriteLine(x);
                            }
                        }
                        catch { }
                    }
                    // One category gets its own settings file; for Walls the name is
                    // selectedParametersFilePreffix + "Walls.xml". Several categories share the
                    // "Default.xml" file.
                    if (_selectedCategories.Count == 1)
                    {
                        _isMultipleCategories = false;

                        var s = selectedParametersFilePreffix + _selectedCategories[0].Name + ".xml";

                        // The new controller is given the grouping and parameter file names and is
                        // set on both this control and bidBrowser, so they use the same instance.
                        controler = new ElementInfoControlerModify2(groupingFilePreffix + s, s, null);
                        bidBrowser._controler = controler;
                        _specifiedParametersFileName = s;

                        RefreshSelectedParameters(s);
                        // The combo-box handler is called directly, with the category name passed
                        // as the sender.
                        CategoryComboBox_SelectedIndexChanged(_selectedCategories[0].Name, null);
                    }
                    else
                    {
                        _isMultipleCategories = true;

                        var s = selectedParametersFilePreffix + "Default.xml";

                        controler = new ElementInfoControlerModify2(groupingFilePreffix + s, s, null);
                        bidBrowser._controler = controler;
                        _specifiedParametersFileName = s;

                        RefreshSelectedParameters(s);

                        CategoryComboBox_SelectedIndexChanged("", null);
                    }

                    // Groups are read from the grid after the controller has been replaced. The
                    // elements of every chosen category are then appended to the same list through
                    // ref.
                    var selectedGroups = bidBrowser.GetSelectedGroups();

                    foreach (Category selectedCategory in _selectedCategories)
                    {
                        DocumentManager.GetCategoryPartialElementInfoCS(allDocuments, selectedCategory, ref elements, selectedGroups);
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Initializes the data browser with the given elements, asking for categories when no elements are given.
        /// </summary>       
        public virtual bool InitNew(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            _allDocuments = allDocuments;
            _selectedCategories = new List<Category>();

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            // The category prompt runs only when no elements were given. A cancelled prompt
            // returns false, and _allElements keeps its previous value.
            if (elements.Count == 0 && !InitFromEmptySelection(allDocuments, ref elements))
            {
                return false;
            }

            // Whether the elements were given or collected, this list becomes _allElements, which
            // InitData reads.
            _allElements = elements;

            return InitData();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Preselects the rows whose category has the same name as one of _selectedCategories,
        /// comparing by name and not by reference. This happens only when categories are selected
        /// and the sender is a FormShowData.
        /// </summary>
        protected virtual void FormShowData_FormAfterShown(object sender, EventArgs e)
        {
            if (_selectedCategories != null && _selectedCategories.Count > 0)
            {
                var frm = sender as FormShowData;

                if (frm != null)
                {
                    foreach (DataGridViewRow row in frm.dataGrid.Rows)
                    {
                        // Rows whose CategoryElement cell holds no Category keep their current
                        // selection state.
                        var category = row.Cells["CategoryElement"].Value as Category;

                        if (category != null)
                        {
                            var found = false;

                            foreach (Category selectedCategory in _selectedCategories)
                            {
                                if (selectedCategory.Name == category.Name)
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (found)
                            {
                                row.Selected = true;
                            }
                            else
                            {
                                row.Selected = false;
                            }
                        }
                    }

                    // The width is set only on this path. With no selected categories, the form
                    // keeps its own width.
                    frm.Width = 300;
                }
            }
        }
        #endregion
    }
}
