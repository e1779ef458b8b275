/*
 * Finds, for selected Revit elements that lie in a Space or Room, the other model elements their
 * geometry intersects, and shows the results in a form that refreshes as the model changes.
 * InitializeInterferenceCheck builds the list of elements to test, either from the current
 * selection or from a pick prompt, and sets up the fill and run strategies.
 * InvokeInterferenceCheck then passes each element to the run manager and stores the hits in a
 * dictionary keyed by the tested element. EliminateRedundantInterferenceElements can drop mirrored
 * entries before ShowInterferenceCheckData displays that dictionary. After the form call returns,
 * the Idling handler reopens the form modelessly, registers an updater whose callback re-runs the
 * check, runs actions queued by the form, and tears everything down once the form is hidden.
 */
namespace Tallenex.Revit.LE.Extentions.Utilities
{
    using Tallenex.Gui.Forms;
    using Tallenex.Mui;
    using Tallenex.Revit.LE.Extentions.Common;
    using Tallenex.Revit.LE.Extentions.Common.Controls;
    using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
    using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
    using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck;
    using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Controllers;
    using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums;
    using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun;
    using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods;
    using Tallenex.Revit.LE.Extentions.Utilities.TrigerUpdater;
    using Tallenex.MELVOTOR.Revit.UnitUtilities;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Events;
    using Autodesk.Revit.UI.Selection;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The selected list, the result dictionary and the space caches are fields shared across
    /// calls. So InitializeInterferenceCheck, or SetSelectedFamilyInstance plus
    /// InterferenceRunManager as the refresh callback uses, must come before
    /// InvokeInterferenceCheck, and that before ShowInterferenceCheckData.
    /// </summary>
    public class InterferenceCheckUtilities
    {
        #region Members

        /// <summary>
        /// Decides which elements of each spatial element become the test list in the by-space
        /// mode. InitializeInterferenceCheck sets it to the given manager or to a
        /// StandartInterferenceElementFillManager, and only
        /// FillSelectedElemensListBySeletionInSpace uses it.
        /// </summary>
        public InterferenceCheckUtilitiesSelectionMethods.I_InterferenceElementFillManager fillManager;

        /// <summary>
        /// Source of the active document, the selection and the add-in id for every step. The
        /// constructor stores it and nothing replaces it; ShowInterferenceCheckData checks it for
        /// null, but InitializeInterferenceCheck and the extraction helpers use it directly.
        /// </summary>
        private Autodesk.Revit.UI.ExternalCommandData _commandData;

        /// <summary>
        /// SelectedFamilyInstance is using to refreshing which one selected family instances for interference check
        /// </summary>
        private List<Element> _selectedFamilyInstances;

        #region Space Selection Method

        /// <summary>
        /// To find spatial element by element id
        /// </summary>
        public Dictionary<int, int> elementSpaceDictionary;

        /// <summary>
        /// To find all Revit Element in spatial element
        /// </summary>
        public Dictionary<int, List<ElementId>> spaceElementsDictionary;

        #endregion

        /// <summary>
        /// Result of the last InvokeInterferenceCheck: each tested element mapped to the distinct
        /// elements it intersects. Entries with no hits are never added, and every run replaces the
        /// whole dictionary.
        /// </summary>
        private Dictionary<Element, List<Element>> _elementIntersectionDictionary;

        /// <summary>
        /// Controling if the Modifyform will show or not
        /// </summary>
        private bool CanShowForm;

        /// <summary>
        /// Kept so the Idling handler can unsubscribe from the same application object it was
        /// attached to in ShowInterferenceCheckData.
        /// </summary>
        Autodesk.Revit.UI.UIApplication revitApp;

        /// <summary>
        /// Integer category ids seen among the selected elements in the by-space mode. When
        /// ForSearchInSpatialElementUseSelectedElementsCategories is false, a non-empty list that a
        /// caller filled beforehand is left as it is.
        /// </summary>
        public List<int> spatialElementCategories;

        /// <summary>
        /// Spatial element id, then category id, then the selected elements of that category in
        /// that spatial element. It is built alongside spatialElementCategories and handed to the
        /// fill manager.
        /// </summary>
        public Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the field itself, not a copy, so a caller that changes this list changes what
        /// InvokeInterferenceCheck will test.
        /// </summary>
        public List<Element> GetSelectedFamilyInstance { get { return _selectedFamilyInstances; } }

        /// <summary>
        /// Null until InvokeInterferenceCheck runs with a non-empty test list; the refresh callback
        /// reads it from a temporary instance.
        /// </summary>
        public Dictionary<Element, List<Element>> GetElementIntersectionDictionary { get { return _elementIntersectionDictionary; } }

        /// <summary>
        /// Lets a caller skip InitializeInterferenceCheck and supply the test list directly, as
        /// CallbackfRefresh does. The list is stored by reference.
        /// </summary>
        public List<Element> SetSelectedFamilyInstance { set { _selectedFamilyInstances = value; } }

        #endregion

        #region Prompt and Window Locations

        /// <summary>
        /// Status text shown while InitializeInterferenceCheck waits for the user to pick an
        /// element; it is public so a caller can replace it before that call.
        /// </summary>
        public string statusPrompt = Localization.GetString("messagePleaseSelectElementInSpace");

        #endregion

        /// <summary>
        /// True rebuilds the category lists from the selection on every by-space extraction. False
        /// keeps a category list a caller has already set, and builds one only when it is null or
        /// empty.
        /// </summary>
        public bool ForSearchInSpatialElementUseSelectedElementsCategories = true;

        /// <summary>
        /// Lower bound for the sprinkler cylinder radius, initialised from 500 millimetres
        /// converted to API units. InvokeInterferenceCheck overwrites it with 2.0 when the document
        /// displays metric units, so a value set by a caller does not survive in that case.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500d, DisplayUnitType.DUT_MILLIMETERS);

        /// <summary>
        /// Result form. ShowInterferenceCheckData creates it; the Idling handler reshows it
        /// modelessly and later sets it to null, and uses that null to know that teardown is done.
        /// </summary>
        Tallenex.Revit.LE.Extentions.Common.Controls.MODIFY2_TEST modifyForm;
        /// <summary>
        /// Strategy that performs the intersection search for each element.
        /// InitializeInterferenceCheck defaults it to FamilyInstnaceInterferenceRun;
        /// InvokeInterferenceCheck calls it without a null check, so it must be set before that
        /// call.
        /// </summary>
        public I_InterferenceRun InterferenceRunManager;
        /// <summary>
        /// Extra category ids that IsSprinklerCategory treats like sprinklers; when it is null,
        /// only the built-in Sprinklers category takes the sprinkler path.
        /// </summary>
        public List<int> categoryIds;
        public SolidProfileShape Shape;
        /// <summary>
        /// Passed to the by-space extraction and on to the fill manager, which decides what it
        /// filters.
        /// </summary>
        public bool searchOnlyForElementsWithSameType;

        /// <summary>
        /// Only stores the command data; the strategies and lists stay null until
        /// InitializeInterferenceCheck or the setters fill them.
        /// </summary>
        public InterferenceCheckUtilities(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        /// <summary>
        /// Builds the test list, replacing null arguments with a default filter and default
        /// strategies. The existing selection is tried first. If that yields nothing, the user is
        /// prompted in a loop until a usable element is picked, the prompt is cancelled, or a
        /// warning is dismissed with Cancel. canceled reports only a cancelled prompt, not a
        /// cancelled warning.
        /// </summary>
        public void InitializeInterferenceCheck(ref bool canceled, ISelectionFilter filter = null, bool useSelectionBySpace = false, I_InterferenceElementFillManager selectedElementFillManager = null, I_InterferenceRun interferenceRunManager = null)
        {
            if (filter == null)
            {
                // The same filter screens both the pick prompt and the existing selection.
                filter = new Tallenex.FENNOTOR.ElementUtils.SelectionFilter.FamilyInstanceFilter();
            }
            if (selectedElementFillManager == null)
            {
                fillManager = new Common.InterferenceCheck.WithTable.StandartInterferenceElementFillManager();
            }
            else
            {
                fillManager = selectedElementFillManager;
            }

            if (interferenceRunManager == null)
            {
                InterferenceRunManager = new FamilyInstnaceInterferenceRun();
            }
            else
            {
                InterferenceRunManager = interferenceRunManager;
            }

            // Both are reset on each call so values from an earlier run do not carry over. The
            // empty list is what starts the prompt loop below when the selection yields nothing.
            canceled = false;
            _selectedFamilyInstances = new List<Element>();
            // A pre-selection avoids the prompt entirely when at least one of its elements
            // qualifies.
            if (_commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                if (!useSelectionBySpace)
                {
                    ExtractSelectedElementsWhichHasRoomSpace(filter);
                }
                else
                {
                    ExtractSelectedElementsInRoomSpace(filter, searchOnlyForElementsWithSameType);
                }
            }

            // Each pass resets canceled so that only the latest prompt's outcome counts. A null
            // pick without a cancel simply prompts again.
            while (_selectedFamilyInstances.Count == 0)
            {
                canceled = false;
                Element selectedElement = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element, filter, statusPrompt, ref canceled);

                if (selectedElement != null)
                {
                    // An element outside every Space and Room is rejected here, because the run
                    // methods limit their search to the bounding box of the Space or Room.
                    var spaceSelected = ElementInfoCS.GetSpace(selectedElement);
                    var roomSelected = ElementInfoCS.GetRoom(selectedElement);
                    if (spaceSelected != null || roomSelected != null)
                    {
                        // The pick is added to the current selection, and the extraction then
                        // re-reads the whole selection, so earlier selected elements that pass the
                        // filter are included too.
                        _commandData.Application.ActiveUIDocument.Selection.Elements.Add(selectedElement);

                        if (_commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                        {
                            if (!useSelectionBySpace)
                            {
                                ExtractSelectedElementsWhichHasRoomSpace(filter);
                            }
                            else
                            {
                                ExtractSelectedElementsInRoomSpace(filter, searchOnlyForElementsWithSameType);
                            }
                            // Returns without re-checking the list, so in the by-space mode the
                            // caller can receive an empty list with canceled false if the fill
                            // manager adds nothing.
                            return;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        // OK returns to the prompt; Cancel or closing the box ends the method with
                        // canceled still false.
                        if (System.Windows.Forms.MessageBox.Show(Localization.GetString("messageSpaceRoomNotFoundForInterference"), Localization.GetString("commandInterferenceCheck"),
                            System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // A null pick that came from cancelling the prompt ends the loop with the list
                    // still empty.
                    if (canceled)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds elements whose geometry intersects any solid of a family instance. It first
        /// narrows the candidates to non-type, view-independent elements whose bounding boxes touch
        /// the box of the instance's Space or Room, then runs one solid intersection per solid.
        /// intersectingElements is created only on the first hit, so a null list passed in stays
        /// null when nothing intersects. Every failure is swallowed, leaving whatever was gathered
        /// so far.
        /// </summary>
        public void RunInterferenceCheckForSelectedElement(Element element, ref List<Element> intersectingElements)
        {
            // Deduplicates by integer id across all solids, since one neighbour can touch several
            // solids of the same instance.
            HashSet<int> elementsAdded = new HashSet<int>();
            try
            {
                if (element != null && element is FamilyInstance)
                {
                    FamilyInstance famInst = element as FamilyInstance;
                    if (famInst != null)
                    {
                        var sp = ElementInfoCS.GetSpace(famInst);
                        var Room = ElementInfoCS.GetRoom(element);
                        if (sp != null || Room != null)
                        {
                            BoundingBoxXYZ bbox = null;
                            // The Space box is preferred; the Room box is used only when there is
                            // no Space or the Space has no box. get_BoundingBox(null) gives the
                            // model box, not a view-specific one.
                            if (sp != null)
                            {
                                bbox = sp.get_BoundingBox(null);
                            }
                            if (bbox == null && Room != null)
                            {
                                bbox = Room.get_BoundingBox(null);
                            }

                            if (bbox != null)
                            {
                                Outline bboxOutline = new Outline(bbox.Min, bbox.Max);
                                if (bboxOutline != null)
                                {
                                    var bbFilter = new BoundingBoxIntersectsFilter(bboxOutline);
                                    if (bbFilter != null)
                                    {
                                        FilteredElementCollector filterElementsInterSectCollector = new FilteredElementCollector(famInst.Document);
                                        // The bounding-box filter is a quick filter, so this cheap
                                        // pass keeps the costly solid test to elements near the
                                        // Space or Room. An element outside that box is never
                                        // reported, even if it touches the instance.
                                        var intersectIds = filterElementsInterSectCollector.WherePasses(bbFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();

                                        if (intersectIds != null && intersectIds.Count > 0)
                                        {
                                            // An instance with no solids yields no results, even
                                            // when there are candidates.
                                            var solids = MyGeometry.GetSolids(famInst);
                                            if (solids != null && solids.Count > 0)
                                            {
                                                ElementInfoCS hostElementInfo = null;
                                                // A failure in the host lookup only means that no
                                                // host is excluded.
                                                try
                                                {
                                                    hostElementInfo = ElementInfoCS.GetHostData(famInst);
                                                }
                                                catch
                                                {
                                                }
                                                foreach (var solid in solids)
                                                {
                                                    if (solid != null)
                                                    {
                                                        // WherePasses adds its filter to the collector
                                                        // itself, so reusing one collector would require an
                                                        // element to hit every solid. A new collector per
                                                        // solid, seeded only with the candidate ids, keeps
                                                        // the solids independent.
                                                        var filterPipesCollector = new FilteredElementCollector(famInst.Document, intersectIds);
                                                        List<ElementId> excludeIds = new List<ElementId>();
                                                        if (hostElementInfo != null && hostElementInfo.HostElement != null && hostElementInfo.HostElement.Id != null)
                                                        {
                                                            excludeIds.Add(hostElementInfo.HostElement.Id);
                                                        }
                                                        excludeIds.Add(famInst.Id);
                                                        // Excluding the host and the instance itself keeps
                                                        // either of them from being reported as a clash with
                                                        // the instance.
                                                        filterPipesCollector.Excluding(excludeIds);

                                                        var intersectionFilter = new ElementIntersectsSolidFilter(solid);
                                                        // ElementIntersectsSolidFilter checks actual
                                                        // geometry and is a slow filter, which is why it
                                                        // runs only on the pre-filtered ids.
                                                        var intersectElements = filterPipesCollector.WherePasses(intersectionFilter).ToElements();
                                                        if (intersectElements != null && intersectElements.Count > 0)
                                                        {
                                                            if (intersectingElements == null)
                                                            {
                                                                intersectingElements = new List<Element>();
                                                            }
                                                            foreach (var cr in intersectElements)
                                                            {
                                                                try
                                                                {
                                                                    if (cr != null && cr.Id != null && elementsAdded.Contains(cr.Id.IntegerValue) == false)
                                                                    {
                                                                        intersectingElements.Add(cr);
                                                                        elementsAdded.Add(cr.Id.IntegerValue);
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sprinkler variant that tests a cylinder built from the instance's bounding box instead
        /// of its own solids. It needs a point-located family instance with a bounding box and a
        /// transform, lying in a Space or Room, and uses the same Space or Room pre-filter as the
        /// general method. The cylinder is centred on the location point; its radius is half the
        /// horizontal diagonal of the instance box, but at least defaultRadius, and it is extruded
        /// by the box height.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius)
        {
            HashSet<int> elementsAdded = new HashSet<int>();
            try
            {
                if (element != null && element is FamilyInstance)
                {
                    if (element.Location != null && element.Location is LocationPoint)
                    {
                        BoundingBoxXYZ bbox = element.get_BoundingBox(null);
                        if (bbox != null)
                        {
                            FamilyInstance famInst = element as FamilyInstance;
                            if (famInst != null)
                            {
                                Transform tr = famInst.GetTransform();
                                if (tr != null && tr.BasisZ != null)
                                {
                                    var sp = ElementInfoCS.GetSpace(famInst);
                                    var Room = ElementInfoCS.GetRoom(famInst);
                                    if (sp != null || Room != null)
                                    {
                                        BoundingBoxXYZ bboxSp = null;
                                        if (sp != null)
                                        {
                                            bboxSp = sp.get_BoundingBox(null);
                                        }
                                        if (bboxSp == null && Room != null)
                                        {
                                            bboxSp = Room.get_BoundingBox(null);
                                        }
                                        if (bboxSp != null)
                                        {
                                            Outline bboxOutline = new Outline(bboxSp.Min, bboxSp.Max);
                                            if (bboxOutline != null)
                                            {
                                                var bbFilter = new BoundingBoxIntersectsFilter(bboxOutline);
                                                if (bbFilter != null)
                                                {
                                                    FilteredElementCollector filterElementsInterSectCollector = new FilteredElementCollector(famInst.Document);
                                                    var intersectIds = filterElementsInterSectCollector.WherePasses(bbFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();
                                                    if (intersectIds != null && intersectIds.Count > 0)
                                                    {
                                                        // Location was checked to be a LocationPoint above,
                                                        // so this cast yields a point.
                                                        XYZ originSprinklerLocation = (famInst.Location as LocationPoint).Point;

                                                        XYZ bBoxMin = bbox.Min;
                                                        XYZ bBoxMax = bbox.Max;
                                                        XYZ maxPointWith = new XYZ(bBoxMax.X, bBoxMax.Y, bBoxMin.Z);

                                                        // Halves the diagonal of the box's bottom face: a
                                                        // box of 0.3 by 0.4 in X and Y gives a diagonal of
                                                        // 0.5 and a w of 0.25.
                                                        var w = maxPointWith.DistanceTo(bBoxMin);
                                                        w = w / 2;

                                                        // defaultRadius is a floor: with a w of 0.25 and a
                                                        // defaultRadius of 0.5, the cylinder radius becomes
                                                        // 0.5.
                                                        if (w < defaultRadius)
                                                        {
                                                            w = defaultRadius;
                                                        }

                                                        XYZ maxPointHeight = new XYZ(bBoxMin.X, bBoxMin.Y, bBoxMax.Z);

                                                        // The two points differ only in Z, so this is the
                                                        // box height: a box from Z 1.0 to 1.2 gives a height
                                                        // of 0.2.
                                                        var height = maxPointHeight.DistanceTo(bBoxMin);

                                                        CurveLoop curveLoop = new CurveLoop();
                                                        XYZ center = originSprinklerLocation;
                                                        Autodesk.Revit.Creation.Application creationUtility = element.Document.Application.Create;
                                                        // Together the two half arcs, from 0 to pi and from
                                                        // pi to 2 pi, form a full circle of radius w around
                                                        // the location point in the global XY plane.
                                                        Arc arc1 = MyGeometry.NewArc(creationUtility, center, w, 0.0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                                        Arc arc2 = MyGeometry.NewArc(creationUtility, center, w, Math.PI, 2.0 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                                                        curveLoop.Append(arc1);
                                                        curveLoop.Append(arc2);
                                                        List<CurveLoop> curveLoops = new List<CurveLoop>();
                                                        curveLoops.Add(curveLoop);

                                                        XYZ movementVec = tr.BasisZ;
                                                        // Extrudes the circle from the location point by
                                                        // height, in the direction of the instance's local Z
                                                        // axis.
                                                        Solid cylinder = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, movementVec, height);

                                                        FilteredElementCollector filterElementsIntersectCollectorTemp = new FilteredElementCollector(famInst.Document, intersectIds);

                                                        List<ElementId> excludeIdsTemp = new List<ElementId>();
                                                        ElementInfoCS hostElementInfo = null;
                                                        // The host lookup and its exclusion share one try,
                                                        // so a failing lookup only leaves the host among the
                                                        // candidates.
                                                        try
                                                        {
                                                            hostElementInfo = ElementInfoCS.GetHostData(famInst);
                                                            if (hostElementInfo != null && hostElementInfo.HostElement != null && hostElementInfo.HostElement.Id != null)
                                                            {
                                                                excludeIdsTemp.Add(hostElementInfo.HostElement.Id);
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        excludeIdsTemp.Add(famInst.Id);

                                                        filterElementsIntersectCollectorTemp.Excluding(excludeIdsTemp);
                                                        var intersectionFilterTemp = new ElementIntersectsSolidFilter(cylinder);
                                                        var intersectElements = filterElementsIntersectCollectorTemp.WherePasses(intersectionFilterTemp).ToElements();

                                                        if (intersectElements != null && intersectElements.Count > 0)
                                                        {
                                                            if (intersectingElements == null)
                                                            {
                                                                intersectingElements = new List<Element>();
                                                            }
                                                            foreach (var cr in intersectElements)
                                                            {
                                                                try
                                                                {
                                                                    // Besides the deduplication, the tested element's
                                                                    // own id is checked here as well as being excluded
                                                                    // above.
                                                                    if (cr != null && cr.Id != null && cr.Id.IntegerValue != element.Id.IntegerValue && elementsAdded.Contains(cr.Id.IntegerValue) == false)
                                                                    {
                                                                        intersectingElements.Add(cr);
                                                                        elementsAdded.Add(cr.Id.IntegerValue);
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Plain mode: keeps each selected element that the filter allows and that lies in a Space
        /// or Room. It appends to the test list without clearing it, and a null filter adds
        /// nothing.
        /// </summary>
        private void ExtractSelectedElementsWhichHasRoomSpace(ISelectionFilter filter)
        {
            if (filter != null)
            {
                foreach (Element element in _commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    if (filter.AllowElement(element))
                    {
                        var spaceExtracted = ElementInfoCS.GetSpace(element);
                        var RoomExtracted = ElementInfoCS.GetRoom(element);
                        if (spaceExtracted != null || RoomExtracted != null)
                        {
                            _selectedFamilyInstances.Add(element);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// By-space mode: groups the allowed selection by spatial element, then lets the fill
        /// manager decide the test list from those groups.
        /// </summary>
        private void ExtractSelectedElementsInRoomSpace(ISelectionFilter filter, bool searchOnlyForElementsWithSameType)
        {
            Dictionary<int, List<Element>> spatialElementSelectedElementsList = null;
            Dictionary<int, SpatialElement> spatialElementsDictionary = null;
            FillInitialInformationOfSpacesAndNumberOfElementsInEachSpace(ref spatialElementSelectedElementsList, ref spatialElementsDictionary, filter);

            FillSelectedElemensListBySeletionInSpace(spatialElementSelectedElementsList, spatialElementsDictionary, searchOnlyForElementsWithSameType);
        }

        /// <summary>
        /// Does nothing when no selected element lies in a spatial element, leaving the test list
        /// empty. Otherwise it builds the category lists as the flag dictates and passes them, the
        /// spatial elements and the test list to the fill manager.
        /// </summary>
        private void FillSelectedElemensListBySeletionInSpace(Dictionary<int, List<Element>> spatialElementSelectedElementsList, Dictionary<int, SpatialElement> spatialElementsDictionary, bool searchOnlyForElementsWithSameType)
        {
            if (spatialElementSelectedElementsList != null && spatialElementSelectedElementsList.Count > 0)
            {
                if (ForSearchInSpatialElementUseSelectedElementsCategories == true)
                {
                    FillSpatialElementCategoriesList(spatialElementSelectedElementsList);
                }
                else if (ForSearchInSpatialElementUseSelectedElementsCategories == false)
                {
                    if (spatialElementCategories == null || (spatialElementCategories != null && spatialElementCategories.Count == 0))
                    {
                        FillSpatialElementCategoriesList(spatialElementSelectedElementsList);
                    }
                }

                // The test list and elementSpaceDictionary both go by ref, so the fill manager can
                // replace them. elementSpaceDictionary later feeds FillSpaceElementsDictionary and
                // the run manager.
                fillManager.FillSpatialElementCategoriesList(spatialCategoryElements, spatialElementsDictionary, ref _selectedFamilyInstances, ref elementSpaceDictionary, _commandData.Application.ActiveUIDocument.Document, searchOnlyForElementsWithSameType);
            }
        }

        /// <summary>
        /// Builds two dictionaries keyed by the integer id of the spatial element: the allowed
        /// selected elements in each, and the spatial element itself. Both are created on the first
        /// allowed element, so they stay null when no element passes. Example: A and B in Space 10
        /// and C in Space 20 give {10:[A,B], 20:[C]} and {10:space 10, 20:space 20}.
        /// </summary>
        private void FillInitialInformationOfSpacesAndNumberOfElementsInEachSpace(ref Dictionary<int, List<Element>> spatialElementSelectedElementsList, ref Dictionary<int, SpatialElement> spatialElementsDictionary, ISelectionFilter filter)
        {
            foreach (Element element in _commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (filter != null && filter.AllowElement(element))
                {
                    if (spatialElementSelectedElementsList == null)
                    {
                        spatialElementSelectedElementsList = new Dictionary<int, List<Element>>();
                        spatialElementsDictionary = new Dictionary<int, SpatialElement>();
                    }

                    var spatial = ElementInfoCS.GetSpatialElement(element, false);
                    if (spatial != null)
                    {
                        if (spatialElementSelectedElementsList.ContainsKey(spatial.Id.IntegerValue))
                        {
                            spatialElementSelectedElementsList[spatial.Id.IntegerValue].Add(element);
                        }
                        else
                        {
                            spatialElementSelectedElementsList.Add(spatial.Id.IntegerValue, new List<Element> { element });
                            // Added only together with a new group, so the two dictionaries always
                            // share the same keys.
                            spatialElementsDictionary.Add(spatial.Id.IntegerValue, spatial);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records each grouped element's category id once in spatialElementCategories, and files
        /// the element under spatialCategoryElements[spatial][category]. Existing collections are
        /// appended to, not cleared. Example: A (category 5) and B (category 7) in Space 10 give
        /// categories [5,7] and {10:{5:[A],7:[B]}}.
        /// </summary>
        private void FillSpatialElementCategoriesList(Dictionary<int, List<Element>> spatialElementSelectedElementsList)
        {
            foreach (var kv in spatialElementSelectedElementsList)
            {
                if (kv.Value != null && kv.Value.Count > 0)
                {
                    foreach (var element in kv.Value)
                    {
                        if (element != null && element.Category != null && element.Category.Id != null)
                        {
                            // Both collections are created together, triggered by the category
                            // list being null.
                            if (spatialElementCategories == null)
                            {
                                spatialElementCategories = new List<int>();
                                spatialCategoryElements = new Dictionary<int, Dictionary<int, List<Element>>>();
                            }
                            // The spatial element is looked up again for each element, and an
                            // element without one is left out of both collections.
                            var spatial = ElementInfoCS.GetSpatialElement(element, false);
                            if (spatial != null)
                            {
                                if (spatialElementCategories.Contains(element.Category.Id.IntegerValue) == false)
                                {
                                    spatialElementCategories.Add(element.Category.Id.IntegerValue);
                                }
                                try
                                {
                                    if (spatialCategoryElements.ContainsKey(spatial.Id.IntegerValue) == false)
                                    {
                                        spatialCategoryElements.Add(spatial.Id.IntegerValue, new Dictionary<int, List<Element>>());
                                    }

                                    if (spatialCategoryElements[spatial.Id.IntegerValue].ContainsKey(element.Category.Id.IntegerValue) == false)
                                    {
                                        spatialCategoryElements[spatial.Id.IntegerValue].Add(element.Category.Id.IntegerValue, new List<Element>());
                                    }
                                    spatialCategoryElements[spatial.Id.IntegerValue][element.Category.Id.IntegerValue].Add(element);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the check for every element in the test list and rebuilds the result dictionary.
        /// When the list is null or empty it does nothing, leaving earlier results in place. It
        /// fills the space candidate cache first, then routes each element to the sprinkler or
        /// general method of InterferenceRunManager. Only elements with hits are kept, and a
        /// progress window shows the position and name of the current element.
        /// </summary>
        public void InvokeInterferenceCheck()
        {
            if (_selectedFamilyInstances != null && _selectedFamilyInstances.Count > 0)
            {
                try
                {
                    // In metric documents the radius floor is forced to 2.0, replacing the
                    // converted default or any value a caller set. If reading the unit system
                    // fails, DefaultRadius stays unchanged.
                    if ((_commandData != null) && (_commandData.Application.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.METRIC))
                    {
                        DefaultRadius = 2.0;
                    }
                }
                catch
                {
                }
                Progress.Show(Localization.GetString("commandInterferenceCheck"), true);

                _elementIntersectionDictionary = new Dictionary<Element, List<Element>>();

                // pCount advances for every list entry, including skipped ones, so the status
                // shows the position in the list.
                int pCount = 1;
                // Filled once before the loop, so every run call receives the same candidate cache
                // along with elementSpaceDictionary.
                FillSpaceElementsDictionary();
                foreach (Element element in _selectedFamilyInstances)
                {
                    if (element != null && element.Category != null && element.Category.Id != null)
                    {
                        Progress.SetStatus(pCount + "/" + _selectedFamilyInstances.Count + " " + element.Name + " ID : " + element.Id.IntegerValue);

                        List<Element> intersectingElements = null;
                        // Categories listed in categoryIds and, through the next branch, the
                        // built-in Sprinklers category take the sprinkler path with DefaultRadius;
                        // every other category uses the general check.
                        if (IsSprinklerCategory(element))
                        {
                            InterferenceRunManager.RunInterferenceCheckForSelectedSprinkler(element, ref intersectingElements, DefaultRadius, elementSpaceDictionary, spaceElementsDictionary);
                        }
                        else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                        {
                            InterferenceRunManager.RunInterferenceCheckForSelectedSprinkler(element, ref intersectingElements, DefaultRadius, elementSpaceDictionary, spaceElementsDictionary);
                        }
                        else
                        {
                            InterferenceRunManager.RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                        }
                        // Elements without hits are left out, so the dictionary holds only actual
                        // interferences.
                        if (intersectingElements != null && intersectingElements.Count > 0)
                            _elementIntersectionDictionary.Add(element, intersectingElements);
                    }

                    pCount++;
                }
                Progress.Hide(true);
            }
        }

        /// <summary>
        /// True when the element's category id is in categoryIds. A null categoryIds gives false,
        /// and any exception, for example from a null category, also gives false after being
        /// written to the debug log.
        /// </summary>
        private bool IsSprinklerCategory(Element element)
        {
            try
            {
                if (categoryIds == null)
                {
                    return false;
                }
                var idValue = element.Category.Id.IntegerValue;
                foreach (var categoryId in categoryIds)
                {
                    if (categoryId == idValue)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" IsSprinklerCategory(Element element)  ", ex1);
            }
            return false;
        }

        /// <summary>
        /// For each spatial element id among elementSpaceDictionary's values, caches the ids of
        /// non-type, view-independent elements whose bounding boxes touch that spatial element's
        /// box. Ids already cached are skipped, so the cache persists across runs on one instance,
        /// while an empty result is not stored and is computed again next time. With no
        /// elementSpaceDictionary the cache is only created empty.
        /// </summary>
        private void FillSpaceElementsDictionary()
        {
            if (spaceElementsDictionary == null)
            {
                spaceElementsDictionary = new Dictionary<int, List<ElementId>>();
            }
            if (elementSpaceDictionary == null)
            {
                return;
            }
            foreach (var kv in elementSpaceDictionary)
            {
                // Many elements map to the same spatial element, so this check collects each
                // spatial element only once.
                if (spaceElementsDictionary.ContainsKey(kv.Value) == false)
                {
                    try
                    {
                        var sp = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, kv.Value) as SpatialElement;
                        if (sp != null)
                        {
                            BoundingBoxXYZ bboxSp = sp.get_BoundingBox(null);
                            if (bboxSp != null)
                            {
                                Outline bboxOutline = new Outline(bboxSp.Min, bboxSp.Max);
                                if (bboxOutline != null)
                                {
                                    var bbFilter = new BoundingBoxIntersectsFilter(bboxOutline);
                                    if (bbFilter != null)
                                    {
                                        FilteredElementCollector filterElementsInterSectCollector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                                        var intersectIds = filterElementsInterSectCollector.WherePasses(bbFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();
                                        if (intersectIds != null && intersectIds.Count > 0)
                                        {
                                            spaceElementsDictionary.Add(kv.Value, intersectIds.ToList());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Removes mirrored result entries. For each entry not yet marked, the key id and its hit
        /// ids are sorted and compared with the same list for every other entry, and a match marks
        /// the other entry for removal. Example: A:[B] and B:[A] both give [A,B], so B is removed
        /// and A kept. With onlyOneWithAnother true only two-id lists are compared; with false,
        /// A:[B,C], B:[A,C] and C:[A,B] leave only A.
        /// </summary>
        public void EliminateRedundantInterferenceElements(bool onlyOneWithAnother = true)
        {
            if (_elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0)
            {
                HashSet<Element> addedElements = new HashSet<Element>();
                foreach (var k in _elementIntersectionDictionary)
                {
                    try
                    {
                        // Skipping marked entries is what keeps one entry of each matching group:
                        // once B is marked while A is processed, B can no longer mark A.
                        if (k.Key.Id != null && addedElements.Contains(k.Key) == false)
                        {
                            if (k.Value != null)
                            {
                                List<int> kIdList = new List<int>();
                                kIdList.Add(k.Key.Id.IntegerValue);
                                foreach (var kv in k.Value)
                                {
                                    kIdList.Add(kv.Id.IntegerValue);
                                }
                                if (kIdList != null && kIdList.Count > 0)
                                {
                                    // Sorting makes the comparison independent of order. Duplicate
                                    // ids are kept, so a list with repeated ids matches only a
                                    // list with the same repeats.
                                    kIdList = kIdList.OrderBy((k2) => k2).ToList();
                                    foreach (var kn in _elementIntersectionDictionary)
                                    {
                                        try
                                        {
                                            // Entries are told apart by key id, so an entry is
                                            // never compared with itself.
                                            if (kn.Key.Id != null && kn.Key.Id.IntegerValue != k.Key.Id.IntegerValue && kn.Value != null)
                                            {
                                                List<int> knIdList = new List<int>();
                                                knIdList.Add(kn.Key.Id.IntegerValue);
                                                foreach (var knv in kn.Value)
                                                {
                                                    knIdList.Add(knv.Id.IntegerValue);
                                                }
                                                if (knIdList != null && knIdList.Count > 0)
                                                {
                                                    knIdList = knIdList.OrderBy((k2) => k2).ToList();

                                                    if (onlyOneWithAnother == false)
                                                    {
                                                        if (kIdList.SequenceEqual(knIdList) && addedElements.Contains(kn.Key) == false)
                                                        {
                                                            addedElements.Add(kn.Key);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (kIdList.Count == 2 && knIdList.Count == 2)
                                                        {
                                                            if (kIdList.SequenceEqual(knIdList) && addedElements.Contains(kn.Key) == false)
                                                            {
                                                                addedElements.Add(kn.Key);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // Removal waits until both loops finish, because changing a Dictionary while
                // enumerating it throws.
                if (addedElements != null && addedElements.Count > 0)
                {
                    foreach (var key in addedElements)
                    {
                        if (_elementIntersectionDictionary.ContainsKey(key))
                        {
                            _elementIntersectionDictionary.Remove(key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the results, or a no-interference message when there are none or the command data
        /// is null. With createTransaction, the form call runs inside a transaction named after the
        /// command. Idling is subscribed before the form opens, and CanShowForm is set only after
        /// the form call returns, which lets the Idling handler reopen the form modelessly
        /// afterwards.
        /// </summary>
        public void ShowInterferenceCheckData(bool createTransaction = false)
        {
            if (_elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0 && _commandData != null)
            {
                Transaction t = null;
                if (createTransaction == true)
                {
                    t = new Transaction(_commandData.Application.ActiveUIDocument.Document);
                    // The transaction is started here and committed after the modal form closes.
                    t.Start(Localization.GetString("commandInterferenceCheck"));
                }
                modifyForm = new Tallenex.Revit.LE.Extentions.Common.Controls.MODIFY2_TEST(true);
                bool useAutoCadTable = false;
                modifyForm.Text = Localization.GetString("commandInterferenceCheck");
                modifyForm.Name = "InterferenceCheckForm";
                // useAutoCadTable is fixed at false, so the pick-categories button is always
                // disabled.
                if (useAutoCadTable == false)
                {
                    modifyForm.DissablePickCategoriesButton(true);
                }
                revitApp = _commandData.Application;
                revitApp.Idling += revitApp_Idling;

                // The browser changes need the whole chain of form controls; if any link is null
                // they are skipped, and a failure inside is ignored.
                if (modifyForm != null && modifyForm.elementBrowser != null && modifyForm.elementBrowser.bidBrowser != null && modifyForm.elementBrowser.bidBrowser.buttonConfigureGrouping != null)
                {
                    try
                    {
                        modifyForm.buttonAdjustView.Visible = false;

                        // The grouping button is disposed, and the browser gets the switch created
                        // for interference tree management and selects all rows whenever the tree
                        // selection changes.
                        modifyForm.elementBrowser.bidBrowser.buttonConfigureGrouping.Dispose();
                        modifyForm.elementBrowser.bidBrowser.SelectAllRowsAfterTreeViewSelectionChanged = true;
                        modifyForm.elementBrowser.bidBrowser.CreateSwitchForInterferenceCheckTreeManagement();
                    }
                    catch
                    {
                    }
                }

                modifyForm._createAdditionalMenuForDataReader = false;
                modifyForm.MinimizeFormOnAdjustView = true;
                modifyForm.RefreshActiveViewAfterFormIsActivated = true;
                Modify2CommonCommandsForInterference tr = new Modify2CommonCommandsForInterference();
                modifyForm.FormController = tr;
                Modless_MulticonfigurationController mc = new Modless_MulticonfigurationController("I_MC");
                // The sort and filter controller's key is nested under the multiconfiguration key
                // I_MC, joined by a backslash.
                var sortF = new Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.SortFilterController2("I_MC" + "\\" + "_ISF");
                mc.SortFilterController = sortF;
                // With a non-empty selection, FromSelection is switched off on the sort and filter
                // controller.
                if (_commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    sortF.FromSelection = false;
                }
                if (mc != null)
                {
                    modifyForm.FormMultiConfigurationController = mc;
                }
                modifyForm.elementBrowser.bidBrowser.initTransaction4Modless = true;
                // Receives the results, the element-to-space map, the run manager and the name of
                // the XML file for selected parameters.
                modifyForm.ShowDialog(_commandData, _elementIntersectionDictionary, elementSpaceDictionary, InterferenceRunManager, "InterferenceCheck_SelectedParameters.xml");
                if (t != null)
                {
                    // Committed only if it is still in the Started state; Dispose runs in either
                    // case.
                    if (t.GetStatus() == TransactionStatus.Started)
                    {
                        t.Commit();
                    }
                    t.Dispose();
                }
                // Tells the next Idling call to reopen the now-hidden form modelessly.
                CanShowForm = true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Localization.GetString("messageNoInterference"), Localization.GetString("commandInterferenceCheck"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Drives the modeless phase from Revit's Idling event, where API calls are allowed outside
        /// a command. When the form is hidden and CanShowForm is set, it registers the updater and
        /// shows the form once. When the form is hidden again with the flag cleared, it drops the
        /// form, unsubscribes itself and unregisters the updater. While a form is held, each call
        /// also runs at most one action queued by the form.
        /// </summary>
        private void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            if (modifyForm != null)
            {
                if (modifyForm.Visible == false)
                {
                    if (CanShowForm == true)
                    {
                        // Cleared before Show, so the next hidden state is read as the form having
                        // closed, not as a request to reopen it.
                        CanShowForm = false;
                        RegisterUpdater();
                        // FormWrapper is passed as the owner window for the modeless form.
                        modifyForm.Show(new FormWrapper());
                        try
                        {
                            modifyForm.elementBrowser.bidBrowser.dataGridView.SelectAll();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // Once the form is null, later Idling calls do nothing, but this call
                        // still runs one queued action below.
                        modifyForm = null;
                        revitApp.Idling -= revitApp_Idling;
                        if (_commandData != null)
                        {
                            try
                            {
                                InterferenceCheckUpdater.UnregisterUpdater(_commandData.Application.ActiveAddInId);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                try
                {
                    // Actions queued by the modeless form run here one per idle call, under a lock
                    // on the shared queue, so Revit API work requested from the form runs where
                    // API calls are allowed. An exception from the action is swallowed, and the
                    // action is not retried because it was already dequeued.
                    lock (Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Runner.Tasks)
                    {
                        if (Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Runner.Tasks.Count > 0)
                        {
                            Action a = Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Runner.Tasks.Dequeue();
                            a();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Registers an InterferenceCheckUpdater that watches every tested element and every hit,
        /// so a model change to any of them can trigger CallbackfRefresh. An id appears more than
        /// once when the element is a hit of several entries. Any failure leaves the form without
        /// live refresh.
        /// </summary>
        private void RegisterUpdater()
        {
            if (_commandData != null && _elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0)
            {
                try
                {
                    List<ElementId> elementIds = new List<ElementId>();
                    foreach (var kv in _elementIntersectionDictionary)
                    {
                        try
                        {
                            elementIds.Add(kv.Key.Id);
                        }
                        catch
                        {
                        }

                        if (kv.Value != null && kv.Value.Count > 0)
                        {
                            foreach (var el in kv.Value)
                            {
                                try
                                {
                                    elementIds.Add(el.Id);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    // CallbackfRefresh is virtual, so a derived class can change what a refresh
                    // does.
                    EventHandler callbackRefresh = new EventHandler(CallbackfRefresh);
                    InterferenceCheckUpdater InterferenceCheckUpdater = new InterferenceCheckUpdater(_commandData.Application.ActiveAddInId);
                    InterferenceCheckUpdater._document = _commandData.Application.ActiveUIDocument.Document;
                    InterferenceCheckUpdater.elementIds = elementIds;
                    InterferenceCheckUpdater.RegisterUpdater(InterferenceCheckUpdater);
                    InterferenceCheckUpdater.callbackRefresh = callbackRefresh;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Re-runs the check when the updater reports a change while the form is visible. It
        /// collects the result keys that are still readable and the form's main elements that are
        /// not already keys. It tests them with a fresh InterferenceCheckUtilities using the form's
        /// element-to-space map and run manager, drops mirrored pairs, and replaces the form's
        /// dictionary, or clears it when nothing is left.
        /// </summary>
        protected virtual void CallbackfRefresh(object sender, EventArgs e)
        {
            if (modifyForm != null && modifyForm.Visible)
            {
                try
                {
                    if ((modifyForm.elementBrowser.bidBrowser.ElementsDictionary != null && modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Count > 0) || (modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements != null && modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements.Count > 0))
                    {
                        List<Element> eidList = new List<Element>();
                        if (modifyForm.elementBrowser.bidBrowser.ElementsDictionary != null && modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Count > 0)
                        {
                            foreach (var kv in modifyForm.elementBrowser.bidBrowser.ElementsDictionary)
                            {
                                if (kv.Key != null)
                                {
                                    bool canAdd = true;
                                    try
                                    {
                                        // Reading Id is a probe: in the Revit API an element
                                        // deleted from the model throws on access, and such keys
                                        // are dropped.
                                        var id = kv.Key.Id;
                                    }
                                    catch
                                    {
                                        canAdd = false;
                                    }
                                    if (canAdd == true)
                                    {
                                        eidList.Add(kv.Key);
                                    }
                                }
                            }
                        }
                        if (modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements != null && modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements.Count > 0)
                        {
                            foreach (var kv in modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements)
                            {
                                bool canAdd = true;
                                try
                                {
                                    // A main element that is already a key is skipped so it is not
                                    // tested twice.
                                    if (modifyForm.elementBrowser.bidBrowser.ElementsDictionary.ContainsKey(kv.Value))
                                    {
                                        canAdd = false;
                                    }
                                    var id = kv.Value.Id;
                                }
                                catch
                                {
                                    canAdd = false;
                                }
                                if (canAdd == true)
                                {
                                    eidList.Add(kv.Value);
                                }
                            }
                        }
                        if (eidList != null && eidList.Count > 0)
                        {
                            // The fresh instance has a null categoryIds and the default
                            // DefaultRadius, so only the built-in Sprinklers category takes the
                            // sprinkler path here. Its space cache is rebuilt from the shared
                            // element-to-space map.
                            InterferenceCheckUtilities fis = new InterferenceCheckUtilities(modifyForm.elementBrowser.commandData);
                            fis.SetSelectedFamilyInstance = eidList;
                            fis.elementSpaceDictionary = modifyForm.elementBrowser.bidBrowser.elementSpaceDictionary;
                            fis.InterferenceRunManager = modifyForm.elementBrowser.bidBrowser.InterferenceRunManager;
                            fis.InvokeInterferenceCheck();
                            // Uses pair mode, so only two-element mirrors are removed.
                            fis.EliminateRedundantInterferenceElements(true);

                            if (fis.GetElementIntersectionDictionary != null && fis.GetElementIntersectionDictionary.Count > 0)
                            {
                                modifyForm.elementBrowser.bidBrowser.ElementsDictionary = fis.GetElementIntersectionDictionary;
                                modifyForm.elementBrowser.RegenerateTree(false);
                            }
                            else
                            {
                                modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Clear();
                                modifyForm.elementBrowser.RegenerateTree(false);
                            }
                        }
                        else
                        {
                            modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Clear();
                            modifyForm.elementBrowser.RegenerateTree(false);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Alternative run that sends every element, whatever its category, to
        /// RunInterferenceCheckForSelectedSprinkler1 with the given controller. It uses
        /// InterferenceRunManager when that is an InterferenceRun, and otherwise a new
        /// InterferenceRun that is not stored back. Unlike InvokeInterferenceCheck it leaves
        /// DefaultRadius alone; otherwise the progress, caching and result rules are the same.
        /// </summary>
        public void InvokeInterferenceCheck1(InterferenceCheckController InterferenceController)
        {
            var interferenceRun = InterferenceRunManager as InterferenceRun;
            if (interferenceRun == null)
            {
                interferenceRun = new InterferenceRun();
            }
            if (_selectedFamilyInstances != null && _selectedFamilyInstances.Count > 0)
            {
                Progress.Show(Localization.GetString("commandInterferenceCheck"), true);

                _elementIntersectionDictionary = new Dictionary<Element, List<Element>>();

                int pCount = 1;
                FillSpaceElementsDictionary();
                foreach (Element element in _selectedFamilyInstances)
                {
                    if (element != null && element.Category != null && element.Category.Id != null)
                    {
                        Progress.SetStatus(pCount + "/" + _selectedFamilyInstances.Count + " " + element.Name + " ID : " + element.Id.IntegerValue);

                        List<Element> intersectingElements = null;
                        interferenceRun.RunInterferenceCheckForSelectedSprinkler1(element, ref intersectingElements, InterferenceController, elementSpaceDictionary, spaceElementsDictionary);
                        if (intersectingElements != null && intersectingElements.Count > 0)
                            _elementIntersectionDictionary.Add(element, intersectingElements);
                    }

                    pCount++;
                }
                Progress.Hide(true);
            }
        }
    }
}
