/*
 * Gathers structural opening data for the active Revit document and hands it to a modeless editing
 * form. RecheckWithLikedFile picks the data source from the selection: linked-model instances
 * first, otherwise windows and doors, prompting for one pick when neither is selected. Both paths
 * build a linked-document scope, have the wall openings manager compare stored opening records
 * with the model, and collect each distinct opening and window element named by persisted records.
 * They then open the form. The scope is kept in a public field so RecheckWithLikedFileRefresh can
 * rebuild the same data and reinitialize the open form's browser.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    using Tallenex.Gui.Forms;
    using Tallenex.Mui;
    using Tallenex.Revit.LE.Extentions.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;

    public class StructuralOpeningsFormManger
    {
        /// <summary>
        /// Active document captured once in the constructor; all lookups and persistence calls
        /// below run against it even if another document later becomes active.
        /// </summary>
        public Document _currentDocument;
        private ExternalCommandData _commandData;
        private UIDocument _uiDocument;
        /// <summary>
        /// Parameter configuration file name passed unchanged to the modeless form on every open.
        /// </summary>
        private string categorySelectedParameterXmlFile = "Openings.xml";
        /// <summary>
        /// Linked-document scope chosen by the last RecheckWithLikedFile; when null,
        /// RecheckWithLikedFileRefresh takes its unscoped branch.
        /// </summary>
        public List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData;

        /// <summary>
        /// Reads the active UI document from the command data, so this must be constructed while a
        /// document is open.
        /// </summary>
        public StructuralOpeningsFormManger(ExternalCommandData commandData)
        {
            _commandData = commandData;
            _currentDocument = commandData.Application.ActiveUIDocument.Document;
            _uiDocument = commandData.Application.ActiveUIDocument;
        }

        /// <summary>
        /// Returns the form's result when the form opens. It returns Succeeded when nothing usable
        /// is selected or picked, when the linked information comes back null, or when any step
        /// throws. selectedElements is always assigned: it stays empty in the linked branch and
        /// holds the selected windows and doors in the other branch.
        /// </summary>
        public Result RecheckWithLikedFile(ModlessInsertUpdate modless, out HashSet<ElementInfoCS> selectedElements, bool showOpeningHost = false)
        {
            selectedElements = new HashSet<ElementInfoCS>();
            //set Linkedd Information;
            GetLinkedFilesAndOrWindowsDoors(_uiDocument, out List<Element> selectedLinkedFiles, out List<Element> selectedWindowsDoors);

            // Linked instances take precedence: if the selection holds both links and windows or
            // doors, only the links are used.
            if (selectedLinkedFiles.Count > 0)
            {
                // Resolves the selected link instances to their documents and builds the scope
                // that later refreshes reuse.
                SelectedLinkedDocumentInformationData = DocumentManager.GetLinkedDocumentsInformation(_currentDocument,
                   DocumentManager.GetLinkedDocumentsFromLinkElements(selectedLinkedFiles, _currentDocument)
               );
                // The progress window is hidden again both before the form opens and in the catch
                // below.
                Progress.Show(Localization.GetString("menuItemProccessTree"), true);
                Progress.SetStatus("Refreshing Data..");
                if (SelectedLinkedDocumentInformationData != null)
                {
                    try
                    { var manager = new OpeningsManagerWALL(_currentDocument);

                        List<OpeningInfo> originalOpeningInfo = new List<OpeningInfo>();
                        DataTable originalOpenigingInfoDataTable = new DataTable();
                        DataTable originalWindowDoorInfoDataTable = new DataTable();

                        // The out arguments replace the empty list and tables allocated just
                        // above; walls is handed to the form and checked for emptiness.
                        var walls = manager.CollectInitailDataComareWithReal(SelectedLinkedDocumentInformationData,
                            out originalOpeningInfo, out originalOpenigingInfoDataTable, out originalWindowDoorInfoDataTable);

                        var allDocuments = DocumentManager.GetAllDocuments(_currentDocument);
                        selectedElements = new HashSet<ElementInfoCS>();

                        List<ElementInfoCS> selectedOpenningsWindows = new List<ElementInfoCS>();
                        var manipulationManager = OpeningsProjectInfoPersistence.Init(_currentDocument, true);
                        // Only persisted opening records that belong to the selected linked
                        // documents are read here.
                        List<OpeningInfo> allope = manipulationManager.GetAllOpeningInfo(SelectedLinkedDocumentInformationData);

                        // Each record yields at most one opening and one window element. The list
                        // is checked by integer element id so each element appears once, e.g. two
                        // records pointing at the same window add it only once.
                        foreach (var op in allope)
                        {
                            Element opening = null, window = null;
                            Instance hosts = null;
                            manipulationManager.GetElements(op, out window, out opening, out hosts);

                            if (opening != null)
                            {
                                if (!selectedOpenningsWindows.Any(x => x.Id == opening.Id.IntegerValue))
                                {
                                    selectedOpenningsWindows.Add(new ElementInfoCS(opening, true));
                                }
                            }
                            if (window != null)
                            {
                                if (!selectedOpenningsWindows.Any(x => x.Id == window.Id.IntegerValue))
                                {
                                    selectedOpenningsWindows.Add(new ElementInfoCS(window, true));
                                }
                            }
                        }

                        //now we have all information neccesasry
                        if (walls.Count == 0)
                        {
                            // An empty result only shows an information message; the form still
                            // opens with no walls.
                            Tallenex.Revit.LE.Extentions.Utilities.MessageBoxUtilities.ShowMessage1(Localization.GetString("messageStructuralOpeningsNotFound"), MessageBoxIcon.Information);
                        }
                        Progress.Hide();
                        // The still-empty selectedElements set is passed, so in this branch the
                        // form receives no selected elements.
                        return modless.ModifyElementsModless(walls, allDocuments, selectedOpenningsWindows,
                            selectedElements, categorySelectedParameterXmlFile, SelectedLinkedDocumentInformationData,
                            originalOpeningInfo, originalOpenigingInfoDataTable, originalWindowDoorInfoDataTable, null, showOpeningHost);
                    }
                    catch {
                        // Any exception is swallowed after hiding progress, and the method falls
                        // through to return Succeeded.
                        Progress.Hide();
                    }
                }
            }
            else if (selectedWindowsDoors.Count > 0)
            {
                // In this branch the scope comes from the link instances recorded against the
                // selected windows' and doors' opening records.
                try {
                    //try to find host UniqueId and find type to incorporate
                    var manager = new OpeningsManagerWALL(_currentDocument);

                    // Reads every persisted opening record, unfiltered, before matching the
                    // records to the selection.
                    List<OpeningInfo> originalOpeningInfo = manager.OpeningsPersistance.GetAllOpeningInfo();

                    List<Element> elements = new List<Element>();
                    List<OpeningInfo> tempInfos = new List<OpeningInfo>();
                    // A record is kept only when its openingUID equals the UniqueId of a selected
                    // window or door; unmatched records are dropped.
                    foreach (var opInfo in originalOpeningInfo)
                    {
                        var tuple = selectedWindowsDoors.Find(eqw => eqw.UniqueId == opInfo.openingUID);
                        if (tuple  != null)
                        {
                            elements.Add(tuple);
                            tempInfos.Add(opInfo);
                        }
                    }

                    // Groups the linked instances named in the kept records by type name, adding
                    // each instance once per group. For example, two records on the same link
                    // instance of type "A" give one key "A" with one instance. Different types
                    // that share a name merge under one key.
                    Dictionary<string, List<Instance>> instancesByType = new Dictionary<string, List<Instance>>();
                    foreach (var inf in tempInfos)
                    {
                        // The record's linkedInstancesUID is resolved in the current document;
                        // anything that is not an Instance is skipped.
                        var element = ElementInfoCS.GetElement(_currentDocument, inf.linkedInstancesUID);
                        if (element != null && element is Instance)
                        {
                            Instance instance = element as Instance;
                            if (instance != null)
                            {
                                ElementId id = instance.GetTypeId();
                                if (id != null)
                                {
                                    // If the id does not resolve to an ElementType, wt is null,
                                    // reading its Name throws, and the empty catch skips that
                                    // instance.
                                    ElementType wt = ElementInfoCS.GetElement(_currentDocument, id) as ElementType;
                                    try
                                    {
                                        if (!instancesByType.ContainsKey(wt.Name))
                                            instancesByType.Add(wt.Name, new List<Instance> { instance });
                                        else if (!instancesByType[wt.Name].Any(x => x.Id == instance.Id))
                                            instancesByType[wt.Name].Add(instance);
                                    }
                                    catch(Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }

                    // An empty scope is turned into null, so a later RecheckWithLikedFileRefresh
                    // takes its unscoped branch.
                    SelectedLinkedDocumentInformationData = DocumentManager.GetLinkedDocumentsInformation(_currentDocument, instancesByType);
                    if (SelectedLinkedDocumentInformationData.Count == 0) SelectedLinkedDocumentInformationData = null;

                    List<OpeningInfo> originalOpeningInfo2 = new List<OpeningInfo>();
                    DataTable originalOpenigingInfoDataTable = new DataTable();
                    DataTable originalWindowDoorInfoDataTable = new DataTable();

                    var walls = manager.CollectInitailDataComareWithReal(SelectedLinkedDocumentInformationData,
                         out originalOpeningInfo2, out originalOpenigingInfoDataTable, out originalWindowDoorInfoDataTable);

                    var allDocuments = DocumentManager.GetAllDocuments(_currentDocument);
                    selectedElements = new HashSet<ElementInfoCS>();
                    // The user's selected windows and doors become the returned selection, each
                    // wrapped with the same true flag used for the openings.
                    foreach (var selectedElement in selectedWindowsDoors)
                    {
                        selectedElements.Add(new ElementInfoCS(selectedElement, true));
                    }

                    // selectedNew is a second set holding the same items, so the form gets a
                    // different set instance from the out parameter while the ElementInfoCS
                    // objects are shared.
                    HashSet<ElementInfoCS> selectedNew = new HashSet<ElementInfoCS>();

                    foreach (ElementInfoCS selectedEl in selectedElements)
                    {
                        selectedNew.Add(selectedEl);
                    }

                    List<ElementInfoCS> selectedOpeningsWindows = new List<ElementInfoCS>();
                    var manipulationManager = OpeningsProjectInfoPersistence.Init(_currentDocument, true);
                    // Unlike the linked branch, all persisted records are read here, not just
                    // those in the scope.
                    List<OpeningInfo> allope = manipulationManager.GetAllOpeningInfo();

                    foreach (var op in allope)
                    {
                        Element opening = null, window = null;
                        Instance hosts = null;
                        manipulationManager.GetElements(op, out window, out opening, out hosts);

                        if (opening != null)
                        {
                            if (!selectedOpeningsWindows.Any(x => x.Id == opening.Id.IntegerValue))
                            {
                                selectedOpeningsWindows.Add(new ElementInfoCS(opening, true));
                            }
                        }
                        if (window != null)
                        {
                            if (!selectedOpeningsWindows.Any(x => x.Id == window.Id.IntegerValue))
                            {
                                selectedOpeningsWindows.Add(new ElementInfoCS(window, true));
                            }
                        }
                    }

                    //now we have all information neccesasry
                    if (walls.Count == 0)
                    {
                        // As in the linked branch, no walls only produces a message and the form
                        // still opens.
                        Tallenex.Revit.LE.Extentions.Utilities.MessageBoxUtilities.ShowMessage1(Localization.GetString("messageStructuralOpeningsNotFound"), MessageBoxIcon.Information);
                    }
                    Progress.Hide();
                    // The form receives the user's windows and doors through selectedNew as its
                    // selection set.
                    return modless.ModifyElementsModless(walls, allDocuments, selectedOpeningsWindows,
                        selectedNew, categorySelectedParameterXmlFile, SelectedLinkedDocumentInformationData, originalOpeningInfo2,
                        originalOpenigingInfoDataTable, originalWindowDoorInfoDataTable, null,showOpeningHost);
                }catch{
                    // Exceptions are swallowed after hiding progress, and control falls through to
                    // return Succeeded.
                    Progress.Hide();
                }
            }
            // Reached when no links, windows or doors are selected or picked, when the linked
            // scope is null in the first branch, or after a swallowed exception.
            return Result.Succeeded;
        }

        /// <summary>
        /// Rebuilds the same data as RecheckWithLikedFile without reading the selection again,
        /// using the scope saved by the last call. The data goes into the open form's element
        /// browser instead of opening a new form. No progress window or empty-walls message is
        /// shown, and with a null modless the data is collected but not used.
        /// </summary>
        public void RecheckWithLikedFileRefresh(ModlessInsertUpdate modless)
        {
            // With a saved scope, opening records are read only for the linked documents in that
            // scope.
            if (SelectedLinkedDocumentInformationData != null)
            {
                var manager = new OpeningsManagerWALL(_currentDocument);
                List<OpeningInfo> originalOpeningInfo = new List<OpeningInfo>();
                DataTable originalOpenigingInfoDataTable = new DataTable();
                DataTable originalWindowDoorInfoDataTable = new DataTable();

                var walls = manager.CollectInitailDataComareWithReal(SelectedLinkedDocumentInformationData,
                    out originalOpeningInfo, out originalOpenigingInfoDataTable, out originalWindowDoorInfoDataTable);

                var allDocuments = DocumentManager.GetAllDocuments(_currentDocument);
                // The browser is reinitialized with an empty selection set in both branches.
                HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

                //Selection openingai
                List<ElementInfoCS> selectedOpenningsWindows = new List<ElementInfoCS>();
                var manipulationManager = OpeningsProjectInfoPersistence.Init(_currentDocument, true);
                List<OpeningInfo> allope = manipulationManager.GetAllOpeningInfo(SelectedLinkedDocumentInformationData);

                foreach (var op in allope)
                {
                    Element opening = null, window = null;
                    Instance hosts = null;
                    manipulationManager.GetElements(op, out window, out opening, out hosts);

                    if (opening != null)
                    {
                        if (!selectedOpenningsWindows.Any(x => x.Id == opening.Id.IntegerValue))
                        {
                            selectedOpenningsWindows.Add(new ElementInfoCS(opening, true));
                        }
                    }
                    if (window != null)
                    {
                        if (!selectedOpenningsWindows.Any(x => x.Id == window.Id.IntegerValue))
                        {
                            selectedOpenningsWindows.Add(new ElementInfoCS(window, true));
                        }
                    }
                }

                if (modless != null)
                {
                    // InitOpenings2 receives unit by reference; the value it leaves is not read
                    // afterwards.
                    string unit = "";
                    modless.modifyFormModless.elementBrowser.InitOpenings2(_commandData, allDocuments,
                       selectedOpenningsWindows, selectedElements, null, walls, ref unit, SelectedLinkedDocumentInformationData,
                        originalOpeningInfo, originalOpenigingInfoDataTable, originalWindowDoorInfoDataTable);
                }
            }
            else
            {
                // The scope is null here, and null is what is passed on to the comparison and to
                // the browser.
                var manager = new OpeningsManagerWALL(_currentDocument);

                List<OpeningInfo> originalOpeningInfo = new List<OpeningInfo>();
                DataTable originalOpenigingInfoDataTable = new DataTable();
                DataTable originalWindowDoorInfoDataTable = new DataTable();

                var walls = manager.CollectInitailDataComareWithReal(SelectedLinkedDocumentInformationData,
                     out originalOpeningInfo, out originalOpenigingInfoDataTable, out originalWindowDoorInfoDataTable);

                var allDocuments = DocumentManager.GetAllDocuments(_currentDocument);
                HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

                HashSet<ElementInfoCS> selectedNew = new HashSet<ElementInfoCS>();

                List<ElementInfoCS> selectedOpenningsWindows = new List<ElementInfoCS>();
                var manipulationManager = OpeningsProjectInfoPersistence.Init(_currentDocument, true);
                // All persisted records are read, as in the windows/doors branch of
                // RecheckWithLikedFile.
                List<OpeningInfo> allope = manipulationManager.GetAllOpeningInfo();

                foreach (var op in allope)
                {
                    Element opening = null, window = null;
                    Instance hosts = null;
                    manipulationManager.GetElements(op, out window, out opening, out hosts);

                    if (opening != null)
                    {
                        if (!selectedOpenningsWindows.Any(x => x.Id == opening.Id.IntegerValue))
                        {
                            selectedOpenningsWindows.Add(new ElementInfoCS(opening, true));
                        }
                    }
                    if (window != null)
                    {
                        if (!selectedOpenningsWindows.Any(x => x.Id == window.Id.IntegerValue))
                        {
                            selectedOpenningsWindows.Add(new ElementInfoCS(window, true));
                        }
                    }
                }

                if (modless != null)
                {
                    string unit2 = "";
                    modless.modifyFormModless.elementBrowser.InitOpenings2(_commandData, allDocuments,
                        selectedOpenningsWindows, selectedNew, null, walls, ref unit2, SelectedLinkedDocumentInformationData,
                         originalOpeningInfo, originalOpenigingInfoDataTable, originalWindowDoorInfoDataTable);
                }
            }
        }

        /// <summary>
        /// Fills both lists from the current selection by category. When both are empty, it prompts
        /// for a single pick, adds it to the selection and classifies it again. A null pick, or a
        /// pick of any other category, leaves both lists empty.
        /// </summary>
        private void GetLinkedFilesAndOrWindowsDoors(UIDocument uiDocument, out List<Element> selectedLinkedFiles, out List<Element> selectedWindowsDoors)
        {
            selectedLinkedFiles = SelectionUtils.GetElementsFromSelection(uiDocument, new List<int>() { (int)BuiltInCategory.OST_RvtLinks });
            selectedWindowsDoors = SelectionUtils.GetElementsFromSelection(uiDocument, new List<int>() { (int)BuiltInCategory.OST_Windows, (int)BuiltInCategory.OST_Doors });
            if (selectedLinkedFiles.Count == 0 && selectedWindowsDoors.Count == 0)
            {

                // pick element in model
                ISelectionFilter selfilter = new LinkedFileDoorWindowSelectionFilter();

                // The filter limits what the user can pick, and the prompt text comes from
                // localization.
                Element selectedElement = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element, selfilter, Localization.GetString("messageSelectFileOrElements"));
                if (selectedElement != null)
                {
                    // The picked element is added to the UI selection so the queries below find
                    // it; it stays selected in Revit afterwards.
                    uiDocument.Selection.Elements.Add(selectedElement);
                    selectedLinkedFiles = SelectionUtils.GetElementsFromSelection(uiDocument, new List<int>() { (int)BuiltInCategory.OST_RvtLinks });
                    selectedWindowsDoors = SelectionUtils.GetElementsFromSelection(uiDocument, new List<int>() { (int)BuiltInCategory.OST_Windows, (int)BuiltInCategory.OST_Doors });
                }
            }
        }
    }
}
