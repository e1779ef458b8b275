/*
 * Shows Revit elements in a grid through the hosted ElementBrowserModify2 and lets the user review
 * or edit them, as a modal dialog or as a modeless window. Each entry point gathers elements from
 * the current Revit selection, from an element-to-related-elements dictionary, or from opening
 * data. It then settles on a parameter XML file name and a caption suffix, and hands everything to
 * the browser. The setup order is fixed: the browser's Init with the file name runs first, then
 * the browser's controller is assigned, then the browser is loaded with data, and only then do the
 * single controller and the multi-configuration controller get their InitController calls. Callers
 * set FormController, FormMultiConfigurationController, CategoryIds and the mode flags before they
 * call any entry point. Window position, size and splitter distance live in static fields, so
 * FormClosing saves them and the next instance's Load restores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using System.Data;
using System.Drawing;
using Tallenex.Revit.LE.Extentions.BID;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.Common.Openings.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Enums;
using Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class MODIFY2_TEST : System.Windows.Forms.Form, Utilities.F1Help, IExitCodes
    {
        /// <summary>
        /// When true and the browser has a non-null SelectedCategories, ShowDialog2 and
        /// ShowDialog2Modless load schedulable fields from the active document into the browser
        /// before it is displayed.
        /// </summary>
        public bool CheckForScheduleColumns = false;

        /// <summary>
        /// Joins the base caption to the category suffix. SelectedCategoriesChanged locates the
        /// suffix by the first occurrence of this string, so a base caption that already contains
        /// it is cut at that point.
        /// </summary>
        private string formCaptionSeparator = " - ";

        private ToolStripMenuItem menuItemUpdateRoomSpace;
        private ToolStripMenuItem menuItemInsertSpaceBySelectedRooms;
        /// <summary>
        /// Stored by the four-argument constructor, together with _initialFile.
        /// </summary>
        public string _initialDirectory = String.Empty;
        public string _initialFile = String.Empty;

        private bool collectAssemblyCategories = false;
        /// <summary>
        /// Static, so the last closed window's bounds carry over to every later instance in the
        /// same process. FormClosing writes these fields and SetPosition reads them, and a
        /// locationX of 0 is taken to mean nothing has been saved yet.
        /// </summary>
        private static int locationX = 0;
        private static int locationY = 0;
        private static int height = 0;
        private static int width = 0;
        private static int splitterDistance = 0;
        /// <summary>
        /// Set by every entry point and by SetCommandData, and overwritten on each call.
        /// </summary>
        private ExternalCommandData commandData = null;

        /// <summary>
        /// Caption suffix. It starts as null and is passed by ref to the controller and the
        /// browser, either of which may change it. The ShowDialog paths turn null into "" before
        /// using it.
        /// </summary>
        private string selectedCategoriesName = null;

        public bool _createAdditionalMenuForDataReader = false;
        private bool _createUpdateRoomSpaceMenuItem;

        /// <summary>
        /// Allow-list of category integer ids. When it is null, CheckCategories accepts every
        /// category. It is also passed to the browser's Init methods and to the controller's file
        /// lookup.
        /// </summary>
        public HashSet<int> CategoryIds;

        public bool insertion = true;
        /// <summary>
        /// Read only by the modal branch of buttonAdjustView_Click, where true minimizes the form
        /// instead of closing it.
        /// </summary>
        public bool MinimizeFormOnAdjustView = false;

        /// <summary>
        /// When true, OnActivated re-selects the browser's elements in the project each time the
        /// form is activated.
        /// </summary>
        public bool RefreshActiveViewAfterFormIsActivated = false;

        /// <summary>
        /// Kept in step with the browser's own LoadOptions by SetLoadOptions.
        /// </summary>
        private Modify2LoadOptions LoadOptions;
        public string LibraryLocation;
        /// <summary>
        /// When null, each entry point builds a fresh ElementInfoControlerModify2 named from the
        /// parameter file. When set, this one instance is re-Init'ed with the current file names on
        /// each use and also resolves the parameter file from the selection.
        /// </summary>
        public ElementInfoControlerModify2 FormController = null;
        /// <summary>
        /// Initialized after the browser's controller in every path. The opening entry points
        /// create one themselves when it is null, and Load and CloseDataRefresh reapply its sort
        /// filter.
        /// </summary>
        public MultiConfigurationController2 FormMultiConfigurationController = null;
        /// <summary>
        /// Assigned only by the parameter-list constructor, and only when the list is non-empty.
        /// GetAgregattedGroups copies it onto the controller before reading the filter.
        /// </summary>
        private List<ParameterInfo> FormDefaultParameters = null;
        public string BidLibraryLocation = null;

        /// <summary>
        /// Set to AdjustView by the modal Adjust View button so that the caller can tell that close
        /// apart from Cancel.
        /// </summary>
        public FormExitCodes ExitCode = FormExitCodes.NotDefined;

        /// <summary>
        /// When true, the Shown handler asks the browser to restore its saved state.
        /// </summary>
        public bool RestoreState = false;

        /// <summary>
        /// When true, Load skips the position restore, the WindowState reset and the sort filter
        /// reapply.
        /// </summary>
        public bool AdjustViewMode = false;

        /// <summary>
        /// Stored by ShowDialogOPENINGS2MODLESS and called with true by
        /// RefreshCutOpeningStructuralData.
        /// </summary>
        private Action<bool> RefreshChangesCutOpening = null;

        /// <summary>
        /// Final modal step shared by ShowDialog: it configures the browser for the given elements
        /// and opens the form. If the browser's Init returns false, it hides the progress window
        /// and returns Cancel without showing anything. Otherwise the caption gets the category
        /// suffix, the controllers are initialized against the loaded browser, schedule fields are
        /// loaded when requested, and ShowDialog blocks until the form closes.
        /// </summary>
        public DialogResult ShowDialog2(ExternalCommandData commandData, List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            // The progress window stays up through the potentially slow browser loading. Both
            // exits below hide it only if it is still shown.
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            // The file-name Init runs before a controller is attached, and the data Init runs
            // after it, so this order must stay as it is.
            this.elementBrowser.Init(categorySelectedParametersXmlFile);
            elementBrowser.BidLibraryLocation = this.BidLibraryLocation;
            // The controller names derive from the file name, e.g. "sp_Walls.xml" gives the
            // grouping name "grouping_sp_Walls.xml".
            if (FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                this.elementBrowser.controler = FormController;
                // A shared FormController is re-Init'ed here so that it follows this call's file
                // rather than a file from an earlier use.
                var fc = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (fc != null)
                    fc.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            // Loads elements and selection into the browser; true here differs from the trailing
            // true passed in ShowDialog2Modless. The browser may rewrite selectedCategoriesName
            // through the ref.
            if (this.elementBrowser.Init(commandData, allDocuments, elements, selectedElements, this.CategoryIds, true, ref selectedCategoriesName))
            {
                // This path leaves the caption unchanged when the suffix equals
                // GlobalConstantsBid.Default_Global. The other entry points append any non-blank
                // suffix.
                if (!String.IsNullOrWhiteSpace(selectedCategoriesName) && selectedCategoriesName != GlobalConstantsBid.Default_Global)
                {
                    this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
                }
            }
            else
            {
                if (Tallenex.Gui.Forms.Progress.IsShown)
                    Tallenex.Gui.Forms.Progress.Hide();
                return DialogResult.Cancel;
            }

            if (Tallenex.Gui.Forms.Progress.IsShown)
                Tallenex.Gui.Forms.Progress.Hide();

            // Only controllers that implement IModifyElementsController2 get InitController, and
            // only after the browser holds its data.
            var fmc = this.elementBrowser.controler as IModifyElementsController2;
            if (fmc != null)
                fmc.InitController(ref this.elementBrowser);

            // The multi-configuration controller is initialized after the single controller, so it
            // sees the browser with that controller already set up.
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            // With SelectedCategories null the schedulable fields are left unchanged. Fields are
            // always read from the active document, whichever documents supplied the elements.
            if (CheckForScheduleColumns && elementBrowser.SelectedCategories != null)
            {
                // An empty list is read without a category filter, like several categories.
                if (elementBrowser.SelectedCategories.Count != 1)
                    elementBrowser._schedulableFields = Tallenex.Revit.LE.Extentions.Migrate2013.Schedules.ScheduleManager.GetCategorySchedulableFields(commandData.Application.ActiveUIDocument.Document, ElementId.InvalidElementId);
                else
                    elementBrowser._schedulableFields = Tallenex.Revit.LE.Extentions.Migrate2013.Schedules.ScheduleManager.GetCategorySchedulableFields(commandData.Application.ActiveUIDocument.Document, elementBrowser.SelectedCategories.First().Id);
            }

            // Closing through Adjust View uses Close, and Close on a modal form yields Cancel, so
            // callers check ExitCode to tell the two apart.
            return this.ShowDialog();
        }

    

        /// <summary>
        /// Modeless counterpart of ShowDialog2: the same browser and controller setup, but the form
        /// is not shown. It passes an extra trailing true to the browser's Init, does not copy
        /// BidLibraryLocation, and appends any non-blank suffix. It returns false when the browser
        /// Init fails and true when the caller should call Show.
        /// </summary>
        public bool ShowDialog2Modless(ExternalCommandData commandData, List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                this.elementBrowser.controler = FormController;
                var fc = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (fc != null)
                    fc.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (this.elementBrowser.Init(commandData, allDocuments, elements, selectedElements, this.CategoryIds, true, ref selectedCategoriesName, true))
            {
                if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
                {
                    this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
                }
            }
            else
            {
                if (Tallenex.Gui.Forms.Progress.IsShown)
                    Tallenex.Gui.Forms.Progress.Hide();
                // The form stays hidden and is not modified beyond the browser setup already done.
                return false;
            }

            if (Tallenex.Gui.Forms.Progress.IsShown)
                Tallenex.Gui.Forms.Progress.Hide();

            var fmc = this.elementBrowser.controler as IModifyElementsController2;
            if (fmc != null)
                fmc.InitController(ref this.elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            if (CheckForScheduleColumns && elementBrowser.SelectedCategories != null)
            {
                if (elementBrowser.SelectedCategories.Count != 1)
                    elementBrowser._schedulableFields = Tallenex.Revit.LE.Extentions.Migrate2013.Schedules.ScheduleManager.GetCategorySchedulableFields(commandData.Application.ActiveUIDocument.Document, ElementId.InvalidElementId);
                else
                    elementBrowser._schedulableFields = Tallenex.Revit.LE.Extentions.Migrate2013.Schedules.ScheduleManager.GetCategorySchedulableFields(commandData.Application.ActiveUIDocument.Document, elementBrowser.SelectedCategories.First().Id);
            }

            // The browser is ready, but the caller still has to display the form.
            return true;
        }

        /// <summary>
        /// Attaches or detaches the browser's schedule cell-formatting handler, then refreshes the
        /// grid so the cells repaint with or without it. Removing a handler that is not attached
        /// has no effect, while two true calls in a row attach it twice. Any exception is
        /// swallowed.
        /// </summary>
        public void OnSchedulableFieldColorCheckBoxChanged(bool isChecked)
        {
            try
            {
                if (isChecked)
                {
                    this.elementBrowser.CellFormatting += this.elementBrowser.DataGridView_CellFormattingSchedule;
                }
                else
                {
                    this.elementBrowser.CellFormatting -= this.elementBrowser.DataGridView_CellFormattingSchedule;
                }
                this.elementBrowser.bidBrowser.DataGridView.Refresh();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the controls, localizes the form and the browser's inner bidBrowser, then sets
        /// the three button texts from their own string keys. It subscribes to category changes,
        /// which rewrite the caption, and to the grid context menu's Opening event.
        /// </summary>
        public MODIFY2_TEST()
        {
            InitializeComponent();
            if (this.DesignMode)
                return;
            Mui.Localization.SetControlsText(this);

            Mui.Localization.SetControlText(this.elementBrowser.bidBrowser);
            this.buttonAdjustView.Text = Mui.Localization.GetString("buttonAdjustView");
            this.buttonCancel.Text = Mui.Localization.GetString("buttonCancel");
            this.buttonOK.Text = Mui.Localization.GetString("buttonOK");

            // The browser passes the new category text as the sender, which
            // SelectedCategoriesChanged casts back to a string.
            this.elementBrowser.SelectedCategoriesChanged += new EventHandler(SelectedCategoriesChanged);

            this.elementBrowser.bidBrowser.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(cmGrid_Opening);
        }

        /// <summary>
        /// base.OnActivated runs first so Activated subscribers see the event. The re-selection
        /// then runs on every activation, including each return to the form from Revit.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if(RefreshActiveViewAfterFormIsActivated)
            {
                this.elementBrowser._bem.SelectElementsInProject(true);
            }
        }

        /// <summary>
        /// A null or empty list leaves FormDefaultParameters null, so GetAgregattedGroups keeps the
        /// controller's own defaults.
        /// </summary>
        public MODIFY2_TEST(List<ParameterInfo> defaultParameters)
            : this()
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
        /// Runs the default constructor first, so localization and the event wiring are already in
        /// place.
        /// </summary>
        public MODIFY2_TEST(bool createAdditionMenu) : this()
        {
            _createAdditionalMenuForDataReader = createAdditionMenu;
        }

        /// <summary>
        /// Chains through the one-flag constructor, and so through the default constructor as well.
        /// </summary>
        public MODIFY2_TEST(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile)
            : this(createAdditionMenu)
        {
            _createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;
        }

        /// <summary>
        /// Replaces or removes the caption's category suffix. For example, a caption of "Edit -
        /// Walls" with a sender of "Doors" becomes "Edit - Doors", and with a blank sender it
        /// becomes "Edit". A caption with no separator gets the separator and the sender appended.
        /// A sender that is not a string throws on the cast, and the catch ignores it.
        /// </summary>
        public void SelectedCategoriesChanged(object sender, EventArgs e)
        {
            try
            {
                string selectedCaregories = (string)sender;
                int selectedIndex = this.Text.IndexOf(formCaptionSeparator);
                if (selectedIndex != -1)
                {
                    if (!string.IsNullOrWhiteSpace(selectedCaregories))
                    {
                        this.Text = this.Text.Substring(0, selectedIndex) + formCaptionSeparator + selectedCaregories;
                    }
                    else
                    {
                        this.Text = this.Text.Substring(0, selectedIndex);
                    }
                }
                else
                {
                    this.Text = this.Text + formCaptionSeparator + selectedCaregories;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lets a caller supply the command data without going through an entry point.
        /// </summary>
        public void SetCommandData(ExternalCommandData commandData)
        {
            this.commandData = commandData;
        }

        /// <summary>
        /// Opens the browser in type mode for the Walls category only, across every document
        /// DocumentManager returns for the active document. The element list is passed in empty. No
        /// progress window or controller setup is done on this path.
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, bool showOnlyCategoryTypes, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            List<Autodesk.Revit.DB.Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            HashSet<int> categoryFilter= new HashSet<int>() { (int)BuiltInCategory.OST_Walls };

            this.elementBrowser.InitTypes(commandData, allDocuments, elements, categoryFilter);

            return this.ShowDialog();
        }

        /// <summary>
        /// Main modal entry point, driven by the current Revit selection. It collects the selected
        /// elements and their distinct categories, rejects categories outside CategoryIds, settles
        /// the parameter file and caption suffix, and picks field groups from the filter. It then
        /// wraps every non-type element of those categories from all documents. Finally it
        /// registers the categories with the browser and hands over to ShowDialog2. It returns
        /// Cancel when the categories are not allowed or the controller yields no file.
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            // Elements with no category are skipped, so they are neither selected nor counted. The
            // HashSet keeps each category id once however many elements share it.
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    categories.Add(element.Category.Id);
                    ElementInfoCS ei = new ElementInfoCS(element, true);
                    selectedElements.Add(ei);
                }
            }

            List<Autodesk.Revit.DB.Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            
            string categorySelectedParametersXmlFile = string.Empty;
            // A caller-supplied file name wins over both automatic choices below.
            if (!String.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }
        
            // An empty selection passes this check, since it has no categories to reject.
            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return DialogResult.Cancel;
            }

            // Without a controller the file name follows fixed rules; with one, the controller
            // chooses it.
            if (this.FormController == null)
            {
                // With no file passed and exactly one category, the first selected element names the
                // parameter file, e.g. category "Walls" gives "sp_Walls.xml".
                if (String.IsNullOrEmpty(categorySelectedParametersXmlFile) && categories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        categorySelectedParametersXmlFile = "sp_" + element.Category.Name + ".xml";
                        selectedCategoriesName = element.Category.Name;
                        // Only the first element is needed, because all selected elements share
                        // the single category.
                        break;
                    }
                }
                else if (String.IsNullOrEmpty(categorySelectedParametersXmlFile))
                {
                    // Several categories, or none, fall back to the shared default file and an
                    // empty caption suffix, when the caller passed no file name.
                    categorySelectedParametersXmlFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                // The controller can cancel by returning null, optionally with a message. A file
                // name passed by the caller skips the lookup entirely.
                string message = null;
                if (String.IsNullOrEmpty(categorySelectedParametersXmlFile))
                {
                    categorySelectedParametersXmlFile = this.FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }

                if (categorySelectedParametersXmlFile == null)
                {
                    if (message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }
                    return DialogResult.Cancel;
                }

                // The categories are passed on even when the caller supplied the file name.
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }

            }

            // Later code concatenates the suffix and passes it by ref, so null is turned into "".
            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }

            // Collection below fills only these groups; see GetAgregattedGroups for how they are
            // built.
            ElementInfoCS.ElementFieldGroups groups = this.GetAgregattedGroups(categorySelectedParametersXmlFile);

            ElementFilter filter;
            ElementFilterSelected filterSelected;
            ElementInfoControlerModify2 controller = null;
            if (this.FormController == null)
            {
                controller = new ElementInfoControlerModify2(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controller = this.FormController;
                controller.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            
            controller.GetFilter(out filter, out filterSelected);
            // Every non-type element of each selected category in each document is wrapped and
            // filled for the chosen groups. Elements from a document whose PathName differs from
            // the active document are read-only; e.g. walls from a second open model with another
            // path can be viewed but not edited. Selected elements reach this list only through
            // this collection, as separate wrappers created with false.
            foreach (ElementId category in categories)
            {
                foreach (Autodesk.Revit.DB.Document doc in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    foreach (Element element4 in collector.OfCategoryId(category).WhereElementIsNotElementType())
                    {
                        ElementInfoCS item = new ElementInfoCS(element4, false);
                        item.InitalizeFieldsByGroups(element4, allDocuments, false, groups);
                        if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            item.ReadOnly = true;
                        }
                        elements.Add(item);
                    }
                }
            }

            // A multi-configuration controller that already holds elements replaces both lists,
            // and the collection above is discarded.
            if (this.FormMultiConfigurationController != null && FormMultiConfigurationController.AllElements != null)
            {
                elements = FormMultiConfigurationController.AllElements;
                selectedElements = FormMultiConfigurationController.SelectedElements;
            }

            // Categories are registered before ShowDialog2 calls the browser's data Init.
            this.elementBrowser.SetSelectedCategories(allDocuments, categories);

            return this.ShowDialog2(commandData, allDocuments, elements, selectedElements, categorySelectedParametersXmlFile);
        }

        /// <summary>
        /// Returns false as soon as one category's IntegerValue is missing from CategoryIds. For
        /// example, with CategoryIds {10, 20}, the categories {10} pass and {10, 30} fail at 30. An
        /// empty set passes, and so does a null CategoryIds. Each category scans the whole
        /// allow-list.
        /// </summary>
        private bool CheckCategories(HashSet<ElementId> categories)
        {
            if (this.CategoryIds == null)
            {
                return true;
            }

            foreach (ElementId cat in categories)
            {
                bool found = false;
                foreach (int c in CategoryIds)
                {
                    if(c == cat.IntegerValue)
                    {
                        found=true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Prepares the form for interference-run results without showing it; the caller displays
        /// it afterwards. Each dictionary key and each element in its list is selected and listed,
        /// and entries that throw or lack a category are skipped one by one. File and suffix
        /// resolution matches ShowDialog, but every listed group is requested. The browser receives
        /// the dictionary, the element-to-space map and the run manager. Failures return silently.
        /// </summary>
        public void ShowDialog(ExternalCommandData commandData, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            foreach (KeyValuePair<Element, List<Element>> kvp in elementsDictionary)
            {
                try
                {
                    if (kvp.Key != null && kvp.Key.Category != null && kvp.Key.Category.Id != null)
                    {
                        categories.Add(kvp.Key.Category.Id);
                        ElementInfoCS ei = new ElementInfoCS(kvp.Key, true);
                        selectedElements.Add(ei);
                        // List.Add keeps repeats, so an element listed under several keys appears
                        // in elements once per listing.
                        elements.Add(ei);
                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            foreach (Element elementAux in kvp.Value)
                            {
                                try
                                {
                                    if (elementAux != null && elementAux.Category != null && elementAux.Category.Id != null)
                                    {
                                        categories.Add(elementAux.Category.Id);
                                        ElementInfoCS eiAux = new ElementInfoCS(elementAux, true);
                                        selectedElements.Add(eiAux);
                                        elements.Add(eiAux);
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

            List<Autodesk.Revit.DB.Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string categorySelectedParametersXmlFile = string.Empty;
            if (!String.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }

            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return;
            }

            if (this.FormController == null)
            {
                if (String.IsNullOrEmpty(categorySelectedParametersXmlFile) && categories.Count == 1)
                {
                    // Even here the single-category file name comes from the first element of the
                    // Revit selection, not from the dictionary.
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        categorySelectedParametersXmlFile = "sp_" + element.Category.Name + ".xml";
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                    if (String.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    {
                        categorySelectedParametersXmlFile = "sp_Default.xml";
                        selectedCategoriesName = "";
                    }
            }
            else
            {
                string message = null;
                if (String.IsNullOrEmpty(categorySelectedParametersXmlFile))
                {
                    categorySelectedParametersXmlFile = this.FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }

                if (categorySelectedParametersXmlFile == null)
                {
                    if (message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }
                    return;
                }

                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }

            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }


            // getAllGroups true widens the groups whenever the filter lists at least one group.
            ElementInfoCS.ElementFieldGroups groups = this.GetAgregattedGroups(categorySelectedParametersXmlFile, true);

            ElementFilter filter;
            ElementFilterSelected filterSelected;

            ElementInfoControlerModify2 controller = null;
            if (this.FormController == null)
            {
                controller = new ElementInfoControlerModify2(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controller = this.FormController;
                controller.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            controller.GetFilter(out filter, out filterSelected);

            // Unlike ShowDialog2, the progress window appears only after file resolution and group
            // selection are done.
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);
            if (this.FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                this.elementBrowser.controler = FormController;
                var fc = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (fc != null)
                    fc.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            // A false result means the browser could not load. The method then hides the progress
            // window and returns without a message.
            if (elementBrowser.Init(commandData, elementsDictionary, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager))
            {
                if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
                {
                    this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
                }
            }
            else
            {
                if (Tallenex.Gui.Forms.Progress.IsShown)
                    Tallenex.Gui.Forms.Progress.Hide();
                return;
            }

            if (Tallenex.Gui.Forms.Progress.IsShown)
                Tallenex.Gui.Forms.Progress.Hide();

            // Same post-load initialization as ShowDialog2, but no schedule-field load and no
            // dialog follow.
            var fmc = this.elementBrowser.controler as IModifyElementsController2;
            if (fmc != null)
                fmc.InitController(ref this.elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
        }

        /// <summary>
        /// Same flow as the previous overload, using the table-based interference run. It also
        /// passes the relation and additional-info tables to the browser, and the file name
        /// argument has no default here. Like that overload, it leaves showing the form to the
        /// caller.
        /// </summary>
        public void ShowDialog(ExternalCommandData commandData, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager, string CategorySelectedParameterXmlFile, DataTable ElementRelations, DataTable AditionalInfo)
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            foreach (KeyValuePair<Element, List<Element>> kvp in elementsDictionary)
            {
                try
                {
                    if (kvp.Key != null && kvp.Key.Category != null && kvp.Key.Category.Id != null)
                    {
                        categories.Add(kvp.Key.Category.Id);
                        ElementInfoCS ei = new ElementInfoCS(kvp.Key, true);
                        selectedElements.Add(ei);
                        elements.Add(ei);
                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            foreach (Element elementAux in kvp.Value)
                            {
                                try
                                {
                                    if (elementAux != null && elementAux.Category != null && elementAux.Category.Id != null)
                                    {
                                        categories.Add(elementAux.Category.Id);
                                        ElementInfoCS eiAux = new ElementInfoCS(elementAux, true);
                                        selectedElements.Add(eiAux);
                                        elements.Add(eiAux);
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

            List<Autodesk.Revit.DB.Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string categorySelectedParametersXmlFile = string.Empty;
            if (!String.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }

            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return;
            }

            if (this.FormController == null)
            {
                if (String.IsNullOrEmpty(categorySelectedParametersXmlFile) && categories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        categorySelectedParametersXmlFile = "sp_" + element.Category.Name + ".xml";
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                    if (String.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    {
                        categorySelectedParametersXmlFile = "sp_Default.xml";
                        selectedCategoriesName = "";
                    }
            }
            else
            {
                string message = null;
                if (String.IsNullOrEmpty(categorySelectedParametersXmlFile))
                {
                    categorySelectedParametersXmlFile = this.FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }

                if (categorySelectedParametersXmlFile == null)
                {
                    if (message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }
                    return;
                }

                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }

            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }


            // Every listed group is requested, matching the previous overload.
            ElementInfoCS.ElementFieldGroups groups = this.GetAgregattedGroups(categorySelectedParametersXmlFile, true);

            ElementFilter filter;
            ElementFilterSelected filterSelected;

            ElementInfoControlerModify2 controller = null;
            if (this.FormController == null)
            {
                controller = new ElementInfoControlerModify2(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controller = this.FormController;
                controller.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            controller.GetFilter(out filter, out filterSelected);

            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);
            if (this.FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                this.elementBrowser.controler = FormController;
                var fc = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (fc != null)
                    fc.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            // The two DataTables are the only input this overload adds to the browser's Init.
            if (elementBrowser.Init(commandData, elementsDictionary, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager, ElementRelations, AditionalInfo))
            {
                if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
                {
                    this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
                }
            }
            else
            {
                if (Tallenex.Gui.Forms.Progress.IsShown)
                    Tallenex.Gui.Forms.Progress.Hide();
                return;
            }

            if (Tallenex.Gui.Forms.Progress.IsShown)
                Tallenex.Gui.Forms.Progress.Hide();

            var fmc = this.elementBrowser.controler as IModifyElementsController2;
            if (fmc != null)
                fmc.InitController(ref this.elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
        }

        /// <summary>
        /// Modal entry point for openings data supplied as a DataTable. Without a FormController it
        /// uses a Modify2BidCntroller, so no grouping names are set on this path. The browser loads
        /// through InitOpenings with the linked-document information. When no multi-configuration
        /// controller exists, one is created under the key "BEMC01", and a sort-filter controller
        /// is wired to the browser's row-filter event.
        /// </summary>
        public DialogResult ShowDialogOPENINGS(ExternalCommandData commandData, DataTable dtEPP, List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                this.elementBrowser.controler = new Tallenex.Revit.LE.Extentions.BID.Controllers.Modify2BidCntroller();
            }
            else
            {
                this.elementBrowser.controler = FormController;
                var fc = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (fc != null)
                    fc.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            // The browser decides whether anything can be shown; false returns Cancel without
            // opening the form.
            if (this.elementBrowser.InitOpenings(commandData, allDocuments, elements, selectedElements, this.CategoryIds, dtEPP, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, false))
            {
                if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
                {
                    this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
                }
            }
            else
            {
                if (Tallenex.Gui.Forms.Progress.IsShown)
                    Tallenex.Gui.Forms.Progress.Hide();
                return DialogResult.Cancel;
            }

            if (Tallenex.Gui.Forms.Progress.IsShown)
                Tallenex.Gui.Forms.Progress.Hide();

            var fmc = this.elementBrowser.controler as IModifyElementsController2;
            if (fmc != null)
                fmc.InitController(ref this.elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            else
            {
                // Stored on the field so that Load later finds it and reapplies its sort filter.
                FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                // The sort-filter controller is reachable only through this event subscription.
                SortFilterControllerOpenings sfs = new SortFilterControllerOpenings("BEMC01\\_SFS");
                elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sfs.SetRowFilter);
            }
            return this.ShowDialog();
        }

        /// <summary>
        /// Same flow as ShowDialogOPENINGS, but rows arrive as element and DataRow pairs along with
        /// the full opening list. The browser's InitOpenings2 receives null for both relation
        /// tables.
        /// </summary>
        public DialogResult ShowDialogOPENINGS2(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings)
        {
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                this.elementBrowser.controler = new Tallenex.Revit.LE.Extentions.BID.Controllers.Modify2BidCntroller();
            }
            else
            {
                this.elementBrowser.controler = FormController;
                var fc = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (fc != null)
                    fc.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (this.elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, this.CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings, null, null, false))
            {
                if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
                {
                    this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
                }
            }
            else
            {
                if (Tallenex.Gui.Forms.Progress.IsShown)
                    Tallenex.Gui.Forms.Progress.Hide();
                return DialogResult.Cancel;
            }

            if (Tallenex.Gui.Forms.Progress.IsShown)
                Tallenex.Gui.Forms.Progress.Hide();

            var fmc = this.elementBrowser.controler as IModifyElementsController2;
            if (fmc != null)
                fmc.InitController(ref this.elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            else
            {
                FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                SortFilterControllerOpenings sfs = new SortFilterControllerOpenings("BEMC01\\_SFS");
                elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sfs.SetRowFilter);
            }
            return this.ShowDialog();
        }

        /// <summary>
        /// Modeless openings entry point: it stores the refresh callback, loads the browser through
        /// InitOpenings2 with the relation tables, and marks the browser for modeless transactions.
        /// The cut-opening multi-configuration controller it supplies or reuses gets
        /// RefreshCutOpeningStructuralData as its refresh callback. When the browser has a _bem,
        /// grid selection changes are synced to Revit. It returns false if loading fails and true
        /// when the caller should show the form.
        /// </summary>
        public bool ShowDialogOPENINGS2MODLESS(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings, DataTable ElementRelations, DataTable AditionalInfo, Action<bool> RefreshChanges)
        {
            RefreshChangesCutOpening = RefreshChanges;
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                // Without a FormController this path uses the interference command controller.
                this.elementBrowser.controler = new Tallenex.Revit.LE.Extentions.Utilities.Modify2CommonCommandsForInterference();
            }
            else
            {
                this.elementBrowser.controler = FormController;
                var fc = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (fc != null)
                    fc.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }


            if (this.elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, this.CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings, ElementRelations, AditionalInfo, false))
            {
                if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
                {
                    this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
                }
            }
            else
            {
                if (Tallenex.Gui.Forms.Progress.IsShown)
                    Tallenex.Gui.Forms.Progress.Hide();
                return false;
            }

            if (Tallenex.Gui.Forms.Progress.IsShown)
                Tallenex.Gui.Forms.Progress.Hide();

            var fmc = this.elementBrowser.controler as IModifyElementsController2;
            if (fmc != null)
                fmc.InitController(ref this.elementBrowser);

            // Set before the multi-configuration controller is initialized, so that controller
            // sees the modeless flag.
            this.elementBrowser.bidBrowser.initTransaction4Modless = true;

            if (FormMultiConfigurationController != null)
            {
                // Only a ShowOpeningHostControl gets the refresh callback; other existing
                // controller types are initialized without it.
                ShowOpeningHostControl cos = FormMultiConfigurationController as ShowOpeningHostControl;
                if (cos != null)
                    cos.refreshCallback = RefreshCutOpeningStructuralData;
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                SortFilterControllerOpenings sfs = new SortFilterControllerOpenings("BEMC01\\_SFS");
                elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sfs.SetRowFilter);
            }
            else
            {
                // The new controller is stored on the field, so Load and CloseDataRefresh use it
                // as well.
                CutOpeningStructMultiConfController cos = new CutOpeningStructMultiConfController("BEMC01");
                cos.refreshCallback = RefreshCutOpeningStructuralData;
                FormMultiConfigurationController = cos;
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                SortFilterControllerOpenings sfs = new SortFilterControllerOpenings("BEMC01\\_SFS");
                elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sfs.SetRowFilter);
            }

            // Without a _bem there is no selection sync.
            if (this.elementBrowser._bem != null)
            {
                this.elementBrowser.BidBrowser.dataGridView.SelectionChanged += dataGridView_SelectionChanged;
            }

            return true;
        }

        /// <summary>
        /// Syncs the Revit view with the grid selection while the dynamic section box is checked
        /// and _bem reports both deletion completed and loading done. Those flags are read again
        /// after the selected elements are fetched. Nothing happens while the tree view has focus.
        /// Every exception is swallowed.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.elementBrowser._bem != null && this.elementBrowser._bem.CheckBoxDynamicSectionBox != null && this.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked && this.elementBrowser._bem._deleteCompleted && this.elementBrowser._bem._isLoaded)
                {
                    List<Autodesk.Revit.DB.Element> elements =this.elementBrowser.GetSelectedElements();

                    if (elements != null && elements.Count > 0 && !this.elementBrowser.BidBrowser.TreeView.Focused && this.elementBrowser._bem._deleteCompleted && this.elementBrowser._bem._isLoaded)
                    {
                        Autodesk.Revit.DB.Element element = elements[0];
                        Autodesk.Revit.DB.Document document = this.elementBrowser.commandData.Application.ActiveUIDocument.Document;
                        // For a linked element, the first selected row's OpeningInfo leads to the
                        // opening's form family instance, which may live in the linked document.
                        // Its location point is mapped into host coordinates by the link
                        // instance's transform. If any of that throws, for example when no link
                        // instance is found, the catch skips straight to the general handler
                        // below.
                        if (ElementInfoCS.IsElementLinked(element, document))
                        {
                            try
                            {
                                OpeningInfo ei = this.elementBrowser.GetSelectedRows()[0].Cells["OpeningInfo"].Value as OpeningInfo;
                                if (ei != null)
                                {
                                    Autodesk.Revit.DB.FamilyInstance openingCutFormJobFamily = null;
                                    Autodesk.Revit.DB.Element openingElement = ElementInfoCS.GetElement(document, ei.openingUID);

                                    Autodesk.Revit.DB.Instance linkedInstance = ElementInfoCS.GetElement(document, ei.linkedInstancesUID) as Autodesk.Revit.DB.Instance;
                                    string linkedInstancesUID = null;
                                    if (linkedInstance != null)
                                    {
                                        linkedInstancesUID = linkedInstance.UniqueId;
                                    }
                                    // Switching to the linked document matters because the form
                                    // family instance is looked up by its UniqueId in that
                                    // document.
                                    LinkedDocumentInformation link = DocumentManager.GetLinkedDocument(this.elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, linkedInstancesUID);
                                    if (link != null)
                                    {
                                        document = link.document;
                                    }

                                    openingCutFormJobFamily = ElementInfoCS.GetElement(document, ei.formOpeningFromUID) as Autodesk.Revit.DB.FamilyInstance;

                                    Autodesk.Revit.DB.XYZ pointExtrusion = MyGeometry.GetLocationPointPoint(openingCutFormJobFamily);

                                    Autodesk.Revit.DB.XYZ pointExtrusionTransformed = linkedInstance.GetTransform().OfPoint(pointExtrusion);

                                    Autodesk.Revit.DB.Element hostElement=null;
                                    // When no related row or host element is found, hostElement
                                    // stays null and is passed on as null.
                                    try
                                    {
                                        hostElement = (this.elementBrowser.BidBrowser.GetRelatedRows(ei.openingUID, this.elementBrowser.BidBrowser._dataTable)[0]["AGAElementHid"] as ElementInfoCS).Element;
                                    }
                                    catch
                                    {
                                    }

                                    this.elementBrowser._bem._bidBrowser_ElementAfterSelectCutOpeningLinked(element, hostElement, pointExtrusionTransformed,null);
                                }
                            }
                            catch
                            {
                            }
                        }

                        // Runs for every selection that passed the checks, linked or not, with all
                        // selected elements.
                        this.elementBrowser._bem._bidBrowser_ElementAfterSelect(elements);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the stored refresh callback, if any, then rebuilds the browser tree. It returns
        /// true even when either step throws.
        /// </summary>
        public bool RefreshCutOpeningStructuralData(string fileName)
        {
            try
            {
                if (RefreshChangesCutOpening != null)
                {
                    RefreshChangesCutOpening(true);
                }
            
                elementBrowser.bidBrowser.UpdateTree();
            }
            catch
            {

            }
            return true;
        }

        /// <summary>
        /// Builds the field-group flags from the controller's selected filter, starting from
        /// Common. For example, Groups {"Host"} gives Common|Host. With getAllGroups, Groups
        /// {"Common"} gives Common|Architectural|Host|Mechanical|Cost|Assembly. Empty Groups with
        /// non-empty Fields replace the result with GroupUtils.GetAgregattedGroupsFromFields. A
        /// null filterSelected, or empty Groups and Fields, leaves only Common. The names are
        /// matched exactly, and "Costs" maps to Cost.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {
            ElementInfoControlerModify2 controller = null;
            if (this.FormController == null)
            {
                controller = new ElementInfoControlerModify2(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                // A shared FormController is re-Init'ed here, so this call also switches it to
                // this file.
                controller = this.FormController;
                controller.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // Copied onto the controller before GetFilter reads its filter.
            if (FormDefaultParameters != null && FormDefaultParameters.Count > 0)
            {
                controller.FormDefaultParameters = FormDefaultParameters;
            }
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            controller.GetFilter(out filter, out filterSelected);
            
            ElementInfoCS.ElementFieldGroups groups = ElementInfoCS.ElementFieldGroups.Common;
            try
            {
                if (filterSelected != null)
                {
                    foreach (string group in filterSelected.Groups)
                    {
                        if (group == "Architectural" || getAllGroups)
                        {
                            groups = groups | ElementInfoCS.ElementFieldGroups.Architectural;
                        }

                        if (group == "Common")
                        {
                            groups = groups | ElementInfoCS.ElementFieldGroups.Common;
                        }
                        if (group == "Host" || getAllGroups)
                        {
                            groups = groups | ElementInfoCS.ElementFieldGroups.Host;
                        }
                        if (group == "Mechanical" || getAllGroups)
                        {
                            groups = groups | ElementInfoCS.ElementFieldGroups.Mechanical;
                        }
                        if (group == "Costs" || getAllGroups)
                        {
                            groups = groups | ElementInfoCS.ElementFieldGroups.Cost;
                        }
                        if (group == "Assembly" || getAllGroups)
                        {
                            groups = groups | ElementInfoCS.ElementFieldGroups.Assembly;
                        }
                    }
                    // This fallback drops the Common starting value unless the field-based result
                    // includes it.
                    if (filterSelected.Groups.Count == 0 && filterSelected.Fields.Count != 0)
                    {
                        groups = GroupUtils.GetAgregattedGroupsFromFields(filterSelected, filter);
                    }
                }
            }
            catch
            {
            }
            return groups;
        }

        /// <summary>
        /// False leaves the first generic button visible but disabled. True disposes it, which in
        /// WinForms also removes it from its parent. If the button is null, nothing happens.
        /// </summary>
        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            
            if (this.elementBrowser.bidBrowser.GenericButton1 != null && !destrouButton)
            {
                this.elementBrowser.bidBrowser.GenericButton1.Visible = true;
                this.elementBrowser.bidBrowser.GenericButton1.Enabled = false;
            }
            else if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton)
            {
                try
                {
                    this.elementBrowser.bidBrowser.GenericButton1.Dispose();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs once the form is first displayed, after Load has restored the window bounds.
        /// </summary>
        private void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (RestoreState)
                this.elementBrowser.RestoreFormState();
        }

        /// <summary>
        /// Restores the saved bounds and forces the normal window state with them. It then
        /// reapplies the multi-configuration controller's sort filter, if one exists.
        /// AdjustViewMode skips all three steps.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            if (!AdjustViewMode)
            {
                SetPosition();

                this.WindowState = FormWindowState.Normal;

                if (FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
                {
                    FormMultiConfigurationController.SetSortFilter();
                }
            }
        }

        /// <summary>
        /// With nothing saved (locationX is 0) the form opens at 100,100 with its designer size. A
        /// window saved exactly at X 0 is therefore treated as unsaved. A splitter distance out of
        /// range for the current size throws, and the catch keeps the default.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                Size = new System.Drawing.Size(width, height);

                try
                {
                    this.elementBrowser.bidBrowser.splitContainer1.SplitterDistance = splitterDistance;
                }
                catch
                {
                }
            }
            else
            {
                Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Saves the bounds into the static fields for the next instance, using RestoreBounds when
        /// minimized so that the minimized placement is not stored. The dynamic section box choice
        /// is kept only when the form closes with OK. The clash-dependence value is saved whenever
        /// its checkbox exists.
        /// </summary>
        private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Minimized ? this.RestoreBounds : this.Bounds;
            locationX = bounds.X;
            locationY = bounds.Y;
            height = bounds.Height;
            width = bounds.Width;
            try
            {
                splitterDistance = this.elementBrowser.bidBrowser.splitContainer1.SplitterDistance;
            }
            catch
            {
            }

            if (elementBrowser != null && elementBrowser._bem != null && elementBrowser._bem.CheckBoxDynamicSectionBox != null && this.DialogResult == DialogResult.OK)
            {
                ElementBrowserModify2.dynamicCheckboxCheckedSessionVar = elementBrowser._bem.CheckBoxDynamicSectionBox.Checked;
            }

            try
            {
                if(elementBrowser!=null && elementBrowser.bidBrowser !=null && elementBrowser.bidBrowser.CheckBoxInverseTreeDependence !=null)
                    elementBrowser.bidBrowser.SetClashDepenedenceSessionValue();
                      
            }
            catch
            {
            }
        }

        /// <summary>
        /// The browser is notified before the result is set and the form closes.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            elementBrowser.ButtonCancelClicked();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Modeless: the browser reloads its data and the form stays open. Modal: ExitCode becomes
        /// AdjustView and the form closes, or with MinimizeFormOnAdjustView it minimizes, in which
        /// case the caller's ShowDialog has not returned yet.
        /// </summary>
        public void buttonAdjustView_Click(object sender, EventArgs e)
        {
            if (!this.Modal)
                this.elementBrowser.RefreshDataHEAVY(false, true);
            else
            {                
                ExitCode = FormExitCodes.AdjustView;
                if (!MinimizeFormOnAdjustView)
                    this.Close();
                else
                    this.WindowState = FormWindowState.Minimized;
            }                
        }

        /// <summary>
        /// Setting OK before Close lets FormClosing keep the section box choice.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Reloads the browser according to its load option: Partial reloads from the sort filter,
        /// any other option reloads the configuration. It then reapplies the multi-configuration
        /// sort filter. Exceptions are logged and do not propagate.
        /// </summary>
        public void CloseDataRefresh()
        {
            try
            {
                if (elementBrowser.LoadOptions == Modify2LoadOptions.Partial)
                {
                    elementBrowser.RefreshAllDataFromSortFilter();
                }
                else
                {
                    elementBrowser.RefreshConfiguration();
                }

                if (FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
                {
                    FormMultiConfigurationController.SetSortFilter();
                }
            }
            catch(Exception exc)
            {
                DebugUtilities.WriteLine(" CloseDataRefresh()  ", exc);
            }
        }
        /// <summary>
        /// Wired to HelpRequested, so F1 opens the help regardless of which control has focus.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        /// <summary>
        /// Modeless version of ShowDialog: the same selection handling, category check, file
        /// resolution and element collection. It does not take the multi-configuration controller's
        /// stored element lists, and it finishes through ShowDialog2Modless. It returns false for
        /// disallowed categories or a controller cancel; otherwise it returns ShowDialog2Modless's
        /// result, and the caller must show the form.
        /// </summary>
        public bool ShowDialogModless(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    categories.Add(element.Category.Id);
                    selectedElements.Add( new ElementInfoCS(element, true));
                }
            }

            List<Autodesk.Revit.DB.Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);


            string categorySelectedParametersXmlFile = string.Empty;
            if (!String.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }
          
            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return false;
            }

            if (this.FormController == null)
            {
                if (String.IsNullOrEmpty(categorySelectedParametersXmlFile) && categories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        categorySelectedParametersXmlFile = "sp_" + element.Category.Name + ".xml";
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else if (String.IsNullOrEmpty(categorySelectedParametersXmlFile))
                {
                    categorySelectedParametersXmlFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }

            }
            else
            {
                string message = null;
                if (String.IsNullOrEmpty(categorySelectedParametersXmlFile))
                {
                    categorySelectedParametersXmlFile = this.FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData,CategoryIds);
                }

                if (categorySelectedParametersXmlFile == null)
                {
                    if (message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }
                    return false;
                }

                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }

            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }

            ElementInfoCS.ElementFieldGroups groups = this.GetAgregattedGroups(categorySelectedParametersXmlFile);

            ElementFilter filter;
            ElementFilterSelected filterSelected;

            ElementInfoControlerModify2 controller = null;
            if (this.FormController == null)
            {
                controller = new ElementInfoControlerModify2(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controller = this.FormController;
                controller.Init(@"grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            controller.GetFilter(out filter, out filterSelected);
            foreach (ElementId category in categories)
            {
                foreach (Autodesk.Revit.DB.Document doc in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    foreach (Element element4 in collector.OfCategoryId(category).WhereElementIsNotElementType())
                    {
                        ElementInfoCS item = new ElementInfoCS(element4, false);
                        item.InitalizeFieldsByGroups(element4, allDocuments, false, groups);
                        if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            item.ReadOnly = true;
                        }
                        elements.Add(item);
                    }
                }
            }
            
            this.elementBrowser.SetSelectedCategories(allDocuments, categories);
            return this.ShowDialog2Modless(commandData, allDocuments, elements, selectedElements, categorySelectedParametersXmlFile);
        }

        /// <summary>
        /// Sets the option on both the form and the browser; CloseDataRefresh reads the browser's
        /// copy.
        /// </summary>
        public void SetLoadOptions(Modify2LoadOptions loadOptions)
        {
            this.LoadOptions = loadOptions;
            this.elementBrowser.LoadOptions = loadOptions;
        }
    }
}
