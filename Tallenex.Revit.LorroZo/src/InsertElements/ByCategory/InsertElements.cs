/*
 * Shows a Revit element browser form: an element grid on top, with a symbol browser and Adjust
 * View, OK and Cancel buttons below. Each entry point gathers elements from the active selection
 * or from a supplied element dictionary and picks a parameter XML file name, either by itself or
 * through FormController. It then prepares a controller under a "grouping_"-prefixed name,
 * initializes elementBrowser and appends the category name to the caption. The modal variants then
 * call ShowDialog; the modeless and dictionary variants return and leave showing to the caller.
 * FormController, FormMultiConfigurationController, CategoryIds, selectedCategoriesName and
 * commandData are shared across these calls, and static fields carry window bounds from one form
 * instance to the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Gui.Forms;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Interfaces;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun;
using ElementFilter = Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.ElementFilter;

namespace Tallenex.Revit.LorroZo.InsertElements.ByCategory
{
	/// <summary>
	/// Form that also implements the F1 help and exit code interfaces; ExitCode reports Adjust View
	/// and data refresh, and DialogResult reports OK or Cancel.
	/// </summary>
	public class InsertElements : System.Windows.Forms.Form, Tallenex.Revit.LorroZo.Utilities.F1Help, Tallenex.Revit.LorroZo.Common.Interfaces.IExitCodes
	{
		#region Locals
		/// <summary>
		/// Marks where the category suffix starts in the caption; SelectedCategoriesChanged
		/// searches for it so it can replace the suffix instead of stacking another one.
		/// </summary>
		private string formCaptionSeparator = " - ";
		private ToolStripMenuItem menuItemUpdateRoomSpace;
		private ToolStripMenuItem menuItemInsertSpaceBySelectedRooms;
		
		/// <summary>
		/// Filled only by the four-argument constructor, together with _initialFile.
		/// </summary>
		private string _initialDirectory = string.Empty;
		private string _initialFile = string.Empty;
		private bool collectAssemblyCategories;
		/// <summary>
		/// Static, so the last saved bounds outlive the form instance; SetPosition treats a
		/// locationX of 0 as "nothing saved yet".
		/// </summary>
		private static Int32 locationX;
		private static Int32 locationY;
		private static Int32 height;
		private static Int32 width;
		/// <summary>
		/// Stored by SetCommandData and by every show method; CloseDataRefresh uses it to reach the
		/// active UI document when selecting elements.
		/// </summary>
		private ExternalCommandData commandData;
		/// <summary>
		/// Category name shown after the separator in the caption; set by the selection logic or
		/// through ref by the controller or browser, and reset to "" when it comes back null.
		/// </summary>
		private string selectedCategoriesName;
		
		/// <summary>
		/// Set by the bool constructors; read by no method in this class.
		/// </summary>
		public bool _createAdditionalMenuForDataReader;
		private bool _createUpdateRoomSpaceMenuItem;
		/// <summary>
		/// Integer category ids the form accepts; null disables the check in CheckCategories, and
		/// the set is also passed on to the browser and controller initializers.
		/// </summary>
		public System.Collections.Generic.HashSet<Int32> CategoryIds = null;
        public bool insertion = true;
        /// <summary>
        /// When true, Adjust View minimizes the form instead of closing it.
        /// </summary>
        public bool MinimizeFormOnAdjustView = false;
        public string LibraryLocation;
        /// <summary>
        /// Checked on every activation; when true the browser's elements are selected again in the
        /// project.
        /// </summary>
        public bool RefreshActiveViewAfterFormIsActivated = false;

        /// <summary>
        /// Optional shared controller. When null, each method builds a fresh
        /// ElementInfoControlerModify2 for the chosen XML file. When set, it is re-initialized with
        /// that file, supplies the file name itself, and can cancel the show by returning null.
        /// </summary>
        public ElementInfoControlerModify2 FormController = null;
        /// <summary>
        /// When it already holds AllElements, the selection-based ShowDialog uses its element lists
        /// instead of the ones it collected; the openings variants create one when it is null.
        /// </summary>
        public Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.MultiConfigurationController2 FormMultiConfigurationController = null;
        /// <summary>
        /// Only assigned for a non-empty list, so GetAgregattedGroups hands defaults to the
        /// controller only when there are some.
        /// </summary>
        private List<ParameterInfo> FormDefaultParameters = null;
        
        /// <summary>
        /// Set to AdjustView by the Adjust View button and to RefreshData by CloseDataRefresh;
        /// other closes leave it as it was.
        /// </summary>
        public FormExitCodes ExitCode;
        /// <summary>
        /// When true, the browser's saved form state is restored once the form is first shown.
        /// </summary>
        public bool RestoreState = false;
		
		#endregion

		#region Constructors
		
		/// <summary>
		/// Event wiring and localization run only at runtime, so the designer can build the form
		/// without a Revit context.
		/// </summary>
		public InsertElements()
		{
			InitializeComponent();
            if (!this.DesignMode)
            {
                Tallenex.Mui.Localization.SetControlsText(this);

                // The browser raises this with the new category text as the sender, not as event
                // data.
                elementBrowser.SelectedCategoriesChanged += new EventHandler(SelectedCategoriesChanged);

                elementBrowser.bidBrowser.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(cmGrid_Opening);
                // Load places the window and pushes data to the symbol browser; Shown optionally
                // restores browser state.
                Load += new EventHandler(MODIFY2_TEST_Load);
                Shown += new EventHandler(MODIFY2_TEST_Shown);

                this.buttonAdjustView.Click += new EventHandler(buttonAdjustView_Click);
                this.buttonCancel.Click += new EventHandler(buttonCancel_Click);
                this.buttonOK.Click += new EventHandler(buttonOK_Click);

                HelpRequested += new HelpEventHandler(OpenHelp);
                // The symbol browser builds its controls here; it receives its data only later, in
                // the Load handler.
                elementBrowserSymbols.InitControls();
            }
		}

        /// <summary>
        /// Runs on every activation, including a return from Revit after Adjust View minimized the
        /// form, so the project selection can be re-synced.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (RefreshActiveViewAfterFormIsActivated)
                elementBrowser._bem.SelectElementsInProject(true);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so all handlers exist before the defaults
        /// are stored.
        /// </summary>
        public InsertElements(List<ParameterInfo> defaultParameters) : this()
        {
            if (defaultParameters != null && defaultParameters.Count > 0)
            {
                FormDefaultParameters = defaultParameters;
            }
        }
        
        private void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then records whether the additional data reader
        /// menu is wanted.
        /// </summary>
        public InsertElements(bool createAdditionMenu)
			:this()
		{
			_createAdditionalMenuForDataReader = createAdditionMenu;
		}
		
		/// <summary>
		/// Chains through the bool constructor, so both flags and both paths are set on top of the
		/// full default initialization.
		/// </summary>
		public InsertElements(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile)
			:this(createAdditionMenu)
		{
			_createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;
			_initialDirectory = initialDirectory;
			_initialFile = initialFile;
		}
		#endregion Constructors
		
		/// <summary>
		/// Rewrites only the caption suffix. With Text "Insert Elements - Walls" and sender
		/// "Doors", the separator is found at index 15, giving "Insert Elements - Doors". An empty
		/// sender gives "Insert Elements". With no separator in the caption, " - " plus the text is
		/// appended. Any exception, such as a sender that is not a string, leaves the caption
		/// unchanged.
		/// </summary>
		public void SelectedCategoriesChanged(object sender, EventArgs e)
		{

			try {

				var text = (String) sender;
				
				int pos = this.Text.IndexOf(formCaptionSeparator);
				if (pos != -1) {
				
					if (!string.IsNullOrWhiteSpace(text)) {

						this.Text = this.Text.Substring(0, pos) + formCaptionSeparator + text;
						
					} else {
						
						this.Text = this.Text.Substring(0, pos);
					}
						
				} else {
					
					this.Text = this.Text + formCaptionSeparator + text;

				}
				
				
			} catch {
			}
		}

        /// <summary>
        /// Lets a caller supply the Revit context without going through a show method, for example
        /// before CloseDataRefresh.
        /// </summary>
        public void SetCommandData(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            this.commandData = commandData;
        }

        /// <summary>
        /// Initializes the browser in type mode, using a fixed single-category id set and an empty
        /// element list, then opens the form modally.
        /// </summary>
        public DialogResult ShowDialog(Autodesk.Revit.UI.ExternalCommandData commandData, bool showOnlyCategoryTypes, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();
            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            HashSet<int> selectedCategoryIDs = null;

            selectedCategoryIDs = new HashSet<Int32>() { -2000011 };
            elementBrowser.InitTypes(commandData, allDocuments, allElements, selectedCategoryIDs);
            return base.ShowDialog();
        }

        /// <summary>
        /// Modal entry point driven by the active Revit selection. The order is: collect the
        /// selected categories, check them against CategoryIds, pick the XML file, work out the
        /// field groups, gather every instance of those categories from all documents, then hand
        /// off to ShowDialog2.
        /// </summary>
        public DialogResult ShowDialog(Autodesk.Revit.UI.ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();
            HashSet<ElementId> selCategories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selElements = new HashSet<ElementInfoCS>();
            // Elements without a category are skipped, so they add neither a category nor a
            // selected entry.
            foreach (Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (e != null && e.Category != null)
                {
                    selCategories.Add(e.Category.Id);
                    selElements.Add(new ElementInfoCS(e, true));
                }
            }

            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            string categorySelectedParametersXmlFile = string.Empty;

            // A passed-in file name survives only in the FormController branch; without a
            // controller, the code below overwrites it with "sp_<category>.xml" or
            // "sp_Default.xml".
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }

            // One selected category outside CategoryIds rejects the whole selection with a message
            // and returns Cancel before anything is loaded.
            if (!this.CheckCategories(selCategories))
            {
                Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return DialogResult.Cancel;
            }

            if (FormController == null)
            {
                // With exactly one category, for example Walls, the file becomes "sp_Walls.xml".
                // An empty selection has zero categories and, like a multi-category selection,
                // falls to "sp_Default.xml".
                if (selCategories.Count == 1)
                {
                    // The name is taken from the first element of the active selection that has a category.
                    foreach (Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (e == null || e.Category == null)
                            continue;
                        categorySelectedParametersXmlFile = "sp_" + e.Category.Name + ".xml";
                        selectedCategoriesName = e.Category.Name;
                        break;
                    }
                }
                else
                {
                    categorySelectedParametersXmlFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                string errorMessage = null;
                // The controller may fill selectedCategoriesName and errorMessage through ref; a
                // null result means it refused, and the dialog is cancelled, showing the message
                // if there is one.
                if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    categorySelectedParametersXmlFile = FormController.GetCategorySelectedParameterXmlFile(selCategories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref errorMessage, commandData, CategoryIds);
                if (categorySelectedParametersXmlFile == null)
                {
                    if (errorMessage != null)
                        Tallenex.Revit.LorroZo.Utilities.Utilities.ShowText(errorMessage);
                    return DialogResult.Cancel;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    // Gives the controller's default configuration the selected category ids
                    // before the groups and controller are set up.
                    FormController.DefaultConfiguration.SetCategoryData(selCategories);
                }
            }

            if (selectedCategoriesName == null)
                selectedCategoriesName = "";
            
            // Worked out before elements are loaded, so each ElementInfoCS reads only the field
            // groups that the XML file's selections ask for.
            ElementInfoCS.ElementFieldGroups agregrattedGroups = GetAgregattedGroups(categorySelectedParametersXmlFile);

            ElementInfoControlerModify2 controler = null;
            if (FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controler = FormController;
                controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }


            ElementFilter filter;
            ElementFilterSelected selectFilters;

            controler.GetFilter(out filter, out selectFilters);

            // For every selected category, every document is queried for instances (types
            // excluded); with 2 categories and 3 documents that is 6 collector passes.
            foreach (ElementId categoryId in selCategories)
            {
                foreach (Document document in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    IEnumerable<Element> elements = collector.OfCategoryId(categoryId).WhereElementIsNotElementType();
                    foreach (Element e in elements)
                    {
                        ElementInfoCS info = new ElementInfoCS(e);
                        info.InitalizeFieldsByGroups(e, allDocuments, false, agregrattedGroups);
                        // Elements whose document path differs from the active document's are
                        // marked read-only, so only the active model's rows can be edited.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                            info.ReadOnly = true;
                        allElements.Add(info);
                    }
                }
            }
            // A loaded multi-configuration controller replaces both the collected elements and the
            // selection, keeping the earlier session's lists.
            if (FormMultiConfigurationController != null && FormMultiConfigurationController.AllElements != null)
            {
                allElements = FormMultiConfigurationController.AllElements;
                selElements = FormMultiConfigurationController.SelectedElements;
            }

            return ShowDialog2(commandData, allDocuments, allElements, selElements, categorySelectedParametersXmlFile);
        }

        /// <summary>
        /// Returns true when CategoryIds is null or the input is empty. Otherwise every id must
        /// appear in CategoryIds: with CategoryIds {1, 2}, input {1, 3} returns false at 3. An
        /// empty CategoryIds rejects any non-empty input.
        /// </summary>
        private bool CheckCategories(HashSet<ElementId> categories)
        {
            if (CategoryIds == null)
                return true;
            foreach(ElementId id in categories)
            {
                bool isPresent = false;
                foreach(int catId in CategoryIds)
                {
                    if (catId == id.IntegerValue)
                    {
                        isPresent = true;
                        break;
                    }
                }
                if (!isPresent)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Shared tail of the selection-based modal path: shows a marquee progress, binds the
        /// controller to the browser, and loads the browser. On failure it hides the progress and
        /// returns Cancel; on success it sets the caption, lets both controllers hook into the
        /// browser and opens the form modally.
        /// </summary>
        public DialogResult ShowDialog2(Autodesk.Revit.UI.ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            
            this.commandData = commandData;
            // The browser is first initialized with the file name alone, before a controller is
            // attached and before the full Init with elements below.
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }   
            else
            {
                elementBrowser.controler = FormController;
                if (FormController is ElementInfoControlerModify2)
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            // The browser may change selectedCategoriesName through ref, and the caption uses that
            // value.
            if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName))
            {
                if (Progress.IsShown)
                    Progress.Hide();
                return DialogResult.Cancel;
            }
            
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }
            
            // Progress is hidden before the controllers initialize, so a failure from here on can
            // no longer leave it on screen.
            if (Progress.IsShown)
                Progress.Hide();
            // The controller gets the browser by ref, so it can attach itself to the same instance
            // the form displays.
            if (elementBrowser.controler is IModifyElementsController2)
                ((IModifyElementsController2)elementBrowser.controler).InitController(ref elementBrowser);
            if (FormMultiConfigurationController != null)
                FormMultiConfigurationController.InitController(ref elementBrowser,true);
            return ShowDialog();
        }
        /// <summary>
        /// Variant for interference results. Each dictionary key and each element in its value list
        /// becomes a selected entry, and the space dictionary and run manager are passed to the
        /// browser. It returns without showing the form, so the caller decides how to display it.
        /// </summary>
        public void ShowDialog(Autodesk.Revit.UI.ExternalCommandData commandData, Dictionary<Element, List<Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, I_InterferenceRun InterferenceRunManager, string CategorySelectedParameterXmlFile = "")
        {

            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> selectedCategories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            foreach (KeyValuePair<Element, List<Element>> kvp in elementsDictionary)
            {
                // Each key, and each element of its list, has its own try block, so one failing
                // element is skipped without dropping the rest.
                try
                {
                    if (kvp.Key != null && kvp.Key.Category != null && kvp.Key.Category.Id != null)
                    {
                        selectedCategories.Add(kvp.Key.Category.Id);
                        ElementInfoCS info1 = new ElementInfoCS(kvp.Key, true);
                        selectedElements.Add(info1);
                        elements.Add(info1);

                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            foreach (Element ie in kvp.Value)
                            {
                                try
                                {
                                    if (ie != null && ie.Category != null && ie.Category.Id != null)
                                    {
                                        selectedCategories.Add(ie.Category.Id);
                                        ElementInfoCS info2 = new ElementInfoCS(ie, true);
                                        selectedElements.Add(info2);
                                        elements.Add(info2);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            string categorySelectedParametersXmlFile = string.Empty;

            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }

            if (!this.CheckCategories(selectedCategories))
            {
                Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return;
            }

            if (FormController == null)
            {
                // The parameter file for a single category comes from the elementsDictionary keys,
                // not from the active Revit selection.
                if (selectedCategories.Count == 1)
                {
                    foreach (KeyValuePair<Element, List<Element>> kvp in elementsDictionary)
                    {
                        if (kvp.Key == null || kvp.Key.Category == null) continue;
                        categorySelectedParametersXmlFile = "sp_" + kvp.Key.Category.Name + ".xml";
                        selectedCategoriesName = kvp.Key.Category.Name;
                        break;
                    }
                }
                else
                {
                    // With several categories, a caller-supplied file name is kept here;
                    // "sp_Default.xml" is used only when none was given.
                    if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    {
                        categorySelectedParametersXmlFile = "sp_Default.xml";
                        selectedCategoriesName = "";
                    }
                }
            }
            else
            {
                string errorMessage = null;
                if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    categorySelectedParametersXmlFile = FormController.GetCategorySelectedParameterXmlFile(selectedCategories, commandData.Application.ActiveUIDocument.Selection.Elements,
                        ref selectedCategoriesName, ref errorMessage, commandData, CategoryIds);
                if (categorySelectedParametersXmlFile == null)
                {
                    if (errorMessage != null)
                        Tallenex.Revit.LorroZo.Utilities.Utilities.ShowText(errorMessage);
                    return;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(selectedCategories);
                }
            }

            if (selectedCategoriesName == null)
                selectedCategoriesName = "";
            // Called with getAllGroups true; this also initializes the controller with the file
            // name and passes it the default parameters.
            GetAgregattedGroups(categorySelectedParametersXmlFile, true);

            ElementInfoControlerModify2 controler = null;
            if (FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controler = FormController;
                controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }


            ElementFilter filter;
            ElementFilterSelected selectFilters;
            controler.GetFilter(out filter, out selectFilters);

            // Repeats the ShowDialog2 sequence inline, but uses the browser Init overload that
            // takes the element dictionary, the space map and the interference manager.
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                elementBrowser.controler = FormController;
                if (FormController is ElementInfoControlerModify2)
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (!elementBrowser.Init(commandData, elementsDictionary, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager))
            {
                if (Progress.IsShown)
                    Progress.Hide();
                return;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }
            if (Progress.IsShown)
                Progress.Hide();

            if (elementBrowser.controler is IModifyElementsController2)
                ((IModifyElementsController2)elementBrowser.controler).InitController(ref elementBrowser);
            if (FormMultiConfigurationController != null)
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
        }
        /// <summary>
        /// Openings variant fed from a data table. Without a FormController it uses a
        /// Modify2BidCntroller instead of the XML-based controller, and the browser is loaded
        /// through InitOpenings.
        /// </summary>
        public DialogResult ShowDialogOPENINGS(Autodesk.Revit.UI.ExternalCommandData commandData,
            System.Data.DataTable dtEPP,
            List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                elementBrowser.controler = new Tallenex.Revit.LorroZo.BID.Controllers.Modify2BidCntroller();
            }
            else
            {
                elementBrowser.controler = FormController;
                if (FormController is ElementInfoControlerModify2)
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            if (!elementBrowser.InitOpenings(commandData, allDocuments, elements, selectedElements, CategoryIds, dtEPP, ref selectedCategoriesName, SelectedLinkedDocumentInformationData))
            {
                if (Progress.IsShown)
                    Progress.Hide();
                return DialogResult.Cancel;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }
            if (Progress.IsShown)
                Progress.Hide();
            if (elementBrowser.controler is IModifyElementsController2)
                ((IModifyElementsController2)elementBrowser.controler).InitController(ref elementBrowser);
            // When no multi-configuration controller exists, one is created under a fixed key and
            // stored in the field. A sort/filter controller is then subscribed to the browser's
            // row filter event. Because the field is now set, a later call on the same form takes
            // the first branch and subscribes no second filter.
            if (FormMultiConfigurationController != null)
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            else
            {
                //for openings only
                FormMultiConfigurationController = new Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);

                Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.SortFilterControllerOpenings sfc = 
                    new Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new Tallenex.Revit.LorroZo.Common.Controls.BidBrowserModify2.ListOfObjectsEventHandler(sfc.SetRowFilter);
            }
            return ShowDialog();
        }
        /// <summary>
        /// Like ShowDialogOPENINGS, but rows arrive as element/data-row pairs together with the
        /// list of all openings, and the browser is loaded through InitOpenings2 with its last two
        /// arguments null.
        /// </summary>
        public DialogResult ShowDialogOPENINGS2(Autodesk.Revit.UI.ExternalCommandData commandData,
            List<Tuple<ElementInfoCS, System.Data.DataRow>> dTuples,
            List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
            List<Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo> allOpenings)
        {
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                elementBrowser.controler = new Tallenex.Revit.LorroZo.BID.Controllers.Modify2BidCntroller();
            }
            else
            {
                elementBrowser.controler = FormController;
                if (FormController is ElementInfoControlerModify2)
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData,
                allOpenings, null, null))
            {
                if (Progress.IsShown)
                    Progress.Hide();
                return DialogResult.Cancel;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }
            if (Progress.IsShown)
                Progress.Hide();
            if (elementBrowser.controler is IModifyElementsController2)
                ((IModifyElementsController2)elementBrowser.controler).InitController(ref elementBrowser);
            if (FormMultiConfigurationController != null)
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            else
            {
                //for openings only
                FormMultiConfigurationController = new Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);

                Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.SortFilterControllerOpenings sfc =
                    new Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new Tallenex.Revit.LorroZo.Common.Controls.BidBrowserModify2.ListOfObjectsEventHandler(sfc.SetRowFilter);
            }
            return ShowDialog();
        }

        /// <summary>
        /// Modeless counterpart of ShowDialogOPENINGS2. Without a FormController it uses the
        /// interference command controller, and it returns true after setup instead of showing the
        /// form, so the caller must display it.
        /// </summary>
        public bool ShowDialogOPENINGS2MODLESS(Autodesk.Revit.UI.ExternalCommandData commandData,
            List<Tuple<ElementInfoCS, System.Data.DataRow>> dTuples,
            List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
            List<Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo> allOpenings)
        {
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                elementBrowser.controler = new Tallenex.Revit.LorroZo.Utilities.Modify2CommonCommandsForInterference();
            }
            else
            {
                elementBrowser.controler = FormController;
                if (FormController is ElementInfoControlerModify2)
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData,
                allOpenings, null, null))
            {
                if (Progress.IsShown)
                    Progress.Hide();
                return false;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }
            if (Progress.IsShown)
                Progress.Hide();
            if (elementBrowser.controler is IModifyElementsController2)
                ((IModifyElementsController2)elementBrowser.controler).InitController(ref elementBrowser);
            if (FormMultiConfigurationController != null)
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            else
            {
                //for openings only
                FormMultiConfigurationController = new Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);

                Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.SortFilterControllerOpenings sfc =
                    new Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new Tallenex.Revit.LorroZo.Common.Controls.BidBrowserModify2.ListOfObjectsEventHandler(sfc.SetRowFilter);
            }
            return true;
        }

        /// <summary>
        /// Builds a flag set that starts at Common and ORs in one flag for each recognised group
        /// name; "Costs" maps to the Cost flag. With Groups {"Host", "Costs"} the result is
        /// Common|Host|Cost. getAllGroups adds the five other flags on every pass, but only when
        /// Groups has at least one entry.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {
            ElementInfoControlerModify2 controler = null;
            if (FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controler = FormController;
                // The supplied FormController is re-initialized for this file here, so callers
                // that run this before their own Init still leave it pointing at the same file.
                controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            if (FormDefaultParameters != null && FormDefaultParameters.Count > 0)
                controler.FormDefaultParameters = this.FormDefaultParameters;

            ElementFilter filter;
            ElementFilterSelected selectFilters;
            controler.GetFilter(out filter, out selectFilters);

            ElementInfoCS.ElementFieldGroups agregrattedGroups = ElementInfoCS.ElementFieldGroups.Common;
            try
            {
                if (selectFilters != null)
                {
                    foreach (string g in selectFilters.Groups)
                    {
                        if (g == "Architectural" || getAllGroups)
                            agregrattedGroups = agregrattedGroups | ElementInfoCS.ElementFieldGroups.Architectural;
                        if (g == "Common")
                            agregrattedGroups = agregrattedGroups | ElementInfoCS.ElementFieldGroups.Common;
                        if (g == "Host" || getAllGroups)
                            agregrattedGroups = agregrattedGroups | ElementInfoCS.ElementFieldGroups.Host;
                        if (g == "Mechanical" || getAllGroups)
                            agregrattedGroups = agregrattedGroups | ElementInfoCS.ElementFieldGroups.Mechanical;
                        if (g == "Costs" || getAllGroups)
                            agregrattedGroups = agregrattedGroups | ElementInfoCS.ElementFieldGroups.Cost;
                        if (g == "Assembly" || getAllGroups)
                            agregrattedGroups = agregrattedGroups | ElementInfoCS.ElementFieldGroups.Assembly;
                    }
                    // When only fields are selected, the result is replaced outright by the
                    // field-derived groups, not ORed with Common.
                    if (selectFilters.Groups.Count == 0 && selectFilters.Fields.Count != 0)
                    {
                        agregrattedGroups = Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.GroupUtils.GetAgregattedGroupsFromFields(selectFilters, filter);
                    }
                }
            }
            catch
            {
            }
            return agregrattedGroups;
        }

        /// <summary>
        /// By default the generic button stays visible but is disabled; with destrouButton true it
        /// is disposed instead, ignoring any errors. A missing button changes nothing.
        /// </summary>
        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            if (elementBrowser.bidBrowser.GenericButton1 != null && !destrouButton)
            {
                elementBrowser.bidBrowser.GenericButton1.Visible = true;
                elementBrowser.bidBrowser.GenericButton1.Enabled = false;
            } else if (elementBrowser.bidBrowser.GenericButton1 != null && destrouButton)
            {
                try
                {
                    elementBrowser.bidBrowser.GenericButton1.Dispose();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Runs after Load, so state is restored on top of the saved position and the sort/filter
        /// settings.
        /// </summary>
        private void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (RestoreState)
            {
                this.elementBrowser.RestoreFormState();
            }
        }
        
        /// <summary>
        /// Places the window, forces the Normal state, applies the saved sort/filter when both
        /// controllers exist, and then passes the element browser to the symbol browser. A failure
        /// in that last step leaves the symbol pane empty but the form still opens.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            SetPosition();
            this.WindowState = FormWindowState.Normal;

            if (FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
                FormMultiConfigurationController.SetSortFilter();

            try {
                elementBrowserSymbols.SetData(elementBrowser);
            } catch {
            }
        }
        
        /// <summary>
        /// Saved bounds are reused only when locationX is non-zero; otherwise the form opens at
        /// (100, 100) with its designer size, which includes a window that was saved at exactly X =
        /// 0.
        /// </summary>
        private void SetPosition()
		{
			if (locationX != 0) {
				this.Location = new System.Drawing.Point(locationX, locationY);
				this.Size = new System.Drawing.Size(width, height);
			} else {
				Location = new System.Drawing.Point(100, 100);
			}
		}
		
		/// <summary>
		/// Copies the bounds into the static fields that SetPosition reads; for a minimized window
		/// it stores RestoreBounds, so the next form opens at the normal size rather than as a
		/// minimized icon.
		/// </summary>
		private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
		{
			System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Minimized ? this.RestoreBounds : this.Bounds;
			locationX = bounds.X;
			locationY = bounds.Y;
			
			height = bounds.Height;
			width = bounds.Width;
		}

        /// <summary>
        /// The browser is told about the cancel before the result is set and the form closes.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            elementBrowser.ButtonCancelClicked();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Sets ExitCode so the caller can tell Adjust View from Cancel. Depending on
        /// MinimizeFormOnAdjustView it closes the form or only minimizes it, so the user can work
        /// in the Revit view with the form still open.
        /// </summary>
        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            ExitCode = FormExitCodes.AdjustView;
            if (!MinimizeFormOnAdjustView)
            {
                this.Close();
            }
            else
            {
                this.WindowState = FormWindowState.Minimized;
            }
        }

		private void buttonOK_Click(object sender, EventArgs e)
		{
			var selectedElements = elementBrowser.selectedElements;
			foreach (ElementInfoCS item in selectedElements)
			{
				var elm2 = new ElementInfoCS(item.Element, true);
			}

			
			// OK is reported only through DialogResult; ExitCode stays as it was.
			this.DialogResult = DialogResult.OK;
			
			this.Close();
		}

        /// <summary>
        /// If the grid is empty, selects the first child of the first tree node and selects the
        /// resulting elements in Revit. It then stores the browser's current elements in the
        /// multi-configuration controller for the next show and closes with ExitCode RefreshData.
        /// An exception, such as a tree with no nodes, is logged and the form stays open.
        /// </summary>
        public void CloseDataRefresh()
        {
            try
            {
                if (elementBrowser.bidBrowser.dataGridView.Rows.Count == 0)
                {
                    elementBrowser.bidBrowser.treeView.SelectedNode = elementBrowser.bidBrowser.treeView.Nodes[0].Nodes[0];
                    var elements = elementBrowser.GetGridViewElements();
                    Tallenex.Revit.LorroZo.Utilities.SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, elements, true);
                }
                if (FormMultiConfigurationController != null)
                {
                    // Clearing IsLoaded before storing AllElements makes the controller treat the
                    // next InitController as a fresh load of these elements.
                    FormMultiConfigurationController.IsLoaded = false;
                    FormMultiConfigurationController.AllElements = elementBrowser.GetAllElements();
                    FormMultiConfigurationController.InitSelectedElements();
                }
                ExitCode = FormExitCodes.RefreshData;
                Close();
            }
            catch (Exception e)
            {
                Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" CloseDataRefresh()  ", e);
            }
        }

        /// <summary>
        /// F1 help for every control is routed to the shared application help, whatever control
        /// raised it.
        /// </summary>
        public void OpenHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            Tallenex.Revit.LorroZo.Common.ConfigAppDomain.ShowHelp();
        }

        /// <summary>
        /// Modeless form of the selection-based ShowDialog: the same category check, file choice
        /// and element gathering, returning false on rejection. It does not take over the
        /// multi-configuration controller's element lists, and it ends in ShowDialog2Modless.
        /// </summary>
        public bool ShowDialogModless(Autodesk.Revit.UI.ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();
            HashSet<ElementId> selCategories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selElements = new HashSet<ElementInfoCS>();
            foreach (Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (e != null && e.Category != null)
                {
                    selCategories.Add(e.Category.Id);
                    selElements.Add(new ElementInfoCS(e, true));
                }
            }

            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            string categorySelectedParametersXmlFile = string.Empty;

            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }

            if (!this.CheckCategories(selCategories))
            {
                Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return false;
            }

            if (FormController == null)
            {
                if (selCategories.Count == 1)
                {
                    foreach (Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (e == null || e.Category == null)
                            continue;
                        categorySelectedParametersXmlFile = "sp_" + e.Category.Name + ".xml";
                        selectedCategoriesName = e.Category.Name;
                        break;
                    }
                }
                else
                {
                    categorySelectedParametersXmlFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                string errorMessage = null;
                if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    categorySelectedParametersXmlFile = FormController.GetCategorySelectedParameterXmlFile(selCategories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref errorMessage, commandData, CategoryIds);
                if (categorySelectedParametersXmlFile == null)
                {
                    if (errorMessage != null)
                        Tallenex.Revit.LorroZo.Utilities.Utilities.ShowText(errorMessage);
                    return false;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(selCategories);
                }
            }

            if (selectedCategoriesName == null)
                selectedCategoriesName = "";

            ElementInfoCS.ElementFieldGroups agregrattedGroups = GetAgregattedGroups(categorySelectedParametersXmlFile);

            ElementInfoControlerModify2 controler = null;
            if (FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controler = FormController;
                controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }


            ElementFilter filter;
            ElementFilterSelected selectFilters;

            controler.GetFilter(out filter, out selectFilters);
            foreach (ElementId categoryId in selCategories)
            {
                foreach (Document document in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    IEnumerable<Element> elements = collector.OfCategoryId(categoryId).WhereElementIsNotElementType();
                    foreach (Element e in elements)
                    {
                        ElementInfoCS info = new ElementInfoCS(e);
                        info.InitalizeFieldsByGroups(e, allDocuments, false, agregrattedGroups);
                        if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                            info.ReadOnly = true;
                        allElements.Add(info);
                    }
                }
            }

            return ShowDialog2Modless(commandData, allDocuments, allElements, selElements, categorySelectedParametersXmlFile);
        }

        /// <summary>
        /// Same setup as ShowDialog2, with an extra true flag on the browser Init. It returns true
        /// instead of opening the form, so the caller shows it modelessly.
        /// </summary>
        public bool ShowDialog2Modless(Autodesk.Revit.UI.ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                elementBrowser.controler = FormController;
                if (FormController is ElementInfoControlerModify2)
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, true))
            {
                if (Progress.IsShown)
                    Progress.Hide();
                return false;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }
            if (Progress.IsShown)
                Progress.Hide();
            if (elementBrowser.controler is IModifyElementsController2)
                ((IModifyElementsController2)elementBrowser.controler).InitController(ref elementBrowser);
            if (FormMultiConfigurationController != null)
                FormMultiConfigurationController.InitController(ref elementBrowser,true);
            return true;
        }
		#region InitializaComponents
		/// <summary>
		/// Stays null unless designer components are added, and Dispose checks for that.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private TableLayoutPanel tableLayoutPanelFormControls;
		private Button buttonAdjustView;
		private Button buttonOK;
		private Button buttonCancel;
		private SplitContainer splitContainerMain;
		/// <summary>
		/// Public so that callers and controllers can reach the browsers directly, for example when
		/// passing elementBrowser by ref to InitController.
		/// </summary>
		public ElementBrowserModify2 elementBrowser;
		public ElementBrowser4Symbols elementBrowserSymbols;

		/// <summary>
		/// Lays out a horizontal split: the element browser fills the top panel, and the bottom
		/// panel holds the symbol browser with the button row anchored bottom-right. Layout stays
		/// suspended until every child is added, so sizes are computed once.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainerMain = new SplitContainer();
			this.tableLayoutPanelFormControls = new TableLayoutPanel();
			this.buttonAdjustView = new Button();
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.elementBrowser = new ElementBrowserModify2();
			this.elementBrowserSymbols = new ElementBrowser4Symbols();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
			this.splitContainerMain.Panel1.SuspendLayout();
			this.splitContainerMain.Panel2.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
			this.tableLayoutPanelFormControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainerMain
			// 
			this.splitContainerMain.Dock = DockStyle.Fill;
			this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
			this.splitContainerMain.Name = "splitContainerMain";
			this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainerMain.Panel1.Controls.Add(this.elementBrowser);
			this.splitContainerMain.Panel2.Controls.Add(this.tableLayoutPanelFormControls);
			this.splitContainerMain.Panel2.Controls.Add(this.elementBrowserSymbols);
			this.splitContainerMain.Size = new System.Drawing.Size(894, 483);
			this.splitContainerMain.SplitterDistance = 290;
			this.splitContainerMain.TabIndex = 2;
			// 
			// tableLayoutPanelFormControls
			// 
			this.tableLayoutPanelFormControls.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.tableLayoutPanelFormControls.AutoSize = true;
			this.tableLayoutPanelFormControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanelFormControls.ColumnCount = 3;
			this.tableLayoutPanelFormControls.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelFormControls.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelFormControls.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelFormControls.Controls.Add(this.buttonAdjustView, 0, 0);
			this.tableLayoutPanelFormControls.Controls.Add(this.buttonOK, 1, 0);
			this.tableLayoutPanelFormControls.Controls.Add(this.buttonCancel, 2, 0);
			this.tableLayoutPanelFormControls.Location = new System.Drawing.Point(636, 157);
			this.tableLayoutPanelFormControls.Name = "tableLayoutPanelFormControls";
			this.tableLayoutPanelFormControls.RowCount = 1;
			this.tableLayoutPanelFormControls.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelFormControls.Size = new System.Drawing.Size(258, 29);
			this.tableLayoutPanelFormControls.TabIndex = 38;
			// 
			// buttonAdjustView
			// 
			this.buttonAdjustView.AutoSize = true;
			this.buttonAdjustView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.buttonAdjustView.Location = new System.Drawing.Point(3, 3);
			this.buttonAdjustView.MinimumSize = new System.Drawing.Size(80, 0);
			this.buttonAdjustView.Name = "buttonAdjustView";
			this.buttonAdjustView.Size = new System.Drawing.Size(80, 23);
			this.buttonAdjustView.TabIndex = 0;
			this.buttonAdjustView.Text = "Adjust View";
			this.buttonAdjustView.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.buttonCancel.Location = new System.Drawing.Point(175, 3);
			this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.TabIndex = 0;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.AutoSize = true;
			this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.buttonOK.Location = new System.Drawing.Point(89, 3);
			this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(80, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// elementBrowser
			// 
			this.elementBrowser.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.elementBrowser.Dock = DockStyle.Fill;
			this.elementBrowser.Location = new System.Drawing.Point(0, 0);
			this.elementBrowser.Name = "elementBrowser";
			this.elementBrowser.Size = new System.Drawing.Size(894, 314);
			this.elementBrowser.TabIndex = 0;
			// 
			// elementBrowserSymbols
			// 
			this.elementBrowserSymbols.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.elementBrowserSymbols.Dock = DockStyle.Fill;
			this.elementBrowserSymbols.Location = new System.Drawing.Point(0, 0);
			this.elementBrowserSymbols.Name = "elementBrowserSymbols";
			this.elementBrowserSymbols.Size = new System.Drawing.Size(894, 165);
			this.elementBrowserSymbols.TabIndex = 1;
			// 
			// InsertElements
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(894, 483);
			this.Controls.Add(this.splitContainerMain);
			this.Name = "tstFormSplitContainer";
			this.ShowIcon = false;
			this.Text = "Insert Elements";
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.Panel2.ResumeLayout(false);
			this.splitContainerMain.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
			this.splitContainerMain.ResumeLayout(false);
			this.tableLayoutPanelFormControls.ResumeLayout(false);
			this.tableLayoutPanelFormControls.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region Dispose
		/// <summary>
		/// Disposes the designer container when it exists, then lets the base form dispose its
		/// controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
