/*
 * Collects the instances of every category found in the current selection, from the active
 * document and each document that DocumentManager.GetAllDocuments returns, and shows them in
 * FormAnalyseQuantities1 inside one Revit transaction. Proceed starts the transaction and then
 * repeatedly builds and shows the form. An AdjustView exit lets the user pick in Revit and reopens
 * the same form. A RefreshData exit clears the element lists and calls GetData again. Any other
 * exit commits on OK and rolls back otherwise. GetData must run before GetSelectedGroups, because
 * it sets the parameters XML file name that the fallback controller is built from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2;

namespace Tallenex.Revit.LE.Extentions.BID.AnalyzeQuantities
{
    public class AnalyseQuantities1
    {
        /// <summary>
        /// Prepended to a category name to form categorySelectedParametersXmlFile, for example
        /// "spap_" + "Walls" gives "spap_Walls.xml".
        /// </summary>
        public string selectedParametersFilePreffix = "spap_";
        /// <summary>
        /// Prepended to the whole parameters file name when GetSelectedGroups has to build its own
        /// controller, for example "groupingap_spap_Walls.xml".
        /// </summary>
        public string groupingFilePreffix = "groupingap_";
        /// <summary>
        /// Overwritten by GetData whenever the selection holds at least one category; with an empty
        /// selection it keeps its previous value.
        /// </summary>
        private string categorySelectedParametersXmlFile = "_defaultSelectedParameters.xml";
        /// <summary>
        /// Appended to the form title; emptied when the selection spans several categories.
        /// </summary>
        private string selectedCategoriesName = "";
        public Document DbDocument = null;
        public UIDocument UiDocument = null;
        /// <summary>
        /// Both collections are filled together with the same ElementInfoCS objects, so every
        /// loaded element starts out selected.
        /// </summary>
        private List<ElementInfoCS> _allElements = new List<ElementInfoCS>();
        private HashSet<ElementInfoCS> _selectedElements = new HashSet<ElementInfoCS>();

        /// <summary>
        /// When set, this controller is handed to the form, receives the category id in GetData,
        /// and supplies the filter in GetSelectedGroups.
        /// </summary>
        public Tallenex.Revit.LE.Extentions.Common.Controls.ElementInfoControlerModify2 FormController = null;
        public Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.MultiConfigurationController2 FormMultiConfigurationController = null;

        private ExternalCommandData _commandData;
        private List<Document> _allDocuments = null;

        /// <summary>
        /// A single transaction covers every form showing and every reload within one Proceed call.
        /// </summary>
        private Transaction _transaction = null;
        private Autodesk.Revit.DB.View _view;
        FormAnalyseQuantities1 _form = null;
        private DataTable _allElementsDataTable = null;

        public void Proceed(ExternalCommandData commandData)
        {
            // Uses the localized form caption as both title and transaction name, with no
            // controller and no schedule-column check.
            Proceed(commandData, Tallenex.Mui.Localization.GetString("FormAnalyseQuantities1"),null,false);
        }

        /// <summary>
        /// The form's controller is FormController when that is set, and otherwise a fresh
        /// AnalyseParametersController on each pass, whatever controller argument was passed in.
        /// </summary>
        public void Proceed(ExternalCommandData commandData, string transactionName, 
            ElementInfoControler controller, bool checkForScheduleColumns =false)
        {
            GC.Collect();
            // Makes the 900-pixel minimum width apply only to the first form built in this call;
            // forms rebuilt after a refresh keep their own width.
            bool corrected = false;

            _commandData = commandData;
            _view = _commandData.View;
            DbDocument = _commandData.Application.ActiveUIDocument.Document;
            UiDocument = _commandData.Application.ActiveUIDocument;

            _allDocuments = DocumentManager.GetAllDocuments(DbDocument);

            // If the first load throws, no transaction is started and no form is shown.
            if (GetData())
            {
                _transaction = new Transaction(DbDocument);
                _transaction.Start(transactionName);

                try
                {
                    do
                    {
                        _form = null;
                        // A new form is built on every pass, so the title and settings below are
                        // reapplied after each refresh.
                        _form = new FormAnalyseQuantities1(_commandData, this, categorySelectedParametersXmlFile);
                        _form.Text = transactionName;
                        
                        if (!string.IsNullOrEmpty(selectedCategoriesName))
                            _form.Text += " - " + selectedCategoriesName;
                        
                        if (FormController == null) 
                            controller = new AnalyseParametersController();
                        else  controller = FormController;
                        
                        if (FormMultiConfigurationController != null) {
                            // Reset before every new form so the form loads the
                            // multi-configuration state again.
                            FormMultiConfigurationController.IsLoaded = false;
                            _form.FormMultiConfigurationController = FormMultiConfigurationController;
                        }
                        
                        _form.elementBrowser.selectedParametersFilePreffix = selectedParametersFilePreffix;
                        _form.elementBrowser.groupingFilePreffix = groupingFilePreffix;
                        
                        if (!corrected & (_form.Width < 900))
                        {
                            _form.Width = 900;
                            corrected = true;
                        }

                        _form.ShowSelectCategories = true;
                        _form.CheckForScheduleColumns = checkForScheduleColumns;

                        _form.ShowDialog(_allDocuments, _allElements, _selectedElements, categorySelectedParametersXmlFile, controller);

                        // Adjust View hands control back to Revit for a pick, then reopens the
                        // same form without rebuilding it.
                        while (_form.ExitCode == FormAnalyseQuantities1.ExitCodes.AdjustView)
                        {
                            SelectionUtils.PickOne(UiDocument);
                            
                            _form.ExitCode = FormAnalyseQuantities1.ExitCodes.Undefined;
                            // Passing true reopens the existing form instance instead of starting
                            // a new setup.
                            _form.ShowDialog(true);
                        }

                        // Any exit code other than RefreshData ends the loop; RefreshData clears the
                        // element list and reloads it through GetData.
                        if (_form.ExitCode != FormAnalyseQuantities1.ExitCodes.RefreshData)
                            break;

                        _form.ExitCode = FormAnalyseQuantities1.ExitCodes.Undefined;
                        // Both the full list and _selectedElements are cleared before the
                        // reload.
                        _allElements.Clear();
                        _selectedElements.Clear();
                    }
                    while (GetData());

                    // Only the last form shown decides the outcome; this also holds when a reload
                    // fails after a refresh and the loop ends.
                    if (_form.DialogResult == DialogResult.OK)
                    {
                        _transaction.Commit();
                    }
                    else
                        _transaction.RollBack();
                }

                catch (Exception e)
                {
                    DebugUtilities.WriteLine(" Proceed(ExternalCommandData commandData, string transactionName, Tallenex.Revit.LE.Extentions.Common.Controls.ElementInfoControler controller) ", e);
                    // Any exception during the dialog loop undoes all changes made in this
                    // transaction.
                    _transaction.RollBack();
                }
            }
        }

        /// <summary>
        /// Groups the selected elements' categories by integer id, so duplicates collapse, and
        /// returns false only when an exception is thrown. Example: selecting three walls and then
        /// a door first sets "spap_Walls.xml" and the name "Walls"; the door, as a second category,
        /// switches these to "spap__Default.xml" and an empty name. An empty selection adds no
        /// elements and still returns true.
        /// </summary>
        public bool GetData()
        {
            try
            {
                Dictionary<int, Category> selectedCategories = new Dictionary<int, Category>();
                foreach (Element element in this.UiDocument.Selection.Elements)
                {
                    if (element != null && element.Category != null && element.Category.Id != null)
                    {
                        if (!selectedCategories.ContainsKey(element.Category.Id.IntegerValue))
                        {
                            selectedCategories.Add(element.Category.Id.IntegerValue, element.Category);

                            // Only the first distinct category sets the category-specific file and
                            // pushes its id into the default configuration.
                            if (selectedCategories.Count == 1)
                            {
                                categorySelectedParametersXmlFile = selectedParametersFilePreffix + element.Category.Name + ".xml";
                                selectedCategoriesName = element.Category.Name;

                                if (FormController != null && FormController.DefaultConfiguration != null)
                                {
                                    FormController.DefaultConfiguration.SetCategoryData(element.Category.Id.IntegerValue);
                                }
                            }
                            else
                            {
                                categorySelectedParametersXmlFile = selectedParametersFilePreffix + "_Default" + ".xml";
                                selectedCategoriesName = "";
                            }
                        }
                    }
                }

                // Appends to the existing lists without clearing them; Proceed clears them before
                // each reload.
                GetElementInfoPartial(selectedCategories);

                return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaaa " , e);
            }
            return false;
        }

        /// <summary>
        /// Collects every non-type instance of each category from every non-null document and adds
        /// it without any field-group setting.
        /// </summary>
        private void GetElementsFull(Dictionary<int, Category> categories)
        {
            foreach (KeyValuePair<int, Category> kvp in categories)
            {
                // Resolves the category from the active document by its integer id and uses that
                // category's id to filter every document.
                ElementId id = DocumentManager.GetCategory(DbDocument, kvp.Key).Id;
                foreach (Document doc in _allDocuments)
                {
                    if (doc != null)
                    {
                        FilteredElementCollector collector = new FilteredElementCollector(doc);
                        collector.OfCategoryId(id).WhereElementIsNotElementType();
                        foreach (Element el in collector)
                        {
                            AddElementInfoCS2Collections(el);
                        }
                    }
                }
            }
        }

        private void GetElementInfoPartial(Dictionary<int, Category> categories)
        {
            // Computed once, before the loops, from the filter of the controller selected for the
            // current parameters file.
            ElementInfoCS.ElementFieldGroups agregatedFieldGroup = GetSelectedGroups();
            
            foreach (KeyValuePair<int, Category> kvp in categories)
            {
                ElementId id = DocumentManager.GetCategory(DbDocument, kvp.Key).Id;
                foreach (Document doc in _allDocuments)
                {
                    if (doc != null)
                    {
                        FilteredElementCollector collector = new FilteredElementCollector(doc);
                        collector.OfCategoryId(id).WhereElementIsNotElementType();
                        foreach (Element element in collector)
                        {
                            AddPartialElementInfoCS2Collections(element, agregatedFieldGroup);
                        }
                    }
                }
            }
        }

        private void AddPartialElementInfoCS2Collections(Element element, ElementInfoCS.ElementFieldGroups agregatedFieldGroup)
        {
           ElementInfoCS cs = new ElementInfoCS(element, true);

           // Elements whose document path differs from the active document's path are marked
           // read-only.
           if (DbDocument.PathName != element.Document.PathName)
           {
               cs.ReadOnly = true;
           }

            _allElements.Add(cs);
            _selectedElements.Add(cs);
        }

        private void AddElementInfoCS2Collections(Element element)
        {
            ElementInfoCS cs = new ElementInfoCS(element, true);
                

            if (DbDocument.PathName != element.Document.PathName)
            {
                cs.ReadOnly = true;
            }

            _allElements.Add(cs);
            _selectedElements.Add(cs);
        }

        /// <summary>
        /// Turns the group captions in the controller's selected filter into a combined flag value
        /// by comparing each caption with the localized captions. Example: the Common and Costs
        /// captions give Common | Cost. Captions that match nothing are ignored, and a null
        /// selected filter gives None.
        /// </summary>
        private ElementInfoCS.ElementFieldGroups GetSelectedGroups()
        {
            ElementInfoControlerModify2 controller = null;
            if (this.FormController== null) 
                controller = new ElementInfoControlerModify2(groupingFilePreffix + categorySelectedParametersXmlFile,
                    categorySelectedParametersXmlFile, null);
            else  controller = FormController;
            Common.Controls.DataSerializations.ElementFilter filter;
            Common.Controls.DataSerializations.ElementFilterSelected selectedFilter;

            controller.GetFilter(out filter, out selectedFilter);
            ElementInfoCS.ElementFieldGroups agregatedFieldGroup = ElementInfoCS.ElementFieldGroups.None;
            if (selectedFilter != null)
            {
                foreach(string item in selectedFilter.Groups)
                {
                    if (item == Tallenex.Mui.Localization.GetString("globalCaptionArchitectural"))
                    {
                        agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Architectural;
                    }
                    if (item == Tallenex.Mui.Localization.GetString("globalCaptionCommon"))
                    {
                        agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Common;
                    }
                    if (item == Tallenex.Mui.Localization.GetString("globalCaptionHost"))
                    {
                        agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Host;
                    }
                    if (item == Tallenex.Mui.Localization.GetString("globalCaptionMechanical"))
                    {
                        agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Mechanical;
                    }
                    if (item == Tallenex.Mui.Localization.GetString("globalCaptionCosts"))
                    {
                        agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Cost;
                    }
                    if (item == Tallenex.Mui.Localization.GetString("globalCaptionAssembly"))
                    {
                        agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Assembly;
                    }
                }
            }
            return agregatedFieldGroup;
        }

    }
}
