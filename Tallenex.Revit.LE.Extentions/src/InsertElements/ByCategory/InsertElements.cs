using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.BID.Controllers;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory
{
    public partial class InsertElements : System.Windows.Forms.Form, F1Help, IExitCodes
    {
        #region Prop

        public bool insertion = true;
        /// <summary>
        /// Separator between the base caption and the category suffix. SelectedCategoriesChanged
        /// looks for its first occurrence, so a base caption that itself contained " - " would be
        /// cut at that point.
        /// </summary>
        string formCaptionSeparator = " - ";

        /// <summary>
        /// When true, Adjust View minimizes the form instead of closing it, so the same instance
        /// stays alive.
        /// </summary>
        public bool MinimizeFormOnAdjustView;
        /// <summary>
        /// Checked on every activation in OnActivated. When true, the browser's element selection
        /// is pushed to the project again each time the form regains focus.
        /// </summary>
        public bool RefreshActiveViewAfterFormIsActivated;

        public string LibraryLocation;  

        /// <summary>
        /// Optional controller supplied from outside. When null, each entry point builds a fresh
        /// controller. When set, it is shared and re-initialised with the chosen parameter file
        /// before use.
        /// </summary>
        public ElementInfoControlerModify2 FormController;
        /// <summary>
        /// Optional. When it already holds AllElements, the selection-based ShowDialog uses its
        /// element lists instead of the collected ones. The openings entry points create one when
        /// it is missing.
        /// </summary>
        public MultiConfigurationController2 FormMultiConfigurationController;
        /// <summary>
        /// Set only by the list constructor, and only when the list is non-empty.
        /// GetAgregattedGroups passes it on to the controller it uses.
        /// </summary>
        List<ParameterInfo> FormDefaultParameters;

        /// <summary>
        /// Set to AdjustView or RefreshData by the handlers that close or minimize the form without
        /// choosing OK or Cancel.
        /// </summary>
        public FormExitCodes ExitCode;

        /// <summary>
        /// When true, the Shown handler asks the browser to restore its saved state.
        /// </summary>
        public bool RestoreState;

        /// <summary>
        /// Allowed category ids as integers. Null means no restriction (see CheckCategories). It is
        /// also passed to the browser and to FormController when the parameter file is chosen.
        /// </summary>
        public HashSet<int> CategoryIds;

        /// <summary>
        /// Stored by SetCommandData and by each ShowDialog path. CloseDataRefresh uses it to reach
        /// the active UI document.
        /// </summary>
        private ExternalCommandData commandData;
        /// <summary>
        /// Caption suffix. It is passed by ref into FormController and the browser Init calls,
        /// which may rewrite it, and is turned from null into empty before use.
        /// </summary>
        private string selectedCategoriesName;

        private string _initialDirectory = string.Empty;
        private string _initialFile = string.Empty;
        private bool collectAssemblyCategories;

        private ToolStripMenuItem menuItemUpdateRoomSpace;
        private ToolStripMenuItem menuItemInsertSpaceBySelectedRooms;
        #endregion

        #region Constructor

        /// <summary>
        /// Required designer variable.
        /// </summary>  
        public ElementBrowserModify2 elementBrowser;

        /// <summary>
        /// Every other constructor chains to this one, so designer setup and handler wiring happen
        /// exactly once per instance.
        /// </summary>
        public InsertElements()
        {
            #region Other intialization
            // Must come first, because the lines below subscribe to events of controls that
            // InitializeComponent creates.
            InitializeComponent();

            if (!DesignMode)
            {

                // Hands the fully built form to the localisation helper, which needs the designer
                // controls to exist already.
                Localization.SetControlsText(this);

                // The browser raises this with the new category text as the sender, and the
                // handler rewrites the caption suffix.
                elementBrowser.SelectedCategoriesChanged += SelectedCategoriesChanged;

                elementBrowser.bidBrowser.cmGrid.Opening += cmGrid_Opening;

                // Load positions the form and prepares sort/filter and symbol data; Shown restores
                // browser state afterwards, since Shown fires after Load.
                Load += MODIFY2_TEST_Load;
                Shown += MODIFY2_TEST_Shown;
                buttonAdjustView.Click += buttonAdjustView_Click;
                buttonCancel.Click += buttonCancel_Click;
                buttonOK.Click += buttonOK_Click;

                // Pressing F1 on the form opens the application help through OpenHelp.
                HelpRequested += OpenHelp;

                // The symbols panel builds its controls here; the Load handler fills it later from
                // the main browser.
                elementBrowserSymbols.InitControls();

                #endregion                 
            } 
        }

        protected override void OnActivated(EventArgs e)
        {
            // The base call raises Activated first, so its subscribers run before the project
            // selection is refreshed.
            base.OnActivated(e);
            if (RefreshActiveViewAfterFormIsActivated)
            {
                elementBrowser._bem.SelectElementsInProject(true);
            }
        }


         public InsertElements(List<ParameterInfo> defaultParameters)
              
            : this()
        {
            // A null or empty list leaves FormDefaultParameters null, and GetAgregattedGroups then
            // does not assign defaults to the controller.
            if (defaultParameters != null && defaultParameters.Count > 0)
            {
                FormDefaultParameters = defaultParameters;
            }
        }

        #endregion

        #region Others

        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {

        }
        
         #endregion

        #region Others

        /// <summary>
        /// Runs the parameterless constructor first, then records the flag in the public
        /// _createAdditionalMenuForDataReader field.
        /// </summary>
        public InsertElements(bool createAdditionMenu)
            : this()
        {
            _createAdditionalMenuForDataReader = createAdditionMenu;
        }

        public bool _createAdditionalMenuForDataReader = false;
        bool _createUpdateRoomSpaceMenuItem = false; 

        /// <summary>
        /// Chains through the single-flag constructor, so designer setup still runs once. Both path
        /// arguments are stored as given, including null.
        /// </summary>
        public InsertElements(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile)
            : this(createAdditionMenu)
        {
            _createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;

            _initialDirectory = initialDirectory;
            _initialFile = initialFile;      
        }


        /// <summary>
        /// Rewrites only the text after the first separator. Example: caption "Insert Elements -
        /// Doors" with sender "Walls" gives "Insert Elements - Walls". A sender of "" or whitespace
        /// gives "Insert Elements". With no separator present, " - " plus the sender text is
        /// appended even when that text is empty.
        /// </summary>
        public void SelectedCategoriesChanged(object sender, EventArgs e)
        {
            try
            {
                // The sender itself carries the new text. A sender that is not a string throws
                // here, and the empty catch leaves the caption as it was.
                string selectedCategoriesString = (string)sender;

                int iSeparator = Text.IndexOf(formCaptionSeparator);

                if (iSeparator != -1)
                {
                    if (!string.IsNullOrWhiteSpace(selectedCategoriesString))
                    {
                        Text = Text.Substring(0, iSeparator) + formCaptionSeparator + selectedCategoriesString;
                    }
                    else
                    {
                        Text = Text.Substring(0, iSeparator);
                    }
                }
                else
                {
                    Text = Text + formCaptionSeparator + selectedCategoriesString;
                }

                
            }
            catch
            { }

        }
        #endregion

        /// <summary>
        /// Lets a caller set the command data without going through a ShowDialog path;
        /// CloseDataRefresh depends on it.
        /// </summary>
        public void SetCommandData(ExternalCommandData commandData)
        {
            this.commandData = commandData;
        }


         /// <summary>
         /// Types-only entry point: hands the browser an empty element list and a set holding a
         /// single category id, then shows the form modally. Unlike the other entry points, it
         /// skips the parameter-file and controller setup and goes straight from InitTypes to the
         /// modal dialog.
         /// </summary>
         public DialogResult ShowDialog(ExternalCommandData commandData, bool showOnlyCategoryTypes, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            //All Documents
            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            HashSet<int> includeCategoryTypes =
                            new HashSet<int>()
                            {
                                -2000011
                            };

            elementBrowser.InitTypes(commandData, allDocuments, allElements, includeCategoryTypes);

            return base.ShowDialog();
        }

        /// <summary>
        /// Selection-based modal entry point. The categories of the selected elements decide what
        /// is listed. Every instance of those categories in each document from
        /// DocumentManager.GetAllDocuments is collected, and the selected elements are passed on as
        /// the selection. Returns Cancel without showing the form when a category is not allowed or
        /// no parameter file can be chosen.
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            HashSet<ElementId> includeCategories =
                            new HashSet<ElementId>();

            // Selected elements are wrapped with the flag true, while the instances collected
            // below are wrapped with false.
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            // Elements without a category are skipped, so they never reach the category set or the
            // selection. An empty selection gives an empty category set, which passes
            // CheckCategories and leads to sp_Default.xml or to FormController's choice.
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    includeCategories.Add(element.Category.Id);
                    selectedElements.Add(new ElementInfoCS(element, true));
                }
            }

            //All Documents
            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            // A caller-supplied file name is only a starting value. Without FormController it is
            // replaced below in both branches; with FormController it stops the controller from
            // choosing a file.
            string parameterXmlFile = string.Empty;

            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                parameterXmlFile = CategorySelectedParameterXmlFile;
            }

            // Any selected category outside CategoryIds stops the whole dialog before any file or
            // controller work is done.
            if (!CheckCategories(includeCategories))
            {
                Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
                return DialogResult.Cancel;
            }

            if (FormController == null)
            {
                // Example: three selected walls give one category, the file "sp_Walls.xml" and the
                // caption suffix "Walls". A wall and a door give two categories, "sp_Default.xml"
                // and no suffix.
                if (includeCategories.Count == 1)
                {
                    // Only the first selected element with a category is read, which is enough
                    // because every such element here shares the one category.
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (element == null || element.Category == null)
                            continue;
                        parameterXmlFile = "sp_" + element.Category.Name + ".xml";
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    parameterXmlFile = @"sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                // Receives a message from the controller when it declines to return a file. The
                // message is shown only in that case.
                string categorySelectedParameterXmlFile = null;

                // The controller is asked only when no file was passed in. It also gets the raw
                // selection and CategoryIds, and it may rewrite selectedCategoriesName.
                if (string.IsNullOrEmpty(parameterXmlFile))
                {
                    parameterXmlFile = FormController.GetCategorySelectedParameterXmlFile(includeCategories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref categorySelectedParameterXmlFile, commandData, CategoryIds);
                }

                // A null file means the controller rejected the selection. A non-empty file passed
                // in by the caller can never reach this branch.
                if (parameterXmlFile == null)
                {
                    if (categorySelectedParameterXmlFile != null)
                    {
                        Utilities.Utilities.ShowText(categorySelectedParameterXmlFile);
                    }

                    return DialogResult.Cancel;
                }

                // The default configuration, if present, learns the current category set before
                // the grouping filter is read.
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(includeCategories);
                }
            }

            // The ref calls above may leave this null, but later code appends it to the caption
            // and passes it by ref again.
            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }


            // Decides which field groups each collected element fills. With false, only the groups
            // the saved filter names are used (see GetAgregattedGroups).
            var agregattedGroups = GetAgregattedGroups(parameterXmlFile, false);

            #region Get GroupingFilter

            ElementInfoControlerModify2 controler = null;

            // With FormController set, this re-initialises the same shared controller that
            // GetAgregattedGroups has just initialised, with the same "grouping_" name and file.
            if (FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + parameterXmlFile, parameterXmlFile, null);
            }
            else
            {
                controler = FormController;
                controler.Init("grouping_" + parameterXmlFile, parameterXmlFile);
            }

            #region GetGroupingFilter

            ElementFilter groupingFilters;
            ElementFilterSelected selectedGroupingFilters;

            controler.GetFilter(out groupingFilters, out selectedGroupingFilters);

            #endregion

            #endregion

            #region Get Document Elements

            // Collects instances only, not element types, for each category in each document, so
            // the work grows with categories times documents times elements.
            foreach (ElementId categoryId in includeCategories)
            {
                foreach (var document in allDocuments)
                {
                    FilteredElementCollector ec = new FilteredElementCollector(document);

                    foreach (Element element in ec.OfCategoryId(categoryId).WhereElementIsNotElementType())
                    {
                        ElementInfoCS elementInfo = new ElementInfoCS(element, false);



                        // Fills only the field groups selected in agregattedGroups.
                        elementInfo.InitalizeFieldsByGroups(element, allDocuments, false, agregattedGroups);

                        // Elements from any document whose PathName differs from the active
                        // document's are marked read-only.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                        {
                            elementInfo.ReadOnly = true;
                        }

                        allElements.Add(elementInfo);
                    }
                }
            }

            #endregion

            // A multi-configuration controller that already holds a snapshot (filled, for
            // instance, by CloseDataRefresh) replaces both the collected list and the selection,
            // so a refresh reopens with that earlier data.
            if (FormMultiConfigurationController != null && FormMultiConfigurationController.AllElements != null)
            {
                allElements = FormMultiConfigurationController.AllElements;
                selectedElements = FormMultiConfigurationController.SelectedElements;
            }

            return ShowDialog2(commandData, allDocuments, allElements, selectedElements, parameterXmlFile);
        }
         
        /// <summary>
        /// Returns true when CategoryIds is null, or when every id in categories appears in
        /// CategoryIds, compared by IntegerValue. An empty categories set also returns true.
        /// Example: CategoryIds {1, 2} against categories {1, 3} returns false at 3.
        /// </summary>
        private bool CheckCategories(HashSet<ElementId> categories)
        {
            if (CategoryIds == null)
            {
                return true;
            }

            foreach (var categoryId in categories)
            {
                bool check = false;

                foreach (var id in CategoryIds)
                {
                    if (id == categoryId.IntegerValue)
                    {
                        check = true;
                        break;
                    }
                }

                if (!check)
                {
                    return false;
                }
            }

            return true;
        }




        /// <summary>
        /// Shared modal tail for the selection path. Shows a progress marquee, initialises the
        /// browser with the file and a controller, and loads the element data. On success it sets
        /// the caption, hides the progress and lets the controllers attach before the modal loop
        /// starts. If the browser data Init fails, progress is hidden and Cancel is returned
        /// without showing the form.
        /// </summary>
        public DialogResult ShowDialog2(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue(); 

            this.commandData = commandData; 

            elementBrowser.Init(categorySelectedParametersXmlFile);    
  
            // Without FormController, a new controller is built from the file. With one, it is
            // shared, and the file Init is applied only when it is an ElementInfoControlerModify2.
            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
            }
            else
            {
                elementBrowser.controler = FormController;
                var newController = elementBrowser.controler as ElementInfoControlerModify2;

                if (newController != null)
                {
                    newController.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            // The last argument is false here, while ShowDialog2Modless passes true. The browser
            // may rewrite selectedCategoriesName through the ref.
            if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, false))
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                } 
                return DialogResult.Cancel;
            }

            // Appends the suffix to whatever the caption is now; SelectedCategoriesChanged later
            // edits only the text after the first separator.
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }  
           
            // Progress must be hidden before the dialog opens, because ShowDialog blocks until the
            // form closes.
            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            // Passed by ref, so a controller can replace the form's elementBrowser reference; the
            // multi-configuration controller then receives whatever the first controller left
            // there.
            var newControler2 = elementBrowser.controler as IModifyElementsController2;
            if (newControler2 != null)
            {
                newControler2.InitController(ref elementBrowser);
            }

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }

            return base.ShowDialog();
        }



        /// <summary>
        /// Variant fed from a dictionary that maps each key element to a list of further elements,
        /// plus a space map and an interference-run manager. Keys and their listed elements are all
        /// both listed and selected, and their categories form the category set. No more instances
        /// are collected from documents. The body prepares the browser and controllers but does not
        /// itself show the form.
        /// </summary>
        public void ShowDialog(ExternalCommandData commandData, Dictionary<Element, List<Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, I_InterferenceRun InterferenceRunManager, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            HashSet<ElementId> includeCategories =
                            new HashSet<ElementId>();

            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();


            foreach (KeyValuePair<Element, List<Element>> pair in elementsDictionary)
            {
                // Each pair is guarded separately, so a pair whose category access throws is
                // skipped while the others still load.
                try
                {
                    if (pair.Key != null && pair.Key.Category != null && pair.Key.Category.Id != null)
                    {
                        includeCategories.Add(pair.Key.Category.Id);
                        ElementInfoCS keyElement = new ElementInfoCS(pair.Key, true);
                        selectedElements.Add(keyElement);
                        allElements.Add(keyElement);

                        // Value elements are read only when their key passed the checks. A null or
                        // empty list adds nothing.
                        if (pair.Value != null && pair.Value.Count > 0)
                        {
                            foreach (var hostElement in pair.Value)
                            {
                                try
                                {
                                    if (hostElement != null && hostElement.Category != null && hostElement.Category.Id != null)
                                    {
                                        includeCategories.Add(hostElement.Category.Id);
                                        ElementInfoCS valueElement = new ElementInfoCS(hostElement, true);
                                        selectedElements.Add(valueElement);
                                        allElements.Add(valueElement);
                                    }
                                }
                                catch
                                { }
                            }
                        }
                    }
                }
                catch
                { }
            }

            //All Documents
            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string parameterXmlFile = string.Empty;

            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                parameterXmlFile = CategorySelectedParameterXmlFile;
            }

            if (!CheckCategories(includeCategories))
            {
                Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
                return;
            }

            // Unlike the selection overloads, a passed-in file survives when there are zero or
            // several categories. Only the single-category branch replaces it.
            if (FormController == null)
            {
                if (includeCategories.Count == 1)
                {
                    // The file and name are taken from the dictionary keys, not from the active
                    // selection.
                    foreach (KeyValuePair<Element, List<Element>> pair in elementsDictionary)
                    {
                        if (pair.Key == null || pair.Key.Category == null) continue;
                        parameterXmlFile = "sp_" + pair.Key.Category.Name + ".xml";
                        selectedCategoriesName = pair.Key.Category.Name;
                        break;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(parameterXmlFile))
                    {
                        parameterXmlFile = @"sp_Default.xml";
                        selectedCategoriesName = "";
                    }
                }
            }
            else
            {
                string categorySelectedParameterXmlFile = null;

                if (string.IsNullOrEmpty(parameterXmlFile))
                {
                    // The controller still receives the active UI selection here, not the
                    // dictionary elements.
                    parameterXmlFile = FormController.GetCategorySelectedParameterXmlFile(includeCategories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref categorySelectedParameterXmlFile, commandData, CategoryIds);
                }

                if (parameterXmlFile == null)
                {
                    if (categorySelectedParameterXmlFile != null)
                    {
                        Utilities.Utilities.ShowText(categorySelectedParameterXmlFile);
                    }

                    return;
                }

                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(includeCategories);
                }
            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }

            // Called with true for its effect on the controller: it initialises the controller
            // with the file and passes FormDefaultParameters to it.
            GetAgregattedGroups(parameterXmlFile, true);

            #region Get GroupingFilter

            ElementInfoControlerModify2 controler = null;

            if (FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + parameterXmlFile, parameterXmlFile, null);
            }
            else
            {
                controler = FormController;
                controler.Init("grouping_" + parameterXmlFile, parameterXmlFile);
            }

            #region GetGroupingFilter

            ElementFilter groupingFilters;
            ElementFilterSelected selectedGroupingFilters;

            controler.GetFilter(out groupingFilters, out selectedGroupingFilters);

            #endregion

            #endregion

            // From here the body repeats ShowDialog2's setup, using the browser Init overload that
            // also takes the dictionary, the space map and the interference manager.
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            elementBrowser.Init(parameterXmlFile);

            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + parameterXmlFile, parameterXmlFile, null);

            }
            else
            {
                elementBrowser.controler = FormController;
                var newController = elementBrowser.controler as ElementInfoControlerModify2;

                if (newController != null)
                {
                    newController.Init("grouping_" + parameterXmlFile, parameterXmlFile);
                }
            }

            // On failure, progress is hidden and the method returns without touching the caption.
            if (!elementBrowser.Init(commandData, elementsDictionary, allDocuments, allElements, selectedElements, CategoryIds, true, ref selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager))
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }

                return;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            var newControler2 = elementBrowser.controler as IModifyElementsController2;
            if (newControler2 != null)
            {
                newControler2.InitController(ref elementBrowser);
            }

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }
        }



        /// <summary>
        /// Modal entry point for openings data given as a DataTable, together with the caller's
        /// documents, element lists and linked-document information. It differs from ShowDialog2 in
        /// three ways: the default controller is a Modify2BidCntroller, the browser is filled by
        /// InitOpenings, and a missing multi-configuration controller is created under the "BEMC01"
        /// key with an openings sort/filter handler.
        /// </summary>
        public DialogResult ShowDialogOPENINGS(ExternalCommandData commandData, System.Data.DataTable dtEPP, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            elementBrowser.Init(categorySelectedParametersXmlFile);   
             
            if (FormController == null)
            {
                // Without FormController, no file-based Init is applied to the new controller
                // here.
                elementBrowser.controler = new Modify2BidCntroller();
            }
            else
            {
                elementBrowser.controler = FormController;
                var newController = elementBrowser.controler as ElementInfoControlerModify2;

                if (newController != null)
                {
                    newController.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            if (!elementBrowser.InitOpenings(commandData, allDocuments, elements, selectedElements, CategoryIds, dtEPP, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, false))
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }

                return DialogResult.Cancel;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }  
            
            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            var newControler2 = elementBrowser.controler as IModifyElementsController2;
            if (newControler2 != null)
            {
                newControler2.InitController(ref elementBrowser);
            }

            // An existing multi-configuration controller is only attached. Otherwise a new one is
            // created, attached and paired with a SortFilterControllerOpenings whose key is the
            // configuration key followed by "\_SFS".
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }
            else
            {
                FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
                SortFilterControllerOpenings SortFilterControllerEvents = new SortFilterControllerOpenings("BEMC01" + "\\" + @"_SFS");
                // Row filtering in the grid is routed to the openings sort/filter controller
                // through the grid's row-filter event.
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(SortFilterControllerEvents.SetRowFilter);
            }

            return base.ShowDialog();
        }

        /// <summary>
        /// Same flow as ShowDialogOPENINGS, except that rows arrive as element/DataRow pairs
        /// together with the list of openings, and the browser is filled by InitOpenings2 (two
        /// further arguments passed as null).
        /// </summary>
        public DialogResult ShowDialogOPENINGS2(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings)
        {
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            elementBrowser.Init(categorySelectedParametersXmlFile);

            if (FormController == null)
            {
                elementBrowser.controler = new Modify2BidCntroller();
            }
            else
            {
                elementBrowser.controler = FormController;
                var newController = elementBrowser.controler as ElementInfoControlerModify2;

                if (newController != null)
                {
                    newController.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData,  allOpenings,null,null, false))
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }

                return DialogResult.Cancel;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            var newControler2 = elementBrowser.controler as IModifyElementsController2;
            if (newControler2 != null)
            {
                newControler2.InitController(ref elementBrowser);
            }

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }
            else
            {
                FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
                SortFilterControllerOpenings SortFilterControllerEvents = new SortFilterControllerOpenings("BEMC01" + "\\" + @"_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(SortFilterControllerEvents.SetRowFilter);
            }

            return base.ShowDialog();
        }         



       /// <summary>
       /// Modeless counterpart of ShowDialogOPENINGS2 with the same setup, except that the default
       /// controller is Modify2CommonCommandsForInterference and the method returns true instead of
       /// opening a modal dialog. False means browser initialisation failed.
       /// </summary>
       public bool ShowDialogOPENINGS2MODLESS(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings)
        {
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            elementBrowser.Init(categorySelectedParametersXmlFile);

            if (FormController == null)
            {
                elementBrowser.controler = new Modify2CommonCommandsForInterference();
            }
            else
            {
                elementBrowser.controler = FormController;
                var newController = elementBrowser.controler as ElementInfoControlerModify2;

                if (newController != null)
                {
                    newController.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings, null, null, false))
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }

                return false;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            var newControler2 = elementBrowser.controler as IModifyElementsController2;
            if (newControler2 != null)
            {
                newControler2.InitController(ref elementBrowser);
            }

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }
            else
            {
                FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
                SortFilterControllerOpenings SortFilterControllerEvents = new SortFilterControllerOpenings("BEMC01" + "\\" + @"_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(SortFilterControllerEvents.SetRowFilter);
            }

            return true;
        }

        /// <summary>
        /// Builds the field-group flags from the saved grouping filter for the given file, starting
        /// from Common. Each listed group name sets its flag. With getAllGroups true, any non-empty
        /// list sets Architectural, Host, Mechanical, Cost and Assembly. A null selected filter
        /// returns Common alone. Example: groups {"Host", "Costs"} give Common | Host | Cost.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {
            ElementInfoControlerModify2 controler = null;

            // When FormController is present it is initialised in place, so this call also changes
            // the controller that later code uses.
            if (FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
            }
            else
            {
                controler = FormController;
                controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (FormDefaultParameters != null && FormDefaultParameters.Count > 0)
            {
                controler.FormDefaultParameters = FormDefaultParameters;
            }

            #region GetGroupingFilter

            ElementFilter groupingFilters;
            ElementFilterSelected selectedGroupingFilters;

            // The out values come from the controller's saved filter for the "grouping_" name, and
            // the selected part drives the flags below.
            controler.GetFilter(out groupingFilters, out selectedGroupingFilters);

            #endregion

            var agregattedGroups = ElementInfoCS.ElementFieldGroups.Common;

            // Any exception while reading the filter returns the flags gathered up to that point.
            try
            {
                if (selectedGroupingFilters != null)
                {
                    foreach (string group in selectedGroupingFilters.Groups)
                    {
                        // The group names are compared with ==, so they must match the saved
                        // strings exactly, including case. "Costs" maps to the Cost flag.
                        if (group == "Architectural" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Architectural;
                        }
                        if (group == "Common")
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Common;
                        }
                        if (group == "Host" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Host;
                        }
                        if (group == "Mechanical" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Mechanical;
                        }
                        if (group == "Costs" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Cost;
                        }
                        if (group == "Assembly" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Assembly;
                        }
                    }

                    // Applies only when no group is listed, so getAllGroups cannot add flags here.
                    // The GroupUtils result replaces the Common start value instead of being
                    // combined with it.
                    if (selectedGroupingFilters.Groups.Count == 0 && selectedGroupingFilters.Fields.Count != 0)
                    {
                        agregattedGroups = GroupUtils.GetAgregattedGroupsFromFields(selectedGroupingFilters, groupingFilters);
                    }
                }
            }
            catch
            { }

            return agregattedGroups;
        }

        /// <summary>
        /// With false, the browser's GenericButton1 stays visible but is disabled. With true it is
        /// disposed, and any exception from disposing is ignored. A null button leaves everything
        /// unchanged.
        /// </summary>
        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            if (elementBrowser.bidBrowser.GenericButton1 != null && !destrouButton)
            {
                elementBrowser.bidBrowser.GenericButton1.Visible = true;
                elementBrowser.bidBrowser.GenericButton1.Enabled = false;
            }
            else if(elementBrowser.bidBrowser.GenericButton1 != null && destrouButton)
            {
                try
                {
                    elementBrowser.bidBrowser.GenericButton1.Dispose();
                }
                catch
                { }
            }
        }

        #region Events

        /// <summary>
        /// Runs after Load, so the browser restores its state on a form that is already positioned
        /// and filled.
        /// </summary>
        private void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (RestoreState)
            {
                elementBrowser.RestoreFormState();
            }
        }

        /// <summary>
        /// Runs before the first display. It restores the position, forces Normal window state,
        /// applies the saved sort/filter when a controller holds one, and fills the symbols panel
        /// from the main browser. Errors in that last step are ignored, so the form still loads.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            #region On Form Show Event Code

            SetPosition();

            WindowState = FormWindowState.Normal;

            if (FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
            {
                FormMultiConfigurationController.SetSortFilter();
            }

            #endregion

            try
            {
                elementBrowserSymbols.SetData(elementBrowser);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Static, so the last recorded position and size carry over to every later instance in the
        /// same application domain. A locationX of 0 means nothing has been recorded yet.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;

        /// <summary>
        /// A saved X of 0 counts as "never saved", so a form last closed at X = 0 reopens at (100,
        /// 100) with its designer size. Otherwise both location and size are restored.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                Size = new Size(width, height);
            }
            else
            {
                Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Records the current bounds in the static fields that SetPosition reads on the next load.
        /// </summary>
        private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = Location.X;
            locationY = Location.Y;
            height = this.Height;
            width = this.Width;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The browser is notified before DialogResult is set and the form closes.
            elementBrowser.ButtonCancelClicked();

            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// This handler never sets DialogResult, so ExitCode is what marks the request. With
        /// MinimizeFormOnAdjustView true the same instance stays alive, and OnActivated may refresh
        /// the project selection when it is restored.
        /// </summary>
        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            ExitCode = FormExitCodes.AdjustView;

            if (!MinimizeFormOnAdjustView)
            {
                Close();
            }
            else
            {
                WindowState = FormWindowState.Minimized;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            var allSelectedElements = elementBrowser.selectedElements;

            foreach (var element in allSelectedElements)
            {
                ElementInfoCS elementCheck = new ElementInfoCS(element.Element, true);
            }

            // Sets OK and closes; the selection remains available on
            // elementBrowser.selectedElements.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Refreshes the grid selection and the configuration data, then closes the form with the refresh exit code.
        /// </summary>
        public void CloseDataRefresh()
        {
            // Everything, Close included, is inside the try, so on an exception the error is
            // logged and the form stays open.
            try
            {
                // With an empty grid, the first child of the first tree root is selected; if
                // either node is missing, the indexer throws and the catch logs it. The grid's
                // elements are then selected in the active UI document.
                if (elementBrowser.bidBrowser.dataGridView.Rows.Count == 0)
                {
                    elementBrowser.bidBrowser.treeView.SelectedNode = elementBrowser.bidBrowser.treeView.Nodes[0].Nodes[0];

                    List<Element> allList = elementBrowser.GetGridViewElements();

                    SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, allList, true);
                }

                // Snapshots all browser elements into the controller and rebuilds its selection,
                // so the selection-based ShowDialog reuses them instead of collecting again.
                if (FormMultiConfigurationController != null)
                {
                    FormMultiConfigurationController.IsLoaded = false;
                    FormMultiConfigurationController.AllElements = elementBrowser.GetAllElements();
                    FormMultiConfigurationController.InitSelectedElements();
                }

                // ExitCode is set before Close, so it is already in place when the form closes.
                ExitCode = FormExitCodes.RefreshData;
                Close();
            }
            catch(Exception e)
            {
                DebugUtilities.WriteLine(" CloseDataRefresh()  ", e);
            }
        }

        #endregion

        #region Help 

        /// <summary>
        /// Opens the help through ConfigAppDomain, whichever control raised the request.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        #endregion

        /// <summary>
        /// Modeless counterpart of the selection-based ShowDialog: same category check, file
        /// choice, grouping and instance collection, then ShowDialog2Modless. Returns false where
        /// the modal version returns Cancel. It does not consult
        /// FormMultiConfigurationController.AllElements, so it always uses the lists it has just
        /// collected.
        /// </summary>
        public bool ShowDialogModless(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            HashSet<ElementId> includeCategories =
                            new HashSet<ElementId>();

            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    includeCategories.Add(element.Category.Id);
                    selectedElements.Add(new ElementInfoCS(element, true));
                }
            }

            //All Documents
            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string parameterXmlFile = string.Empty;

            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                parameterXmlFile = CategorySelectedParameterXmlFile;
            }

            if (!CheckCategories(includeCategories))
            {
                Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
                return false;
            }

            if (FormController == null)
            {
                if (includeCategories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (element == null || element.Category == null)
                            continue;
                        parameterXmlFile = "sp_" + element.Category.Name + ".xml";
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    // As in the modal version, a passed-in file is replaced here whenever there is
                    // not exactly one category.
                    parameterXmlFile = @"sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                string categorySelectedParameterXmlFile = null;

                if (string.IsNullOrEmpty(parameterXmlFile))
                {
                    parameterXmlFile = FormController.GetCategorySelectedParameterXmlFile(includeCategories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref categorySelectedParameterXmlFile, commandData, CategoryIds);
                }

                if (parameterXmlFile == null)
                {
                    if (categorySelectedParameterXmlFile != null)
                    {
                        Utilities.Utilities.ShowText(categorySelectedParameterXmlFile);
                    }

                    return false;
                }

                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(includeCategories);
                }
            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }

            var agregattedGroups = GetAgregattedGroups(parameterXmlFile, false);

            #region Get GroupingFilter

            ElementInfoControlerModify2 controler = null;

            if (FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + parameterXmlFile, parameterXmlFile, null);
            }
            else
            {
                controler = FormController;
                controler.Init("grouping_" + parameterXmlFile, parameterXmlFile);
            }

            ElementFilter groupingFilters;
            ElementFilterSelected selectedGroupingFilters;

            controler.GetFilter(out groupingFilters, out selectedGroupingFilters);

            #endregion

            #region Get Document Elements

            // Same collection as the modal version: instances only, for each category in each
            // document, marked read-only outside the active document.
            foreach (ElementId categoryId in includeCategories)
            {
                foreach (var document in allDocuments)
                {
                    FilteredElementCollector ec = new FilteredElementCollector(document);

                    foreach (Element element in ec.OfCategoryId(categoryId).WhereElementIsNotElementType())
                    {
                        ElementInfoCS elementInfo = new ElementInfoCS(element, false);

                        elementInfo.InitalizeFieldsByGroups(element, allDocuments, false, agregattedGroups);

                        if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                        {
                            elementInfo.ReadOnly = true;
                        }

                        allElements.Add(elementInfo);
                    }
                }
            }

            #endregion

            return ShowDialog2Modless(commandData, allDocuments, allElements, selectedElements, parameterXmlFile);
        }

        /// <summary>
        /// Same setup as ShowDialog2, except that the browser data Init receives true as its last
        /// argument and success returns true instead of opening a modal dialog.
        /// </summary>
        public bool ShowDialog2Modless(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            elementBrowser.Init(categorySelectedParametersXmlFile);

            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
            }
            else
            {
                elementBrowser.controler = FormController;
                var newController = elementBrowser.controler as ElementInfoControlerModify2;

                if (newController != null)
                {
                    newController.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, true))
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return false;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            var newControler2 = elementBrowser.controler as IModifyElementsController2;
            if (newControler2 != null)
            {
                newControler2.InitController(ref elementBrowser);
            }

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }

            return true;
        }
    }
}
