/*
 * Gathers Revit elements and hands them to an element browser control, where the user views and
 * edits them. Each ShowDialog variant first collects categories and elements (from the Revit
 * selection, a dictionary of elements, or lists supplied by the caller). It then picks a parameter
 * XML file name and works out which field groups to load. After that it sets up a controller,
 * initializes the browser, links the controllers to it, and either shows the form modally or
 * returns so the caller can show it. FormController, FormMultiConfigurationController, CategoryIds
 * and FormDefaultParameters are read on every call, so set them before calling any entry point.
 * The static position fields carry window bounds from one instance to the next: FormClosing stores
 * them and Load restores them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Utilities.ExtensibleStorages;
using Tallenex.Revit.LorroZo.Connection.ExtensibleStorages;
using Tallenex.Revit.LorroZo.Connection.DataSerializations;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.Revit.LorroZo.Common.Controls.ExtensibleStorages;
using Tallenex.Revit.LorroZo.InterferenceCheck.Results;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Common.Enums;
using Tallenex.Revit.LorroZo.Common.Controls.GridExtension;
using Tallenex.Revit.LorroZo.Common.Controls.GridExtension.ExtensibleStorages;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Common.Ribbon.ExtensibleStorages;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
using System.Data;
using Tallenex.Revit.LorroZo.Common.Openings;
using Tallenex.Revit.LorroZo.BID;
using Tallenex.Revit.LorroZo.BID.Controllers;
using static Tallenex.Revit.LorroZo.Common.ElementInfoCS;
using ElementFilter = Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.ElementFilter;

namespace Tallenex.Revit.LorroZo.InsertElements.ByCategory
{
    public partial class InsertElements_00 : System.Windows.Forms.Form, Tallenex.Revit.LorroZo.Utilities.F1Help, Tallenex.Revit.LorroZo.Common.Interfaces.IExitCodes
    {
        /// <summary>
        /// Marks where the base caption ends and the category suffix starts.
        /// SelectedCategoriesChanged looks for the first occurrence, so a base caption that already
        /// contains " - " would be cut at that point.
        /// </summary>
        private string formCaptionSeparator = " - ";
        public bool _createAdditionalMenuForDataReader;
        private bool _createUpdateRoomSpaceMenuItem;
        /// <summary>
        /// Stored here by SetCommandData and by every ShowDialog2 and openings entry point.
        /// CloseDataRefresh reads the active UI document from it, so it must be set before that
        /// method runs.
        /// </summary>
        private Autodesk.Revit.UI.ExternalCommandData commandData;
        /// <summary>
        /// Holds the category text that is appended to the caption. It is passed by ref to the
        /// controller and browser initializers, which may replace it or set it to null. Each entry
        /// point turns null into "" before using it. The value is never reset between calls, so an
        /// earlier value survives when a branch does not assign it.
        /// </summary>
        private string selectedCategoriesName = String.Empty;

        private string _initialDirectory = string.Empty;
        private string _initialFile = string.Empty;

        /// <summary>
        /// Lists the allowed category ids as integers. Null means any category is accepted (see
        /// CheckCategories). The set is also passed on to the controller and the browser
        /// initializers.
        /// </summary>
        public HashSet<int> CategoryIds;
        public bool insertion = true;
        /// <summary>
        /// When true, Adjust View minimizes the form instead of closing it, so the same instance
        /// stays open and can be restored.
        /// </summary>
        public bool MinimizeFormOnAdjustView;
        /// <summary>
        /// When true, every activation of the form (not just the first) asks the browser to select
        /// its elements in the project again.
        /// </summary>
        public bool RefreshActiveViewAfterFormIsActivated;

        public string LibraryLocation;
        /// <summary>
        /// When null, each entry point builds a new controller of its own. When set, this one
        /// instance is reused and is re-initialized with the grouping and parameter file names on
        /// every call.
        /// </summary>
        public Tallenex.Revit.LorroZo.Common.Controls.ElementInfoControlerModify2 FormController;
        /// <summary>
        /// If set and its AllElements is non-null, ShowDialog uses its element lists instead of the
        /// ones it just collected. The openings entry points create one when this field is null.
        /// </summary>
        public Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.MultiConfigurationController2 FormMultiConfigurationController;
        /// <summary>
        /// Assigned only from a non-empty list. While it stays null, GetAgregattedGroups leaves the
        /// controller's own default parameters unchanged.
        /// </summary>
        private List<Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo> FormDefaultParameters;
        /// <summary>
        /// Set to AdjustView or RefreshData so the caller knows why the form closed. OK and Cancel
        /// do not touch it, so it keeps any earlier value.
        /// </summary>
        public FormExitCodes ExitCode;

        private bool collectAssemblyCategories = false;
        /// <summary>
        /// These are static, so all instances of this form in the process share them. FormClosing
        /// writes them and SetPosition reads them. A locationX of 0 counts as "nothing stored yet",
        /// so a window closed with its left edge at x = 0 reopens at (100, 100) at its designer
        /// size.
        /// </summary>
        private static int locationX, locationY, height, width;
        /// <summary>
        /// When true, the Shown handler asks the browser to restore its saved state once the form
        /// is on screen.
        /// </summary>
        public bool RestoreState;

        #region Constructors
        /// <summary>
        /// Builds the controls and, outside the designer, localizes their texts and subscribes to
        /// the browser events. Every other constructor chains to this one.
        /// </summary>
        public InsertElements_00()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                // Replaces the designer texts of the form and its controls with localized strings
                // before any caption suffix is appended.
                Tallenex.Mui.Localization.SetControlsText(this);

                // Events
                elementBrowser.SelectedCategoriesChanged += new System.EventHandler(this.SelectedCategoriesChanged);

                this.elementBrowser.bidBrowser.cmGrid.Opening += cmGrid_Opening;
            }
        }

        /// <summary>
        /// Runs on every activation, including when the user switches back from Revit after Adjust
        /// View minimized the form.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (RefreshActiveViewAfterFormIsActivated)
            {
                  elementBrowser._bem.SelectElementsInProject(true);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="defaultParameters"></param>
        public InsertElements_00(List<Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo> defaultParameters) : this()
        {
            // A null or empty list leaves FormDefaultParameters null, so the controller keeps its
            // own defaults.
            if (defaultParameters != null && defaultParameters.Count > 0)
            {
                FormDefaultParameters = defaultParameters;
            }
        }
        
        private void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        
        public InsertElements_00(bool createAdditionMenu) : this()
        {
            // Only records the flag; nothing else in this form reads it.
            _createAdditionalMenuForDataReader = createAdditionMenu;
        }

        /// <summary>
        /// Chains through the single-flag constructor, so InitializeComponent and the event wiring
        /// still run first.
        /// </summary>
        public InsertElements_00(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile) : this(createAdditionMenu)
        {
            _createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;
        }


        #region Events
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SelectedCategoriesChanged(object sender, EventArgs e)
        {
            // Any exception, including an invalid cast of the sender, is swallowed and the caption
            // stays as it was.
            try
            {
                // The event passes the new category names as the sender object, not as event data.
                string categoriesName = (string)sender;

                // For example, with Text "Modify - Walls" and new names "Doors", the index is 6
                // and the result is "Modify - Doors". An empty or blank name trims the caption
                // back to "Modify".
                int index = this.Text.IndexOf(this.formCaptionSeparator);

                if (index != -1)
                {
                    if (!string.IsNullOrWhiteSpace(categoriesName))
                        this.Text = this.Text.Substring(0, index) + this.formCaptionSeparator + categoriesName;
                    else
                        this.Text = this.Text.Substring(0, index);
                }
                else
                {
                    // When there is no separator yet, it is appended even if categoriesName is
                    // empty, so the next call finds it and can rewrite the suffix.
                    this.Text = this.Text + this.formCaptionSeparator + categoriesName;
                }
            }
            catch { }
        }
        #endregion
        #endregion

        /// <summary>
        /// Lets a caller supply the Revit context without going through a ShowDialog overload.
        /// </summary>
        public void SetCommandData(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            this.commandData = commandData;
        }

        /// <summary>
        /// Browses element types. It passes an empty element list and a category set holding only
        /// the walls built-in category to InitTypes, then shows the form modally.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog(ExternalCommandData commandData, bool showOnlyCategoryTypes, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();

            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            // This local set hides the CategoryIds field, so the field is neither read nor changed
            // here.
            HashSet<int> CategoryIds = new HashSet<int>() { (int)BuiltInCategory.OST_Walls };

            elementBrowser.InitTypes(commandData, allDocuments, elements, CategoryIds);

            return ShowDialog();
        }
        #region AC
        /// <summary>
        /// Modal entry point for the current Revit selection. It collects every instance of each
        /// selected category from all documents, not just the selected elements, then passes
        /// everything to ShowDialog2.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            // A selected element without a category is skipped. Because categories is a set,
            // selecting ten walls adds the walls category only once.
            foreach (Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (e != null && e.Category != null)
                {
                    categories.Add(e.Category.Id);
                    selectedElements.Add(new ElementInfoCS(e, true));
                }
            }

            var allDocuments   = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            var categorySelectedParametersXmlFile = string.Empty;
            // A caller-supplied file name is used only while FormController is set. Without a
            // controller, the branch below always overwrites it.
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }
            // Every selected category must be in CategoryIds. An empty selection passes, and later
            // falls to the default file.
            if (!CheckCategories(categories))
            {
                Tallenex.Revit.LorroZo.Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return DialogResult.Cancel;
            }
            if (FormController == null)
            {
                // With a single category, the parameter file is named after it, for example
                // "sp_Walls.xml". The name comes from the first element of the current Revit
                // selection that has a category.
                if (categories.Count == 1)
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
                    // Reached for zero or for two or more categories; both load the shared default
                    // parameter file.
                    categorySelectedParametersXmlFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                string message = null;
                // The controller picks the file only when the caller gave none. A null result
                // means cancel, with an optional message for the user.
                if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                {
                    categorySelectedParametersXmlFile = FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }
                if (categorySelectedParametersXmlFile == null)
                {
                    if (message != null)
                    {
                        Tallenex.Revit.LorroZo.Utilities.Utilities.ShowText(message);
                    }
                    return DialogResult.Cancel;
                }
                else
                {
                    // The controller's default configuration is told which categories are being
                    // edited before the browser is set up.
                    if(FormController.DefaultConfiguration != null)
                    {
                        FormController.DefaultConfiguration.SetCategoryData(categories);
                    }
                }
            }
            // The ref call above may have set the name to null. "" keeps the later
            // IsNullOrWhiteSpace checks and caption code simple.
            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }
            
            // Decides which field groups each collected element loads. That call also initializes
            // FormController with the same names, so a shared controller is initialized again just
            // below.
            ElementInfoCS.ElementFieldGroups agregattedGroup = GetAgregattedGroups(categorySelectedParametersXmlFile);

            // Get filter
            ElementFilter f;
            ElementFilterSelected fs;
            ElementInfoControlerModify2 controler = null;

            if (FormController == null)
            {
                // The grouping name is the parameter file name with a "grouping_" prefix, for
                // example "sp_Walls.xml" becomes "grouping_sp_Walls.xml".
                controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controler = FormController;
                controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            controler.GetFilter(out f, out fs);
            

            // One collector pass runs per category and document, so two categories and three
            // documents mean six passes. Only instances are gathered, because element types are
            // excluded.
            foreach (ElementId c in categories)
            {

                foreach (Document doc in allDocuments)
                {
                    FilteredElementCollector el = new FilteredElementCollector(doc);

                    foreach (Element element in el.OfCategoryId(c).WhereElementIsNotElementType())
                    {
                        ElementInfoCS e = new ElementInfoCS(element, false);   // be sure that no instance edit of type reflect to other instances of the same type 

                        e.InitalizeFieldsByGroups(element, allDocuments, false, agregattedGroup);
                        // An element is editable only when its document's path matches the active
                        // document's path; elements from any other document are shown read-only.
                        if(commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            e.ReadOnly = true;
                        }
                        elements.Add(e);
                    }
                }
            }
            // A multi-configuration controller that already holds elements replaces both lists, so
            // the elements collected above are discarded in that case.
            if(FormMultiConfigurationController != null)
            {
                if (FormMultiConfigurationController.AllElements != null)
                {
                    elements = FormMultiConfigurationController.AllElements;
                    selectedElements = FormMultiConfigurationController.SelectedElements;
                }
            }            

            return ShowDialog2(commandData, allDocuments, elements, selectedElements, categorySelectedParametersXmlFile);
        }

        /// <summary>
        /// Returns false as soon as one category is missing from CategoryIds, comparing integer
        /// ids. For example, with CategoryIds {walls} and a selection of walls and doors, the doors
        /// make it false. A null whitelist or an empty set returns true.
        /// </summary>
        private bool CheckCategories(HashSet<ElementId> categories)
        {
            if(CategoryIds == null)
            {
                return true;
            }
            foreach(ElementId id in categories)
            {
                bool found = false;
                foreach(int Cid in CategoryIds)
                {
                    if (Cid == id.IntegerValue)
                    {
                        found = true;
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
        /// Shared final step of the modal flow. It shows progress, initializes the browser with the
        /// parameter file and controller, appends the category name to the caption, links the
        /// controllers to the browser, and then shows the form modally.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog2(ExternalCommandData commandData,
            List<Document>  allDocuments,
            List<ElementInfoCS>  elements, 
            HashSet<ElementInfoCS> selectedElements, 
            string categorySelectedParametersXmlFile)
        {
            // The progress window must be hidden on every exit. Both the failure branch and the
            // success path check IsShown and hide it.
            Tallenex.Gui.Forms.Progress.Show("Processing Data",true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();


            this.commandData = commandData;

            // The browser gets the parameter file before its controller is assigned and before the
            // full Init call below.
            elementBrowser.Init(categorySelectedParametersXmlFile);



            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                elementBrowser.controler = FormController;
                // This branch runs Init on the shared controller again, after the entry points
                // above may already have done so with the same names.
                if(FormController as ElementInfoControlerModify2 != null)
                {
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }



            // Passing false here is the modal setting; ShowDialog2Modless passes true. If
            // initialization fails, the form is never shown and Cancel is returned.
            if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName,false))
            {
                if (Tallenex.Gui.Forms.Progress.IsShown == true)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                return DialogResult.Cancel;
            }

            // The name is appended to whatever Text already holds. SelectedCategoriesChanged later
            // rewrites everything after the first separator.
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }
            if (Tallenex.Gui.Forms.Progress.IsShown == true)
            {
                Tallenex.Gui.Forms.Progress.Hide();
            }

            // Controllers are linked only after the browser is fully initialized, so they work on
            // a populated browser. A controller that does not implement the interface is skipped.
            Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2 e = elementBrowser.controler as Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2;
            if (e != null)
            {
                e.InitController(ref this.elementBrowser);                
            }
            if (FormMultiConfigurationController != null)
            {
                // The multi-configuration controller is linked last, after the element controller.
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
                         
            return ShowDialog();
        }
        #endregion


        // SPACES
        #region AC
        /// <summary>
        /// 
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="elementsDictionary"></param>
        /// <param name="elementSpaceDictionary"></param>
        /// <param name="CategorySelectedParameterXmlFile"></param>
        public void ShowDialog(ExternalCommandData commandData, Dictionary< Element, List<Element> > elementsDictionary, Dictionary<int, int> elementSpaceDictionary, I_InterferenceRun InterferenceRunManager, string CategorySelectedParameterXmlFile = "")
        {
            // Spaces entry point. It shows exactly the dictionary's keys and their related
            // elements, all marked as selected, and prepares the form but returns without
            // displaying it, leaving that to the caller.
            List<ElementInfoCS> elements = new  List<ElementInfoCS>();
            HashSet<ElementId> categories = new  HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            foreach (KeyValuePair<Element, List<Element>> dicValue in elementsDictionary)
            {
                 // An exception from one dictionary entry skips only that entry. The inner try
                 // does the same for each related element.
                 try
                {
                    if(dicValue.Key != null && dicValue.Key.Category != null && dicValue.Key.Category.Id !=  null)
                    {
                        categories.Add(dicValue.Key.Category.Id);
                        ElementInfoCS elementInfo = new  ElementInfoCS(dicValue.Key,true);
                        selectedElements.Add(elementInfo);
                        // Unlike ShowDialog, no collector runs; the form lists only these
                        // elements.
                        elements.Add(elementInfo);  // Adding the Selected Elements to the data that will be shown in the form
                        if (dicValue.Value != null && dicValue.Value.Count > 0)
                        {
                            foreach (Element e in dicValue.Value)
                            {
                                try
                                {
                                    if (e != null && e.Category != null && e.Category.Id != null)
                                    {
                                        categories.Add(e.Category.Id);
                                        ElementInfoCS elementChildInfo = new ElementInfoCS(e, true);
                                        selectedElements.Add(elementChildInfo);
                                        elements.Add(elementChildInfo);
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
            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            var categorySelectedParametersXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }
            // A category found only among the related elements must also be in CategoryIds,
            // otherwise the message is shown and the method returns.
            if (!CheckCategories(categories))
            {
                Tallenex.Revit.LorroZo.Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return;
            }
            if (FormController == null)
            {
                // The existing comment below explains the source of the name. Keys without a
                // category are skipped, and with a single category every remaining key shares it.
                if (categories.Count == 1)
                {
                    // The file name is taken from the dictionary keys, not from the active Revit
                    // selection.
                    foreach (KeyValuePair<Element, List<Element>> dicValue in elementsDictionary)
                    {
                        if (dicValue.Key == null || dicValue.Key.Category == null) continue;
                        categorySelectedParametersXmlFile = "sp_" + dicValue.Key.Category.Name + ".xml";
                        selectedCategoriesName = dicValue.Key.Category.Name;
                        break;
                    }
                }
                else
                {
                    // Here a caller-supplied file name is kept; the default is used only when none
                    // was given.
                    if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    {
                        categorySelectedParametersXmlFile = "sp_Default.xml";
                        selectedCategoriesName = "";
                    }
                }
            }
            else
            {
                string message = null;
                if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                {
                    // The controller still receives the active Revit selection rather than the
                    // dictionary's elements.
                    categorySelectedParametersXmlFile = FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }
                if (categorySelectedParametersXmlFile == null)
                {
                    if (message != null)
                    {
                        Tallenex.Revit.LorroZo.Utilities.Utilities.ShowText(message);
                    }
                    return;
                }
                else
                {
                    if (FormController.DefaultConfiguration != null)
                    {
                        FormController.DefaultConfiguration.SetCategoryData(categories);
                    }
                }
            }
            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }
            // Passing true loads every field group whenever the filter lists at least one group
            // (see GetAgregattedGroups).
            ElementInfoCS.ElementFieldGroups agregattedGroup = GetAgregattedGroups(categorySelectedParametersXmlFile, true);

            // Get filter

            ElementFilter f;
            ElementFilterSelected fs;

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
            controler.GetFilter(out f, out fs);




            // Progress is shown only now, after the file and controller choices, and must be
            // hidden on both exits below.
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
                if(FormController as ElementInfoControlerModify2 != null)
                {
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            // This overload also takes the element dictionary, the element-to-space id map and the
            // interference run manager.
            if (!elementBrowser.Init(commandData, elementsDictionary,allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName,elementSpaceDictionary,InterferenceRunManager))
            {
                if (Tallenex.Gui.Forms.Progress.IsShown == true)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                // Returns silently, with no message, when the browser refuses the data.
                return;
            }
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }
            if (Tallenex.Gui.Forms.Progress.IsShown == true)
            {
                Tallenex.Gui.Forms.Progress.Hide();
            }

            Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2 controler2 = elementBrowser.controler as Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2;
            if (controler2 != null)
            {
                controler2.InitController(ref this.elementBrowser);
            }
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
        }

        /// <summary>
        /// Openings entry point backed by a data table. Without a FormController it uses a
        /// Modify2BidCntroller. Without a multi-configuration controller it creates one and hooks
        /// up the openings row filter, then shows the form modally.
        /// </summary>
        public DialogResult ShowDialogOPENINGS(ExternalCommandData commandData, DataTable dtEPP, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {
            
            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            
            this.commandData = commandData;

            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                // This default controller is not an ElementInfoControlerModify2, so no grouping
                // file Init is called for it.
                elementBrowser.controler = new Modify2BidCntroller();
            }
            else
            {
                elementBrowser.controler = FormController;
                if (FormController as ElementInfoControlerModify2 != null)
                {
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }


            // Calls InitOpenings with the data table and the linked document data. On false,
            // progress is hidden and Cancel is returned.
            if (!elementBrowser.InitOpenings(commandData, allDocuments, elements, selectedElements, CategoryIds, dtEPP, ref selectedCategoriesName, SelectedLinkedDocumentInformationData,false))
            {
                if (Tallenex.Gui.Forms.Progress.IsShown == true)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                return DialogResult.Cancel;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }
            if (Tallenex.Gui.Forms.Progress.IsShown == true)
            {
                Tallenex.Gui.Forms.Progress.Hide();
            }

            Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2 e = elementBrowser.controler as Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2;
            if (e != null)
            {
                e.InitController(ref this.elementBrowser);
            }
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            else
            {
                // The new controller is stored in the field, so a later call on the same form
                // takes the branch above and does not add a second row filter handler.
                FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                var sfs = new SortFilterControllerOpenings("BEMC01\\_SFS");
                // From here on, the browser's row filter requests are routed to the openings sort
                // and filter controller.
                this.elementBrowser.bidBrowser.SetRowFilterEvent += sfs.SetRowFilter;
            }
            return ShowDialog();
        }

        /// <summary>
        /// Same flow as ShowDialogOPENINGS, but the rows arrive as element and data row pairs, and
        /// the list of all openings is also passed. The two trailing optional browser inputs are
        /// passed as null.
        /// </summary>
        public DialogResult ShowDialogOPENINGS2(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings)
        {

            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();


            this.commandData = commandData;

            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                // As in ShowDialogOPENINGS, this default controller skips the grouping file Init.
                elementBrowser.controler = new Modify2BidCntroller();
            }
            else
            {
                elementBrowser.controler = FormController;
                if (FormController as ElementInfoControlerModify2 != null)
                {
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }


            // False is the modal flag here, matching ShowDialogOPENINGS; failure returns Cancel
            // after hiding progress.
            if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData,allOpenings, null,null,false))
            {
                if (Tallenex.Gui.Forms.Progress.IsShown == true)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                return DialogResult.Cancel;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }
            if (Tallenex.Gui.Forms.Progress.IsShown == true)
            {
                Tallenex.Gui.Forms.Progress.Hide();
            }

            Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2 e = elementBrowser.controler as Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2;
            if (e != null)
            {
                e.InitController(ref this.elementBrowser);
            }
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            else
            {
                // A created multi-configuration controller is kept in the field, so the row filter
                // is subscribed only once per form instance.
                FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                var sfs = new SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += sfs.SetRowFilter;
            }         
            return ShowDialog();
        }


        /// <summary>
        /// Modeless version of ShowDialogOPENINGS2. Its default controller is
        /// Modify2CommonCommandsForInterference, and it returns true after preparing the form
        /// without showing it, so the caller displays it.
        /// </summary>
        public bool ShowDialogOPENINGS2MODLESS(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings)
        {

            Tallenex.Gui.Forms.Progress.Show("Processing Data", true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();


            this.commandData = commandData;

            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
            {
                elementBrowser.controler = new Modify2CommonCommandsForInterference();
            }
            else
            {
                elementBrowser.controler = FormController;
                if (FormController as ElementInfoControlerModify2 != null)
                {
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }


            // The browser is initialized exactly as in ShowDialogOPENINGS2. On false, progress is
            // hidden and false is returned, so the caller knows not to display the form.
            if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings, null, null,false))
            {
                if (Tallenex.Gui.Forms.Progress.IsShown == true)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                return false;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }
            if (Tallenex.Gui.Forms.Progress.IsShown == true)
            {
                Tallenex.Gui.Forms.Progress.Hide();
            }

            Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2 e = elementBrowser.controler as Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2;
            if (e != null)
            {
                e.InitController(ref this.elementBrowser);
            }
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            else
            {
                FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                var sfs = new SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += sfs.SetRowFilter;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// 
        /// </summary>
        /// <param name="categorySelectedParametersXmlFile"></param>
        /// <returns></returns>
        public Tallenex.Revit.LorroZo.Common.ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {
            // Besides computing the result, this initializes FormController (when set) and may
            // push FormDefaultParameters into it, so callers see that controller re-initialized.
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
            if(FormDefaultParameters != null && FormDefaultParameters.Count > 0)
            {
                controler.FormDefaultParameters = FormDefaultParameters;
            }
            ElementFilter f;
            ElementFilterSelected fs;
            controler.GetFilter(out f, out fs);

            // The result always includes Common, except when the fields-only path below replaces
            // it.
            ElementFieldGroups agregattedGroups = ElementFieldGroups.Common;
            try
            {
                if (fs != null)
                    {
                    // Each recognized group name adds its flag; "Costs" maps to Cost. For example,
                    // {"Host", "Costs"} gives Common | Host | Cost. With getAllGroups true, any
                    // non-empty group list adds all five optional flags.
                    foreach (string groupName in fs.Groups)
                    {
                        if (groupName == "Architectural" || getAllGroups == true)
                        {
                            agregattedGroups = agregattedGroups | ElementFieldGroups.Architectural;
                        }
                        if (groupName == "Common")
                        {
                            agregattedGroups = agregattedGroups | ElementFieldGroups.Common;
                        }
                        if (groupName == "Host" || getAllGroups == true)
                        {
                            agregattedGroups = agregattedGroups | ElementFieldGroups.Host;
                        }
                        if (groupName == "Mechanical" || getAllGroups == true)
                        {
                            agregattedGroups = agregattedGroups | ElementFieldGroups.Mechanical;
                        }
                        if (groupName == "Costs" || getAllGroups == true)
                        {
                            agregattedGroups = agregattedGroups | ElementFieldGroups.Cost;
                        }
                        if (groupName == "Assembly" || getAllGroups == true)
                        {
                            agregattedGroups = agregattedGroups | ElementFieldGroups.Assembly;
                        }
                    }
                    // Used only when the filter names no groups but does list fields. Its result
                    // replaces the accumulated flags instead of being combined with them.
                    if (fs.Groups.Count == 0 && fs.Fields.Count != 0)
                    {
                        agregattedGroups = GroupUtils.GetAgregattedGroupsFromFields(fs,f);
                    }
                }
            }
            catch
            {

            }
            // An exception while reading the filter returns whatever flags had been combined so
            // far, at minimum Common.
            return agregattedGroups;
        }

        #region OTHER

        /// <summary>
        /// With false, the browser's generic button stays visible but disabled. With true, it is
        /// disposed and any error is ignored. If the button is null, nothing happens.
        /// </summary>
        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton == false)
            {
                this.elementBrowser.bidBrowser.GenericButton1.Visible = true;
                this.elementBrowser.bidBrowser.GenericButton1.Enabled = false;
            }
            else if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton == true)
            {
                try
                {
                    this.elementBrowser.bidBrowser.GenericButton1.Dispose();
                }
                catch { }
            }
        }

        #endregion


        /// <summary>
        /// The browser state is restored only once the form is on screen.
        /// </summary>
        private void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (RestoreState)
            {
                elementBrowser.RestoreFormState();
            }

        }


        /// <summary>
        /// sets the position of the form
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            // The stored bounds are applied first, and the window state is then forced to Normal
            // so a form minimized at close does not reopen minimized.
            SetPosition();
            this.WindowState = FormWindowState.Normal;

            // The saved sort and filter are applied only when a multi-configuration controller
            // with a sort filter controller is present.
            if(FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
            {
                FormMultiConfigurationController.SetSortFilter();
            }
            

        }
        private void SetPosition()
        {

            // On the first use in the process the position is (100, 100) and the size stays at the
            // designer value.
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// stores the position and size of the form
        /// </summary>
        private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A minimized window reports bounds that are not useful to store, so RestoreBounds is
            // used instead. This keeps the saved position usable after Adjust View minimized the
            // form.
            System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Minimized ? this.RestoreBounds : this.Bounds;
            locationX = bounds.X;
            locationY = bounds.Y;

            height = bounds.Height;
            width = bounds.Width;
        }

        /// <summary>
        ///  reverts the changes already done in the browser
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The browser reverts its changes before the dialog result is set and the form closes.
            elementBrowser.ButtonCancelClicked();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// closes or minimizes the form so the view can be adjusted
        /// </summary>
        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            // The exit code is set first so the caller can tell this close apart from OK or
            // Cancel. When minimizing, the form stays open with the same code.
            ExitCode = FormExitCodes.AdjustView;
            if (MinimizeFormOnAdjustView)
            {
                this.WindowState = FormWindowState.Minimized;

            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// accepts the changes and closes the form
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            HashSet<ElementInfoCS> selectedElements = elementBrowser.selectedElements;

            foreach (ElementInfoCS eif in selectedElements)
            {
                ElementInfoCS eifs = new ElementInfoCS(eif.Element, true);
            }

            // ExitCode is not touched here, so callers should check the dialog result first.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }


        /// <summary>
        /// closes the form so the data can be refreshed
        /// </summary>
        public void CloseDataRefresh()
        {
            // Any exception is logged and the form stays open with ExitCode unchanged; for
            // example, this happens when the tree has no first child node.
            try
            {
                // When the grid is empty, the first child node of the tree is selected so the grid
                // fills again, and those grid elements are then selected in Revit.
                if (elementBrowser.bidBrowser.dataGridView.Rows.Count == 0)
                {
                    elementBrowser.bidBrowser.treeView.SelectedNode = elementBrowser.bidBrowser.treeView.Nodes[0].Nodes[0];
                    List<Element> notUpdatedRow = elementBrowser.GetGridViewElements();
                    SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, notUpdatedRow,true);
                }

                // The multi-configuration controller takes a snapshot of all the browser's
                // elements and is marked not loaded. On the next ShowDialog, its AllElements
                // replaces the freshly collected list.
                if (FormMultiConfigurationController != null)
                {
                    FormMultiConfigurationController.IsLoaded = false;
                    FormMultiConfigurationController.AllElements = elementBrowser.GetAllElements();
                    FormMultiConfigurationController.InitSelectedElements();
                }

                // RefreshData tells the caller to collect the data again and reopen the form.
                ExitCode = FormExitCodes.RefreshData;
                this.Close();
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" CloseDataRefresh()  ", ex);
            }
        }
        /// <summary>
        /// shows the help, F1
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            // Wired to the form's HelpRequested event, so F1 opens the help through
            // ConfigAppDomain.
            ConfigAppDomain.ShowHelp();
        }

        /// <summary>
        /// Modeless counterpart of the selection-based ShowDialog. It collects the same way but
        /// does not substitute the multi-configuration controller's elements. It returns false on
        /// cancel and true once the form is ready for the caller to show.
        /// </summary>
        public bool ShowDialogModless(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            foreach (Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (e != null && e.Category != null)
                {
                    categories.Add(e.Category.Id);
                    selectedElements.Add(new ElementInfoCS(e, true));
                }
            }

            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            var categorySelectedParametersXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }
            // Unsupported categories show the message and return false, so the caller skips
            // showing the form.
            if (!CheckCategories(categories))
            {
                Tallenex.Revit.LorroZo.Utilities.Utilities.ShowText(Mui.Localization.GetString("messageCategoriesNotSupported"));
                return false;
            }
            if (FormController == null)
            {
                if (categories.Count == 1)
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
                    // As in ShowDialog, zero or several categories override any file the caller
                    // passed with the shared default.
                    categorySelectedParametersXmlFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                string message = null;
                if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                {
                    categorySelectedParametersXmlFile = FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }
                if (categorySelectedParametersXmlFile == null)
                {
                    if (message != null)
                    {
                        Tallenex.Revit.LorroZo.Utilities.Utilities.ShowText(message);
                    }
                    return false;
                }
                else 
                {
                    if (FormController.DefaultConfiguration != null)
                    {
                        FormController.DefaultConfiguration.SetCategoryData(categories);
                    }
                }
            }
            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }

            // Groups come from the chosen file's filter only; getAllGroups is left false here,
            // unlike the spaces overload.
            ElementInfoCS.ElementFieldGroups agregattedGroup = GetAgregattedGroups(categorySelectedParametersXmlFile);

            // Get filter
            ElementFilter f;
            ElementFilterSelected fs;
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
            controler.GetFilter(out f, out fs);
            

            foreach (ElementId c in categories)
            {

                foreach (Document doc in allDocuments)
                {
                    FilteredElementCollector el = new FilteredElementCollector(doc);

                    // Element types are excluded, and elements from other documents are marked
                    // read-only by the path comparison just below.
                    foreach (Element element in el.OfCategoryId(c).WhereElementIsNotElementType())
                    {
                        ElementInfoCS e = new ElementInfoCS(element, false);   // be sure that no instance edit of type reflect to other instances of the same type 

                        e.InitalizeFieldsByGroups(element, allDocuments, false, agregattedGroup);
                        if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            e.ReadOnly = true;
                        }
                        elements.Add(e);
                    }
                }
            }

            return ShowDialog2Modless(commandData, allDocuments, elements, selectedElements, categorySelectedParametersXmlFile);
        }

        /// <summary>
        /// Same steps as ShowDialog2, but the browser is told the form is modeless, and the method
        /// returns true instead of showing the form.
        /// </summary>
        public bool ShowDialog2Modless(ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile)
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
                if (FormController as ElementInfoControlerModify2 != null)
                {
                    (FormController as ElementInfoControlerModify2).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }



            // True marks the modeless mode. On false, progress is hidden and false is returned so
            // the caller does not show the form.
            if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName,true))
            {
                if (Tallenex.Gui.Forms.Progress.IsShown == true)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                return false;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }
            if (Tallenex.Gui.Forms.Progress.IsShown == true)
            {
                Tallenex.Gui.Forms.Progress.Hide();
            }

            Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2 e = elementBrowser.controler as Tallenex.Revit.LorroZo.Common.Interfaces.IModifyElementsController2;
            if (e != null)
            {
                e.InitController(ref this.elementBrowser);
            }
            // An existing multi-configuration controller is linked to the browser, but, unlike the
            // openings entry points, none is created when it is null.
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            return true;
        }
    }
}
