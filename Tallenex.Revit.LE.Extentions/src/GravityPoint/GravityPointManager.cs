using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.GravityPoint
{
    /// <summary>
    /// Manager class for GravityPoint Computation
    /// </summary>
    public class GravityPointManager
    {
        #region Enums

        /// <summary>
        /// Says why an element got no mass or point. None means no problem was found.
        /// </summary>
        public enum GravityPointMissinCommponent
        {
            /// <summary>
            /// Default value, so a freshly declared reason means nothing has failed yet. No report
            /// row is ever added with this value, because every add site either checks for a reason
            /// other than None or passes NoSolids.
            /// </summary>
            None = 0,
            /// <summary>
            /// Set when a face has no material id or the id resolves to no element, and only if no
            /// other reason has been recorded for that solid yet.
            /// </summary>
            Material = 1,
            /// <summary>
            /// Set when the material has neither a usable structural-asset density nor a
            /// STRUCTURAL_UNIT_WEIGHT parameter.
            /// </summary>
            UnitWeight = 2,
            /// <summary>
            /// Set when the value found converts to less than 0.00001 in metric units. The next
            /// face is tried after that, so a later face can still clear it.
            /// </summary>
            UnitWeightIsZero = 3,
            /// <summary>
            /// Describes a whole element rather than a solid: no solid list, an empty list, or no
            /// solid with a positive volume.
            /// </summary>
            NoSolids = 4
        }

        #endregion
        #region Variables

        /// <summary>
        /// Folder that holds the marker families; the metric or imperial file name is joined to it
        /// when the symbol is loaded.
        /// </summary>
        private string _libraryLocation;
        /// <summary>
        /// Source of the active UI document for selection, insertion and links. The parameterless
        /// constructor leaves it null; CalculateMassForElement does not use it, but selection,
        /// insertion and link lookup read it, and only FillSelectedElementsCollection checks it for
        /// null.
        /// </summary>
        private ExternalCommandData _commandData;

        private string _menuItemName;

        /// <summary>
        /// True gives one combined point for the whole selection (InsertOneForAll); false gives one
        /// point per selected element or compound parent (InserForAll).
        /// </summary>
        private bool _onlyOnePoint;

        /// <summary>
        /// Must be non-null before a compute method runs. It is filled by
        /// RetrieveOrPromptToGetSelectedElements or the SelectedElements setter, and
        /// CollectAllElementsForSelectedElements iterates it without a null check.
        /// </summary>
        private List<Element> _selectedElements;
        /// <summary>
        /// Stays null until FillAllDocumentsInformation runs. While it is null,
        /// TransformPointIfNeeded returns centroids unchanged.
        /// </summary>
        private List<LinkedDocumentInformation> _allDocumentInformationData;

        /// <summary>
        /// Never reassigned here, so the weighted mean measured from it is also an absolute model
        /// point.
        /// </summary>
        private XYZ _originLocation = new XYZ(0, 0, 0);

        /// <summary>
        /// Set by CheckIfAnyGenericFamilyIsAvailableForInsertionAsGravityPoint and used for every
        /// marker that InsertGravityPointsByMass creates.
        /// </summary>
        private FamilySymbol _gravityPointSymbol;

        /// <summary>
        /// Markers created by the last InsertGravityPointsByMass call. The Idling handler selects
        /// them again after the problem form closes.
        /// </summary>
        private List<Element> _insertedGravityPoints;

        /// <summary>
        /// True only between ShowForm and the first Idling call that opens the form. That call
        /// clears it, so the next call that sees a hidden form does the cleanup.
        /// </summary>
        private bool CanShowForm;

        /// <summary>
        /// Kept to subscribe and later unsubscribe the Idling handler.
        /// </summary>
        private UIApplication _revitApp;

        /// <summary>
        /// The problem form while one is pending. Its Visible state drives revitApp_Idling, and it
        /// is set back to null when the handler finishes.
        /// </summary>
        private FormShowData _formProblematicElements;

        /// <summary>
        /// Maps an element's integer id to the id of the compound parent it was expanded from, or
        /// to its own id for plain elements. The first entry for an id wins, and the number of
        /// distinct values is the expected marker count in per-element mode.
        /// </summary>
        private Dictionary<int, ElementId> _elementIdParentIdDictionary = new Dictionary<int, ElementId>();

        // Contains element ids of parents
        private List<ElementId> _parentsId = new List<ElementId>();

        #endregion

        #region Private methods

        /// <summary>
        /// Expands the selection into leaf elements for the single-point mode. Curtain walls,
        /// assemblies, trusses, groups and nested families are expanded into their parts. Each
        /// part's parent id is recorded so the problem report can show the parent. The order of the
        /// checks decides the category, so an element that is both hosted on a curtain wall and
        /// inside a group is treated as a curtain-wall part.
        /// </summary>
        private void CollectAllElementsForSelectedElements(ref List<Element> allElementsAndSubElements)
        {
            // Each selected element goes into exactly one branch of the else-if chain below. Each
            // GetAll* expansion returns null for a parent already in _parentsId, so selecting two
            // panels of one curtain wall adds the wall's parts only once.
            foreach (var e in _selectedElements)
            {
                if (e == null)
                {
                    continue;
                }

                // Takes a wall that has a curtain grid, or a family instance such as a panel
                // hosted on such a wall. Both are measured through all the wall's panels and
                // mullions.
                if ((e is Wall wall && wall.CurtainGrid != null) ||
                    (e is FamilyInstance fi && fi.Host != null && fi.Host is Wall wall1 && wall1.CurtainGrid != null))
                {
                    ElementId parentElementId = null;
                    var allElements = GetAllCurtainGridElements(e, ref parentElementId);

                    // Parents are recorded before ComputeOneGravityPointForAllElements runs, which
                    // lets problem rows for these parts carry the compound's id. With a null list
                    // or a null parentId nothing is recorded.
                    AddToParentElementDictionay(allElements, parentElementId);

                    if (allElements != null && allElements.Count > 0)
                    {
                        allElementsAndSubElements.AddRange(allElements);
                    }
                }
                else if (e is AssemblyInstance || (e.AssemblyInstanceId != null && e.AssemblyInstanceId.IntegerValue != -1))
                {
                    ElementId parentElementId = null;
                    var allElements = GetAllAssemblyElements(e, ref parentElementId);

                    AddToParentElementDictionay(allElements, parentElementId);

                    if (allElements != null && allElements.Count > 0)
                    {
                        allElementsAndSubElements.AddRange(allElements);
                    }
                }
                else if ((e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralTruss) ||
                    (e is FamilyInstance fi1 && fi1.Host != null && fi1.Host.Category != null && fi1.Host.Category.Id != null && fi1.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralTruss))
                {
                    // Taken for truss-category elements and for family instances hosted on a
                    // truss; GetAllTrussElements resolves either one to the Truss.
                    ElementId parentElementId = null;
                    var allElements = GetAllTrussElements(e, ref parentElementId);

                    AddToParentElementDictionay(allElements, parentElementId);

                    if (allElements != null && allElements.Count > 0)
                    {
                        allElementsAndSubElements.AddRange(allElements);
                    }
                }
                else if(e is Group || ElementInfoCS.GetGroup(e) !=null)
                {
                    // Taken for a Group itself, or for any element for which
                    // ElementInfoCS.GetGroup finds a group.
                    ElementId parentElementId = null;
                    var allElements = GetAllGroupElements(e, ref parentElementId);

                    AddToParentElementDictionay(allElements, parentElementId);

                    if (allElements !=null && allElements.Count>0)
                    {
                        allElementsAndSubElements.AddRange(allElements);
                    }
                }
                else if (e is FamilyInstance && (SubComponentsUtilities.GetSubComponents(e as FamilyInstance) !=null ||
                (e as FamilyInstance).SuperComponent != null))
                {
                    // Taken for a family instance that has subcomponents or is itself a
                    // subcomponent. Both resolve to the super component returned by
                    // SubComponentsUtilities.
                    ElementId parentElementId = null;
                    var allElements = GetAllNestedElements(e, ref parentElementId);

                    AddToParentElementDictionay(allElements, parentElementId);

                    if (allElements != null && allElements.Count > 0)
                    {
                        allElementsAndSubElements.AddRange(allElements);
                    }
                }
                else
                {
                    // A plain element is its own parent, which keeps the parent-id column filled
                    // and makes it count once in the distinct-parent total.
                    if (!_elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                    {
                        _elementIdParentIdDictionary.Add(e.Id.IntegerValue, e.Id);
                    }

                    // Added as its own single part, so its solids go straight into the combined
                    // mass.
                    allElementsAndSubElements.Add(e);
                }
            }
        }

        /// <summary>
        /// Tags each part with parentId. Nothing happens when either argument is null, which is the
        /// case when an expansion returned null for an already seen parent. An id already present
        /// keeps its first parent, so a part reached from two compounds stays with the one met
        /// first.
        /// </summary>
        private void AddToParentElementDictionay(List<Element> elements, ElementId parentId)
        {
            if (elements != null && parentId != null)
            {
                foreach (var element in elements)
                {
                    try
                    {
                        if (element != null && element.Id != null && !_elementIdParentIdDictionary.ContainsKey(element.Id.IntegerValue))
                        {
                            _elementIdParentIdDictionary.Add(element.Id.IntegerValue, parentId);
                        }
                    }
                    catch 
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Sets parentId to the super component of e. The first time that parent is seen, it
        /// returns the parent's lowest-level subcomponents with solid-less ones removed. Returns
        /// null when there is no super component, when the parent was already expanded, or when
        /// anything throws.
        /// </summary>
        private List<Element> GetAllNestedElements(Element e, ref ElementId parentId)
        {
            try
            {
                var superComponent = SubComponentsUtilities.GetSuperComponentFromElement(e as FamilyInstance);

                if (superComponent != null)
                {
                    // parentId is assigned before the duplicate check, so the caller receives it
                    // even when the returned list is null.
                    parentId = superComponent.Id;

                    // _parentsId makes sure each parent is expanded only once per manager. When a
                    // second selected member of the same parent comes up, null is returned, so its
                    // parts are not counted twice.
                    if (_parentsId !=null && !_parentsId.Contains(parentId))
                    {
                        _parentsId.Add(parentId);
                        var lowestLevelInstances = new List<Element>();
                        // The recursive helper fills the list passed by reference; the list then
                        // loses elements without positive-volume solids before being returned.
                        SubComponentsUtilities.GetAllLowestLevelSubcomonents(superComponent, ref lowestLevelInstances);
                        CleanCollectionFromElementsWithNoSolids(ref lowestLevelInstances);
                        return lowestLevelInstances;
                    }
                }
            }
            catch
            {
            }

            return null;
        }
        /// <summary>
        /// Follows the same pattern for trusses: a Truss selected directly, or the Truss hosting a
        /// selected family instance, becomes the parent, and GetAllTrussMembers supplies its
        /// members. An element that is neither a Truss nor a FamilyInstance makes the Host lookup
        /// throw, and the catch returns null.
        /// </summary>
        private List<Element> GetAllTrussElements(Element e, ref ElementId parentId)
        {
            try
            { 
               var truss = e as Truss;

                if (truss == null)
                {
                    // Not in All solids
                    truss = (e as FamilyInstance).Host as Truss;
                }

                if (truss != null)
                {
                    parentId = truss.Id;

                    if (_parentsId != null && !_parentsId.Contains(parentId))
                    {
                        _parentsId.Add(parentId);
                        var lowestLevelInstances = new List<Element>();
                        // Members are collected into the list by reference and then filtered like
                        // the other expansions.
                        SubComponentsUtilities.GetAllTrussMembers(truss, ref lowestLevelInstances);
                        CleanCollectionFromElementsWithNoSolids(ref lowestLevelInstances);
                        return lowestLevelInstances;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Removes elements that have no solid with a positive volume. This means expanded compound
        /// parts never produce NoSolids entries or block the combined point. Exceptions are logged,
        /// and the list is left partly filtered.
        /// </summary>
        private static void CleanCollectionFromElementsWithNoSolids(ref List<Element> elements)
        {
            try
            {
                // Removals are collected here and done after the index loop, because removing
                // inside it would shift later elements down and skip the one after each removal.
                List<Element> elementsForDelete = new List<Element>();

                for (var i = 0; i < elements.Count; i++)
                {
                    var solids = MyGeometry.GetSolids(elements[i]);

                    // A null or empty solid list marks the element for removal at once, without
                    // looking at volumes.
                    if (solids == null || (solids != null && solids.Count == 0))
                    {
                        elementsForDelete.Add(elements[i]);
                    }
                    else
                    {
                        // Check if any of the solids has a positive volume
                        bool solidsWithZeroVolume = false;
                        // The flag becomes true as soon as any solid is non-null with a positive
                        // volume, and one such solid is enough to keep the element.
                        foreach (var solid in solids)
                        {
                            if (solid != null && solid.Volume > 0)
                            {
                                solidsWithZeroVolume = true;
                            }
                        }
                        if (!solidsWithZeroVolume)
                        {
                            // If none of the solids has a positive volume, the entire element should be deleted
                            elementsForDelete.Add(elements[i]);
                        }
                    }
                }

                foreach (var eD in elementsForDelete)
                {
                    elements.Remove(eD);
                }
            }
            catch (Exception ex)
            {
                // An exception during the scan leaves the list unchanged, because removals only
                // start after the scan.
                DebugUtilities.WriteLine(ex);
            }
        }

        /// <summary>
        /// Resolves e to its group: the group itself, or the group ElementInfoCS.GetGroup returns.
        /// For a group with attached elements that is seen for the first time, it returns all group
        /// elements with solid-less ones removed. Otherwise it returns null, including when
        /// anything throws.
        /// </summary>
        private List<Element> GetAllGroupElements(Element e, ref ElementId parentId)
        {
            try
            {
                var group = e as Group;
                // A selected member of a group is taken to its owning group, so the whole group is
                // measured.
                if(group == null && !(e is Group))
                {
                    // Not in All solids
                    group = ElementInfoCS.GetGroup(e); 
                }

                var elementsAttachedToGroup =  SubComponentsUtilities.GetGroupElements(group);
                // A group whose GetGroupElements list is null or empty is not expanded, and
                // parentId stays unset.
                if(group!=null && elementsAttachedToGroup != null && elementsAttachedToGroup.Count > 0)
                {
                    parentId = group.Id;

                    if (_parentsId != null && !_parentsId.Contains(parentId))
                    {
                        _parentsId.Add(parentId);
                        var allElementsGroups = SubComponentsUtilities.GetAllGroupElements(group);
                        CleanCollectionFromElementsWithNoSolids(ref allElementsGroups);

                        return allElementsGroups;
                    }                        
                }
            }
            catch
            {
                // Just eat all kind of exceptions
            }

            return null;
        }

        /// <summary>
        /// Resolves e to the curtain wall, either the wall itself or the host of a hosted instance.
        /// It makes the wall the parent and, the first time, returns its curtain grid panels and
        /// mullions with solid-less ones removed; otherwise it returns null.
        /// </summary>
        private List<Element> GetAllCurtainGridElements(Element e, ref ElementId parentId)
        {
            try
            {
                var wall = e as Wall;

                if (wall == null)
                {
                    // Not in All solids
                    wall = (e as FamilyInstance).Host as Wall;
                }

                if (wall != null && wall.CurtainGrid != null)
                {
                    parentId = wall.Id;

                    if (_parentsId != null && !_parentsId.Contains(parentId))
                    {
                        _parentsId.Add(parentId);
                        // The wall's own Document is passed together with its curtain grid, not
                        // the active document.
                        var lowestLevelInstances = SubComponentsUtilities.GetAllCurtainGridPanelsAndMullions(wall.Document, wall.CurtainGrid);
                        CleanCollectionFromElementsWithNoSolids(ref lowestLevelInstances);
                        return lowestLevelInstances;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Resolves e to its assembly instance, looked up in the document of e when e is a member.
        /// It makes the assembly the parent and, the first time, returns all assembly elements with
        /// solid-less ones removed; otherwise it returns null.
        /// </summary>
        private List<Element> GetAllAssemblyElements(Element e, ref ElementId parentId)
        {
            try
            {
                var assemblyInstance = e as AssemblyInstance;

                if(assemblyInstance == null && e.AssemblyInstanceId !=null && e.AssemblyInstanceId.IntegerValue != -1)
                {
                    // Not in All solids
                    assemblyInstance = ElementInfoCS.GetElement(e.Document, e.AssemblyInstanceId) as AssemblyInstance;
                }

                if(assemblyInstance!=null)
                {
                    parentId = assemblyInstance.Id;

                    if (_parentsId != null && !_parentsId.Contains(parentId))
                    {
                        _parentsId.Add(parentId);
                        var allElementsAssemblies = SubComponentsUtilities.GetAllAssemblyElements(assemblyInstance);
                        CleanCollectionFromElementsWithNoSolids(ref allElementsAssemblies);
                        return allElementsAssemblies;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Curtain-wall branch of per-element mode. It expands e to the wall's parts, records their
        /// parent and stores one combined point under the selected element e. Problem parts still
        /// go to the shared report list when no point results, and a null expansion adds nothing.
        /// </summary>
        private void CalculateGravityPointForCurtainWallElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            try
            {
                ElementId parentId = null;
                var allCurtainGridPanelsAndMullions = GetAllCurtainGridElements(e, ref parentId);

                AddToParentElementDictionay(allCurtainGridPanelsAndMullions, parentId);

                if (allCurtainGridPanelsAndMullions != null && allCurtainGridPanelsAndMullions.Count > 0)
                {
                    XYZ gravityPointSubComponent = null;
                    ComputeOneGravityPointForAllElements(allCurtainGridPanelsAndMullions, ref gravityPointSubComponent, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                    if (gravityPointSubComponent != null)
                    {
                        elementGravityPoints.Add(e, gravityPointSubComponent);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Assembly branch of per-element mode. It expands to the assembly's parts and stores their
        /// combined point under the selected element; exceptions are swallowed and add no point.
        /// </summary>
        private void CalculateGravityPointForAssemblyElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            try
            {
                ElementId parentId = null;
                var allElementsAssemblies = GetAllAssemblyElements(e, ref parentId);

                AddToParentElementDictionay(allElementsAssemblies, parentId);

                if (allElementsAssemblies != null && allElementsAssemblies.Count > 0)
                {
                    XYZ gravityPointSubComponent = null;
                    ComputeOneGravityPointForAllElements(allElementsAssemblies, ref gravityPointSubComponent, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                    if (gravityPointSubComponent != null)
                    {
                        elementGravityPoints.Add(e, gravityPointSubComponent);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Group branch of per-element mode. The combined point of all group elements is stored
        /// under the selected element, which may be the group or one of its members.
        /// </summary>
        private void CalculateGravityPointForGroupElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            try
            {
                ElementId parentId = null;
                var groupElements = GetAllGroupElements(e, ref parentId);

                AddToParentElementDictionay(groupElements, parentId);

                if (groupElements != null && groupElements.Count > 0)
                {
                    XYZ gravityPointSubComponent = null;
                    ComputeOneGravityPointForAllElements(groupElements, ref gravityPointSubComponent, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                    if (gravityPointSubComponent != null)
                    {
                        elementGravityPoints.Add(e, gravityPointSubComponent);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Nested-family branch of per-element mode. It works like the curtain-wall branch but has
        /// no try block of its own, so an exception not caught in the helpers reaches InserForAll's
        /// catch.
        /// </summary>
        private void CalculateGravityPointForNestedElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            ElementId parentId = null;
            var allLowestLevelSubcomps = GetAllNestedElements(e, ref parentId);

            AddToParentElementDictionay(allLowestLevelSubcomps, parentId);

            if (allLowestLevelSubcomps != null && allLowestLevelSubcomps.Count > 0)
            {
                XYZ gravityPointSubComponent = null;
                ComputeOneGravityPointForAllElements(allLowestLevelSubcomps, ref gravityPointSubComponent, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                if (gravityPointSubComponent != null)
                {
                    elementGravityPoints.Add(e, gravityPointSubComponent);
                }
            }
        }

        /// <summary>
        /// Truss branch of per-element mode. It combines all truss members into one point under the
        /// selected element and, like the nested branch, has no try block of its own.
        /// </summary>
        private void CalculateGravityPointForStructuralTrussElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            ElementId parentId = null;
            var allLowestLevelSubcomponents = GetAllTrussElements(e, ref parentId);

            AddToParentElementDictionay(allLowestLevelSubcomponents, parentId);

            if (allLowestLevelSubcomponents != null && allLowestLevelSubcomponents.Count > 0)
            {
                XYZ gravityPointSubComponent = null;
                ComputeOneGravityPointForAllElements(allLowestLevelSubcomponents, ref gravityPointSubComponent, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                if (gravityPointSubComponent != null)
                {
                    elementGravityPoints.Add(e, gravityPointSubComponent);
                }
            }
        }

        /// <summary>
        /// Works out a single mass-weighted centre over all solids of all given elements.
        /// nestedGravityPoint stays null if any element lacks usable solids or if any
        /// positive-volume solid fails to get a mass. Problem elements are still added to the
        /// report list, tagged with their parent id from _elementIdParentIdDictionary when one is
        /// known.
        /// </summary>
        private void ComputeOneGravityPointForAllElements(List<Element> subComponents, ref XYZ nestedGravityPoint, XYZ originLocation, ref List<Tuple<ElementId,Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            // Calculate Gravity Point for subComponent from Nested element
            nestedGravityPoint = null;
            try
            {
                // Sum of the masses of all solids that got one, across all parts; it is the
                // divisor of the weighted mean.
                double entireElementMassKG = 0;
                // One (mass, centroid) pair for each solid that got both a mass and a non-null
                // centroid.
                List<Tuple<double, XYZ>> massAndGravityPointCoordinatesForSolids = new List<Tuple<double, XYZ>>();

                // Counts positive-volume solids over all parts. It must equal the pair count for a
                // point to be made.
                int allSolidsOfEntireElementCount = 0;
                // Counts parts without usable solids, and any non-zero value cancels the point.
                int solidsCouldNotBeComputedCount = 0;

                foreach (var subComponent in subComponents)
                {
                    // Calculate Gravity Point For Solid           
                    var subComponentSolids = MyGeometry.GetSolids(subComponent);
                    if (subComponentSolids != null)
                    {
                        if (subComponentSolids.Count > 0)
                        {
                            // Per-part count, used only to decide whether this part has no usable
                            // solids at all.
                            var allSolidsOfElementWithPositiveVolumeCount = 0;

                            foreach (var solid in subComponentSolids)
                            {
                                bool massCalculated = false;
                                double massKG = 0;

                                GravityPointMissinCommponent solidMissingComponent = GravityPointMissinCommponent.None;

                                if (solid != null && solid.Volume > 0)
                                {
                                    allSolidsOfEntireElementCount += 1;
                                    allSolidsOfElementWithPositiveVolumeCount += 1;

                                    try
                                    {
                                        // Errors inside the mass calculation are swallowed.
                                        // massCalculated then stays false, and
                                        // solidMissingComponent keeps whatever reason had been
                                        // reached.
                                        CalculateMassForSolidFromFirstFaceAndItsMass(ref entireElementMassKG, solid, ref massCalculated, ref massKG, ref solidMissingComponent, subComponent);
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (massCalculated)
                                {
                                    // The centroid is only taken after the mass succeeded, and it
                                    // is then passed to TransformPointIfNeeded for parts that
                                    // belong to a linked document.
                                    var solidGravityPoint = solid.ComputeCentroid();
                                    solidGravityPoint = TransformPointIfNeeded(subComponent, solid, solidGravityPoint);
                                    if (solidGravityPoint != null)
                                    {
                                        massAndGravityPointCoordinatesForSolids.Add(new Tuple<double, XYZ>(massKG, solidGravityPoint));
                                    }
                                }
                                else
                                {
                                    // Check why we didn't compute the mass of the solid
                                    if (solidMissingComponent != GravityPointMissinCommponent.None)
                                    {
                                        // Each failed solid adds its own row, so a part with three
                                        // failing solids is listed three times. The parent id
                                        // comes from the map when the part is in it and is null
                                        // otherwise.
                                        if (_elementIdParentIdDictionary !=null && _elementIdParentIdDictionary.Count>0 && _elementIdParentIdDictionary.ContainsKey(subComponent.Id.IntegerValue))
                                        {
                                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[subComponent.Id.IntegerValue],
                                                subComponent, solidMissingComponent));             
                                        }
                                        else
                                        {
                                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null,
                                               subComponent, solidMissingComponent));
                                        }                      
                                    }
                                }
                            }
                            // if none of the solids has a positive volume, the element has no usable solids
                            if (allSolidsOfElementWithPositiveVolumeCount == 0)
                            {
                                // Reached when every solid of the part is null or has zero volume.
                                // The per-solid branch reported nothing for those solids, because
                                // no reason was set.
                                solidsCouldNotBeComputedCount += 1;

                                if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(subComponent.Id.IntegerValue))
                                {
                                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[subComponent.Id.IntegerValue],
                                       subComponent, GravityPointMissinCommponent.NoSolids));
                                }
                                else
                                {
                                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null,
                                       subComponent, GravityPointMissinCommponent.NoSolids));
                                }
                            }
                        }
                        else
                        {
                            // No solids
                            solidsCouldNotBeComputedCount += 1;

                            if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(subComponent.Id.IntegerValue))
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[subComponent.Id.IntegerValue],
                                   subComponent, GravityPointMissinCommponent.NoSolids));
                            }
                            else
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null,
                                   subComponent, GravityPointMissinCommponent.NoSolids));
                            }
                        }
                    }
                    else
                    {
                        // No solids
                        solidsCouldNotBeComputedCount += 1;

                        if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(subComponent.Id.IntegerValue))
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[subComponent.Id.IntegerValue],
                               subComponent, GravityPointMissinCommponent.NoSolids));
                        }
                        else
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null,
                               subComponent, GravityPointMissinCommponent.NoSolids));
                        }
                    }
                }

                // One element without solids, or one solid without a mass, cancels the whole
                // point. A partial result would move the centre toward the elements that did have
                // a mass.
                if (solidsCouldNotBeComputedCount == 0 && allSolidsOfEntireElementCount > 0 &&
                    massAndGravityPointCoordinatesForSolids != null && massAndGravityPointCoordinatesForSolids.Count > 0 && allSolidsOfEntireElementCount == massAndGravityPointCoordinatesForSolids.Count)
                {
                    // The check entireElementMassKG > 0 keeps the divisor from being zero.
                    // Example: part A (100 kg at X=0) and part B (300 kg at X=4) give two counted
                    // solids, two pairs and 400 kg, so X = (100·0 + 300·4)/400 = 3.
                    if (massAndGravityPointCoordinatesForSolids != null && massAndGravityPointCoordinatesForSolids.Count > 0 && entireElementMassKG > 0)
                    {
                        // Gravity Point for nested element (subComponent)
                        double xSubComponent, ySubComponent, zSubComponent;
                        CalculateXYZForSolidFromLocationPoint(originLocation, entireElementMassKG, massAndGravityPointCoordinatesForSolids,
                            out xSubComponent, out ySubComponent, out zSubComponent);
                        nestedGravityPoint = new XYZ(xSubComponent, ySubComponent, zSubComponent);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves a centroid taken from a linked document into host coordinates using the link
        /// instance transform. If the transform fails, the centroid is computed again in link
        /// coordinates. Only instances that are not null are applied, so the host-document entry,
        /// which has a null instance, leaves the point unchanged.
        /// </summary>
        private XYZ TransformPointIfNeeded(Element e, Solid s, XYZ centroid)
        {
            // Check if point needs to be transformed
            if (_allDocumentInformationData != null) // linked document
            {
                // Picks the document entries that match e through
                // DocumentManager.GetLinkedDocumentEPP; an empty or null result leaves the
                // centroid as it is.
                List<LinkedDocumentInformation> linkedDocumentInformation = DocumentManager.GetLinkedDocumentEPP(_allDocumentInformationData, e);
                if (linkedDocumentInformation != null && linkedDocumentInformation.Count > 0)
                {
                    // Each instance transforms the original centroid, not the result of an earlier
                    // one, so when several entries have instances the last one decides.
                    XYZ untransformed = centroid;
                    foreach (LinkedDocumentInformation epp in linkedDocumentInformation)
                    {
                        if (epp != null)
                        {
                            if (epp.instance !=  null)
                            {
                                // linked document instance exists
                                try
                                {
                                    centroid = epp.instance.GetTransform().OfPoint(untransformed);
                                }
                                catch
                                {
                                    centroid = s.ComputeCentroid();
                                }
                            }                               
                        }
                    }
                }  
            }

            return centroid;
        }

        /// <summary>
        /// Works out the gravity point for one element that is not a compound one. It uses the same
        /// all-solids-or-nothing rule as ComputeOneGravityPointForAllElements and reports NoSolids
        /// when no solid has a positive volume.
        /// </summary>
        private void ComputeElementGravityPoint(XYZ originLocation, ref XYZ gravityPoint, Element e, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            // Reset first so that every path that finds no point leaves null, including the
            // swallowed-exception path.
            gravityPoint = null;

            var solids = MyGeometry.GetSolids(e);

            if (solids != null && solids.Count > 0)
            {
                double entireElementMassKG = 0;
                List<Tuple<double, XYZ>> massAndGravityPointCoordinatesForSolids = new List<Tuple<double, XYZ>>();

                // Counts positive-volume solids, and the point below needs exactly this many
                // pairs.
                int allSolidsOfEntireElementCount = 0;

                try
                {
                    foreach (var solid in solids)
                    {
                        bool massCalculated = false;
                        double massKG = 0;

                        GravityPointMissinCommponent solidMissingComponent = GravityPointMissinCommponent.None;

                        if (solid != null && solid.Volume > 0)
                        {
                            allSolidsOfEntireElementCount += 1;

                            try
                            {
                                // A throw here is swallowed per solid. The solid then counts as
                                // positive-volume but has no pair, which later blocks the point.
                                CalculateMassForSolidFromFirstFaceAndItsMass(ref entireElementMassKG, solid, ref massCalculated, ref massKG, ref solidMissingComponent, e);
                            }
                            catch
                            {
                            }
                        }

                        if (massCalculated)
                        {
                            // Gravity Point For Solid
                            var solidGrP = solid.ComputeCentroid();
                            // Moves the centroid into host coordinates when e comes from a linked
                            // document.
                            solidGrP = TransformPointIfNeeded(e, solid, solidGrP);

                            if (solidGrP !=null)
                            {
                                massAndGravityPointCoordinatesForSolids.Add(new Tuple<double, XYZ>(massKG, solidGrP));
                            }                           
                        }
                        else
                        {
                            // Check why we didn't compute the mass of the solid
                            if (solidMissingComponent != GravityPointMissinCommponent.None)
                            {
                              
                                // As in ComputeOneGravityPointForAllElements, there is one row per
                                // failed solid. InserForAll maps a plain e to itself, so the
                                // parent column shows e's own id.
                                if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                                {
                                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[e.Id.IntegerValue],
                                         e, solidMissingComponent));
                                }
                                else
                                {
                                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null,
                                        e, solidMissingComponent));
                                }                            }
                        }
                    }

                    // If some positive-volume solids got a mass and others did not, no point is
                    // produced. Those failures were already reported inside the loop.
                    if (allSolidsOfEntireElementCount > 0 && allSolidsOfEntireElementCount == massAndGravityPointCoordinatesForSolids.Count)
                    {
                        if (massAndGravityPointCoordinatesForSolids != null && massAndGravityPointCoordinatesForSolids.Count > 0 && entireElementMassKG > 0)
                        {
                            // Gravity Point for subComponent
                            double x, y, z;
                            CalculateXYZForSolidFromLocationPoint(originLocation, entireElementMassKG, massAndGravityPointCoordinatesForSolids,
                                out x, out y, out z);
                            gravityPoint = new XYZ(x, y, z);
                        }
                    }
                    else if (allSolidsOfEntireElementCount == 0)
                    {
                        // No solids with a positive volume found
                        if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                        {
                            // Solids exist but none has a positive volume, so the element is
                            // reported once as NoSolids.
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[e.Id.IntegerValue],
                                 e, GravityPointMissinCommponent.NoSolids));
                        }
                        else
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null,
                                e, GravityPointMissinCommponent.NoSolids));
                        }
                    }
                }
                catch
                {
                }
            }
            else 
            {
                // No solids
                if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                {
                    // The solid list is null or empty, so the element gets a single NoSolids row.
                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[e.Id.IntegerValue],
                        e, GravityPointMissinCommponent.NoSolids));
                }
                else
                {
                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null,
                       e, GravityPointMissinCommponent.NoSolids));
                }
            }
        }

        /// <summary>
        /// Works out the mass-weighted mean of the solid centroids, measured from origintLocation.
        /// For example, 10 kg at X=0 and 30 kg at X=4 give (10·0 + 30·4)/40 = 3. The result is
        /// relative to the origin, and callers pass the (0,0,0) origin, so it is used as an
        /// absolute point. entireElementMassKG must be greater than zero, and callers check this
        /// first.
        /// </summary>
        private void CalculateXYZForSolidFromLocationPoint(XYZ origintLocation, double entireElementMassKG, List<Tuple<double, XYZ>> solidsMassAndCenter, out double x, out double y, out double z)
        {
            // Mass First
            double gravityPointMass = 0;
            // Sum of mass times offset from the origin along X. The Y and Z passes below repeat
            // this with the same masses.
            foreach (var fmGrP in solidsMassAndCenter)
            {
                gravityPointMass = gravityPointMass + (fmGrP.Item1 * (fmGrP.Item2.X - origintLocation.X));
            }
            x = gravityPointMass / entireElementMassKG;

            // Mass Second
            double gravityPointMass2 = 0;
            foreach (var fmGrP in solidsMassAndCenter)
            {
                gravityPointMass2 = gravityPointMass2 + (fmGrP.Item1 * (fmGrP.Item2.Y - origintLocation.Y));
            }
            // Example for Y: masses 2 kg at Y=1 and 6 kg at Y=5, with a total of 8, give (2·1 +
            // 6·5)/8 = 4.
            y = gravityPointMass2 / entireElementMassKG;

            // Mass Third
            double gravityPointMass3 = 0;
            foreach (var fmGrP in solidsMassAndCenter)
            {
                gravityPointMass3 = gravityPointMass3 + fmGrP.Item1 * (fmGrP.Item2.Z - origintLocation.Z);
            }
            z = gravityPointMass3 / entireElementMassKG;
        }

        /// <summary>
        /// Finds the mass of one solid from the first face whose material yields a non-zero
        /// density. It adds that mass to entireElementMassKG, sets massCalculated and clears
        /// solidMissingComponent. When no face succeeds, solidMissingComponent keeps the reason
        /// from the last face tried, so a missing-material reason never overwrites an earlier
        /// unit-weight reason.
        /// </summary>
        private void CalculateMassForSolidFromFirstFaceAndItsMass(ref double entireElementMassKG, Solid s, ref bool massCalculated, ref double massKG, ref GravityPointMissinCommponent solidMissingComponent, Element e)
        {
            // Faces are tried in the order GetFacesAll returns them. A solid with no faces returns
            // with massCalculated false and no reason; callers then add no row but still treat the
            // solid as failed.
            var faces = MyGeometry.GetFacesAll(s);
            if (faces != null && faces.Count > 0)
            {
                foreach(var face in faces)
                {
                    try
                    {
                        if (face.MaterialElementId != null)
                        {
                            // The material is read from the document of e, the element that owns
                            // the solid.
                            var mat = ElementInfoCS.GetElement(e.Document, face.MaterialElementId);
                            if (mat != null)
                            {
                                bool externalDensityDefinition = false;
                                bool unitWeightParameter = false;

                                // mat as Material is null for an element that is not a material.
                                // GetDensityParameterForMaterial then returns null, and the
                                // unit-weight fallback is used.
                                var densityParam = GetDensityParameterForMaterial(e.Document, mat as Material);
                                // A structural-asset density at or below 0.0001 counts as unset,
                                // so the material's unit weight parameter is used instead. A
                                // density of exactly 0.0001 takes neither branch but still goes on
                                // as a density.
                                if (densityParam != null && densityParam.AsDouble() < 0.0001)
                                {
                                    // If the Density is 0 continue with the UnitWeight
                                    densityParam = null;
                                }
                                else if (densityParam != null && densityParam.AsDouble() > 0.0001)
                                {
                                    // Only a density above the threshold counts as set on the
                                    // structural asset, and it is converted as kg/m³.
                                    externalDensityDefinition = true;
                                }

                                if (densityParam == null)
                                {
                                    // When the fallback is used, the value read is a unit weight
                                    // (force per volume), not a mass density. unitWeightParameter
                                    // records this so the value is scaled later.
                                    densityParam = mat.get_Parameter(BuiltInParameter.STRUCTURAL_UNIT_WEIGHT);
                                    unitWeightParameter = true;
                                }

                                if (densityParam != null)
                                {
                                    // The raw value is in API internal units, and exactly one of
                                    // the two conversions below applies, depending on where the
                                    // value came from.
                                    var density = densityParam.AsDouble();

                                    // Convert to metric, if applicable
                                    if (externalDensityDefinition)
                                    {
                                        // Example: a stored density of 7850 kg/m³ comes out as
                                        // 7850 here. A 0.5 m³ solid then weighs 3925 kg.
                                        density = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, density);
                                    }
                                    else if (unitWeightParameter)
                                    {
                                        // Converted as kN/m³ here, then scaled to a mass per cubic
                                        // metre further down.
                                        density = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILONEWTONS_PER_CUBIC_METER, density);
                                    }

                                    // A converted value below 0.00001 tries the next face instead
                                    // of failing the solid. The solid is reported as
                                    // UnitWeightIsZero only if no later face gives a usable value.
                                    if (density < 0.00001)
                                    {
                                        // UnitWeightIsZero replaces any earlier reason for this
                                        // solid.
                                        solidMissingComponent = GravityPointMissinCommponent.UnitWeightIsZero;
                                        continue;
                                    }
                                    else
                                    {
                                        //Mass in Kilograms
                                        if (unitWeightParameter)
                                        {
                                            // If parameter UnitWeight is found, convert the KN to KG
                                            density = density / 0.01 * 1;
                                        }

                                        // s.Volume is in the API's internal units, so it is
                                        // converted to cubic metres to match the density.
                                        // Because every solid is scaled the same way, the weighted
                                        // centroid is unaffected.
                                        massKG = density * MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, s.Volume);

                                        // massKG is density times volume in cubic metres. A unit
                                        // weight of 24 kN/m³ was turned into 2400 by the division
                                        // by 0.01, so a 0.5 m³ solid adds 1200 kg to the running
                                        // total.
                                        entireElementMassKG = entireElementMassKG + massKG;

                                        massCalculated = true;

                                        // Clearing the reason means that faces of this solid that
                                        // failed earlier leave no report.
                                        solidMissingComponent = GravityPointMissinCommponent.None;

                                        // Only the first face that succeeds sets the solid's mass.
                                        // Other faces with different materials are ignored.
                                        break;
                                    }
                                }
                                else
                                {
                                    // Reached when the asset density was unusable and the material
                                    // has no unit weight parameter. This reason also replaces any
                                    // earlier one.
                                    solidMissingComponent = GravityPointMissinCommponent.UnitWeight;
                                }
                            }
                            else if (solidMissingComponent == GravityPointMissinCommponent.None)
                            {
                                // A material id that resolves to no element counts as a missing
                                // material.
                                solidMissingComponent = GravityPointMissinCommponent.Material;
                            }
                        }
                        else if (solidMissingComponent == GravityPointMissinCommponent.None)
                        {
                            // A face with a null material id also counts as a missing material,
                            // again only when nothing was recorded before.
                            solidMissingComponent = GravityPointMissinCommponent.Material;
                        }
                    }
                    catch
                    {
                        // Eat the exception
                    }
                }
            }
        }
        #endregion 
       
        #region Public staff

        /// <summary>
        /// Gets or sets the selected elements.
        /// </summary>
        /// <value>
        /// The selected elements.
        /// </value>
        public List<Element> SelectedElements
        {
            get { return _selectedElements; }
            set { _selectedElements = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GravityPointManager"/> class.
        /// </summary>
        public GravityPointManager()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GravityPointManager" /> class.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        /// <param name="menuItemName"></param>
        /// <param name="onlyOnePoint"></param>
        /// <param name="libraryLocation"></param>
        public GravityPointManager(ExternalCommandData commandData, string menuItemName, bool onlyOnePoint, string libraryLocation)
            :this()
        {
            // Stores the command context. The application is kept separately because the problem
            // form hooks its Idling event later.
            _commandData = commandData;
            _revitApp = _commandData.Application;
            _menuItemName = menuItemName;
            _onlyOnePoint = onlyOnePoint;

            _libraryLocation = libraryLocation;
        }

        /// <summary>
        /// Checks if a Generic GravityPoint Family is available for GravityPoint Computation
        /// </summary>
        /// <returns></returns>
        public bool CheckIfAnyGenericFamilyIsAvailableForInsertionAsGravityPoint()
        {
            try
            {
                // The metric family file is the default.
                string filename = "M_Gravity_Center.rfa";
                // Imperial projects load the imperial marker family and all others load the metric
                // one. Both are expected in _libraryLocation.
                if (_commandData.Application.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.IMPERIAL)
                {
                    // Chosen only when the active document's display unit system is imperial.
                    filename = "I_Gravity_Center.rfa";
                }

                var libraryFile = System.IO.Path.Combine(_libraryLocation, filename);

                FamilyLoaderUtilities.LoadFamilyResult loadFamilyResult = FamilyLoaderUtilities.LoadFamilyResult.Unknown;
                // The loaded symbol is kept in _gravityPointSymbol for every marker that
                // InsertGravityPointsByMass creates, so this method must run before insertion; a
                // null symbol returns false.
                _gravityPointSymbol = FamilyLoaderUtilities.LoadFamilySymbol(_commandData.Application, libraryFile, "std", true, ref loadFamilyResult);

                if (_gravityPointSymbol == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and turned into a false result.
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Retrieves the selected elements, if no elements are selected, 
        /// the user is promted to select elements on the screen.
        /// </summary>
        /// <returns></returns>
        public bool RetrieveOrPromptToGetSelectedElements()
        {
            // A new list on each call drops elements left from an earlier run.
            _selectedElements = new List<Element>();
            FillSelectedElementsCollection();

            // The user is asked to pick elements only when the current selection gives nothing.
            if (_selectedElements == null || (_selectedElements != null && _selectedElements.Count == 0))
            {
                // The picker result replaces the list, and a null or empty result makes the method
                // return false.
                PromptUserToSelectElementsInProject();
            }

            if (_selectedElements!=null && _selectedElements.Count > 0)
            {
                return true;
            }

            return false;
        }

        private void PromptUserToSelectElementsInProject()
        {
            // Lets the user pick several model elements with a localized prompt.
            _selectedElements = SelectionUtils.PromptUserToSelectInModelMultiEscape(_commandData.Application.ActiveUIDocument, ObjectType.Element, null, Localization.GetString("messagePleaseSelectElements"));
        }

        private void FillSelectedElementsCollection()
        {
            // Every step of the chain to the selection set is checked, and the set must hold at
            // least one element.
            if (_commandData != null && _commandData.Application.ActiveUIDocument.Selection != null && _commandData.Application.ActiveUIDocument.Selection.Elements != null && _commandData.Application.ActiveUIDocument.Selection.Elements.Size >0)
            {
                try
                {
                    foreach (Element element in _commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        try
                        {
                            if (element != null && element.Id != null)
                            {
                                // Only elements with an id are kept, and a failure on one element
                                // skips just that element.
                                _selectedElements.Add(element);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets the gravity points.
        /// </summary>
        /// <returns></returns>
        public List<XYZ> GetGravityPoints()
        {
            // Collects the points and problem rows from the mode chosen by _onlyOnePoint; the rows
            // decide the outcome below.
            List<XYZ> intanceGravityPoints = new List<XYZ>();
            List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial = new List<Tuple<ElementId, Element, GravityPointMissinCommponent>>();

            if (_onlyOnePoint)
            {
                intanceGravityPoints =  InsertOneForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial);
            }
            else
            {
                intanceGravityPoints = InserForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial);
            }

            // Any problem element makes the whole result null, even if some points were found.
            if (elementsWhichDoNotHaveUnitWeightOrMaterial!=null && elementsWhichDoNotHaveUnitWeightOrMaterial.Count >0)
            {
                intanceGravityPoints = null;
            }

            return intanceGravityPoints;
        }

        /// <summary>
        /// Inserts the instance gravity points by mass.
        /// </summary>
        /// <returns></returns>
        public Result InsertGravityPointsByMass()
        {
            // Same computation as GetGravityPoints, but points are inserted even when problem rows
            // exist.
            List<XYZ> intanceGravityPoints = new List<XYZ>();
            List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial = new List<Tuple<ElementId, Element, GravityPointMissinCommponent>>();

            // In single-point mode the expected count stays 1.
            int elementsToBeInsertedCount = 1;

            if (_onlyOnePoint)
            {
                intanceGravityPoints = InsertOneForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial);
            }
            else
            {
                intanceGravityPoints = InserForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial);

                // The expected count is the number of distinct parents that were met, including
                // those whose point failed. The message can therefore show inserted versus
                // attempted.
                if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0)
                {
                    // Example: a curtain wall with 10 parts plus two plain beams gives 12 map
                    // entries but 3 distinct parents, so the message can read 2 of 3 when one beam
                    // failed.
                    elementsToBeInsertedCount = _elementIdParentIdDictionary.Values.Distinct().Count();
                }
                else if (intanceGravityPoints != null)
                {
                    // Reached when the map is empty, and then the expected count equals the number
                    // of points found.
                    elementsToBeInsertedCount = intanceGravityPoints.Count;
                }
                else
                {
                    elementsToBeInsertedCount = 0;
                }
            }

            // Cancelled is kept when no point exists or when the user cancels the message below.
            Result result = Result.Cancelled;
            // Clears the selection before inserting so that only the new markers can be selected
            // afterwards.
            _commandData.Application.ActiveUIDocument.Selection.Elements.Clear();

            if (intanceGravityPoints != null && intanceGravityPoints.Count > 0)
            {
                // Replaced on each run, so the Idling handler later selects only the markers from
                // this run.
                _insertedGravityPoints = new List<Element>();

                int insertedElementsCount = 0;

                foreach(var gravityPointLocation in intanceGravityPoints)
                {
                    try
                    {
                        // Each marker is a non-structural instance of _gravityPointSymbol at the
                        // computed point. A failed creation is skipped and only lowers
                        // insertedElementsCount.
                        var gravityPointInstance = _commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(gravityPointLocation, _gravityPointSymbol, StructuralType.NonStructural);
                        if (gravityPointInstance != null)
                        {
                            _insertedGravityPoints.Add(gravityPointInstance);
                            insertedElementsCount += 1;
                        }
                    }
                    catch (Exception )
                    {
                    }
                }

                // The message receives the inserted count first and the expected count second. OK
                // selects the new markers and gives Succeeded, while Cancel gives Cancelled.
                if (MessageBox.Show(string.Format(Localization.GetString("messageInsertedGravityPoints"), insertedElementsCount, elementsToBeInsertedCount), Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    if (_insertedGravityPoints !=null && _insertedGravityPoints.Count > 0)
                    {
                        SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, _insertedGravityPoints, true);
                    }    

                    result = Result.Succeeded;
                }
                else
                {
                    result = Result.Cancelled;
                }
            }

            // Show how many elements are problematic
            if (intanceGravityPoints == null || (intanceGravityPoints != null && result != Result.Cancelled))
            {
                // The problem list is offered when no point was found, or when points were
                // inserted and the user confirmed with OK; after Cancel it is skipped.
                if (elementsWhichDoNotHaveUnitWeightOrMaterial != null && elementsWhichDoNotHaveUnitWeightOrMaterial.Count > 0)
                {
                    if (MessageBox.Show(Localization.GetString("messageProblematicElementsFound"), Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        ShowFormWithProblematicElements( elementsWhichDoNotHaveUnitWeightOrMaterial);
                    }
                }
            }

            if (intanceGravityPoints == null)
            {
                if (elementsWhichDoNotHaveUnitWeightOrMaterial == null || (elementsWhichDoNotHaveUnitWeightOrMaterial != null && elementsWhichDoNotHaveUnitWeightOrMaterial.Count == 0))
                {
                    // With no point and no problem row, the user is only told that no gravity
                    // point was found.
                    MessageBox.Show(Localization.GetString("messageNoGravityPoint"), Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }               
            }

            return result;
        }

        private void ShowFormWithProblematicElements(List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            // Five columns: name, parent id, element id, reason text and the Element itself.
            // ShowForm's flag and width arrays follow this order.
            System.Data.DataTable dataTable = new System.Data.DataTable();

            dataTable.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM), typeof(string));
            dataTable.Columns.Add(Localization.GetString("columnNameSuperComponentId"), typeof(int));
            dataTable.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.ID_PARAM), typeof(int));
            dataTable.Columns.Add(Localization.GetString("columnNameMissingComponent"), typeof(string));
            dataTable.Columns.Add("Element", typeof(Element));

            foreach (var element in elementsWhichDoNotHaveUnitWeightOrMaterial)
            {
                try
                {
                    DataRow dr = dataTable.NewRow();
                    // Uses the family and type name. When that is blank, the name falls back to
                    // the category and the element name.
                    var feName = ElementInfoCS.GetFamilyAndTypeName(element.Item2);

                    if (string.IsNullOrWhiteSpace(feName))
                    {
                        var eCat = string.Empty;

                        if (element.Item2.Category != null && !string.IsNullOrWhiteSpace(element.Item2.Category.Name))
                        {
                            eCat = element.Item2.Category.Name;
                        }

                        var eName = string.Empty;
                        if (!string.IsNullOrWhiteSpace(element.Item2.Name))
                        {
                            eName = element.Item2.Name;
                        }

                        if (!string.IsNullOrWhiteSpace(eCat) && !string.IsNullOrWhiteSpace(eName))
                        {
                            // Example: category Walls with the name Generic gives Walls:Generic.
                            feName = eCat +":"+ eName;
                        }
                        else
                        {
                            // With one part blank the other is used alone, and with both blank the
                            // cell stays empty.
                            feName = eCat + eName ;
                        }
                    }

                    dr[0] = feName;
                    // Columns 1 and 2 are filled by index and must match the Columns.Add order.
                    // Column 1 stays empty when the parent is unknown.
                    dr[2] = element.Item2.Id.IntegerValue;                   
                    
                    if (element.Item1 !=null)
                    {
                        dr[1] = element.Item1.IntegerValue;
                    }

                    // Each reason maps to one localized text.
                    if (element.Item3== GravityPointMissinCommponent.Material)
                    {
                        dr[3] = Localization.GetString("messageMaterialNotFound");
                    }
                    else if (element.Item3 == GravityPointMissinCommponent.UnitWeight)
                    {
                        dr[3] = Localization.GetString("messageUnitWeightParameterNotFound");
                    }
                    else if (element.Item3 == GravityPointMissinCommponent.UnitWeightIsZero)
                    {
                        dr[3] = Localization.GetString("messageUnitWeightParameterEqaulsZero");
                    }
                    else if (element.Item3 == GravityPointMissinCommponent.NoSolids)
                    {
                        dr[3] = Localization.GetString("messageElementDoesNotContainSolids");
                    }
                    
                    // SelectAndShowProblematicElement reads this Element object back through the
                    // column named Element.
                    dr[4] = element.Item2;

                    // A row that throws before this point is skipped, and the remaining rows are
                    // still listed.
                    dataTable.Rows.Add(dr);
                }
                catch
                {

                }
            }

            // Only builds the form here; it is opened later from the Idling handler.
            ShowForm(dataTable);
        }

        private void ShowForm(System.Data.DataTable dt)
        {
            // The column flags and widths match the five columns built in
            // ShowFormWithProblematicElements. The last column holds the Element object for
            // selection and is sized to 10.
            _formProblematicElements = new FormShowData(dt.DefaultView, Localization.GetString("FormInsertGravityPointsProblematicElements"), System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect, new bool[] { true, true, true, true, false }, new int[] { 200, 75, 75, 200, 10 });

            _formProblematicElements.Width = 595;
            // With single-row selection, the Show Element button and a double-click each act on
            // one element.
            _formProblematicElements.dataGrid.MultiSelect = false;

            // Remove Select Button and Rename cancel button
            _formProblematicElements.buttonCancel.Text = Localization.GetString("buttonClose");
            _formProblematicElements.TableLayoutPanel1.Controls.Remove(_formProblematicElements.buttonOK);

            // Add Show Element button
            System.Windows.Forms.Button buttonShowElement = new System.Windows.Forms.Button();
            buttonShowElement.AutoSize = true;
            buttonShowElement.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonShowElement.Location = new System.Drawing.Point(3, 3);
            buttonShowElement.MinimumSize = new System.Drawing.Size(80, 23);
            buttonShowElement.Name = "buttonShowElement";
            buttonShowElement.Size = new System.Drawing.Size(80, 23);
            buttonShowElement.TabIndex = 1;
            buttonShowElement.Text = Localization.GetString("buttonShowElement");
            buttonShowElement.UseVisualStyleBackColor = true;
            // The button and a cell double-click both lead to SelectAndShowProblematicElement.
            buttonShowElement.Click += new EventHandler(buttonShowElement_Click);

            // Placed at column 0, row 0 of the form's TableLayoutPanel1.
            _formProblematicElements.TableLayoutPanel1.Controls.Add(buttonShowElement, 0, 0);

            // A double-click on any cell acts on the selected row, which is the clicked row under
            // full-row selection.
            _formProblematicElements.dataGrid.CellDoubleClick += new DataGridViewCellEventHandler(dataGrid_CellDoubleClick);

            // The form is shown from Idling rather than directly, so it opens once the command has
            // returned control to Revit. CanShowForm lets the first Idling call show it.
            _revitApp.Idling += new EventHandler<IdlingEventArgs>(revitApp_Idling);
            CanShowForm = true;
        }

        void dataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            SelectAndShowProblematicElement();
        }

        private void buttonShowElement_Click(object sender, EventArgs e)
        {
            SelectAndShowProblematicElement();
        }

        /// <summary>
        /// Reads the Element cell of each selected row, selects those elements in the active
        /// document and asks Revit to show them. Rows without an Element value are skipped, and
        /// with no selected row nothing happens.
        /// </summary>
        private void SelectAndShowProblematicElement()
        {
            if (_formProblematicElements != null && _formProblematicElements.dataGrid != null && _formProblematicElements.dataGrid.SelectedRows != null && _formProblematicElements.dataGrid.SelectedRows.Count > 0)
            {
                List<ElementId> selectedElementsIds = new List<ElementId>();
                List<Element> selectedElementsForSelectionHighlight = new List<Element>();
                foreach (System.Windows.Forms.DataGridViewRow selectedRow in _formProblematicElements.dataGrid.SelectedRows)
                {
                    var selectedElement = selectedRow.Cells["Element"].Value as Element;

                    if (selectedElement != null)
                    {
                        selectedElementsIds.Add(selectedElement.Id);
                        selectedElementsForSelectionHighlight.Add(selectedElement);
                    }
                }

                // Highlight selection
                SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, selectedElementsForSelectionHighlight, true);

                // Show element
                _commandData.Application.ActiveUIDocument.ShowElements(selectedElementsIds);
            }
        }
        
        /// <summary>
        /// The first call after ShowForm opens the form. Once the user closes it, a later call
        /// selects the inserted markers again, drops the form and unsubscribes. Unsubscribing with
        /// a new delegate works because delegates to the same method on the same object compare
        /// equal.
        /// </summary>
        void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            // Nothing happens while the form is open, so the handler stays subscribed until the
            // user closes the form.
            if (_formProblematicElements != null && !_formProblematicElements.Visible)
            {
                if (CanShowForm)
                {
                    CanShowForm = false;
                    // A new FormWrapper is passed as the owner of the modeless form.
                    _formProblematicElements.Show(new FormWrapper());
                }
                else
                {
                    if (_insertedGravityPoints != null && _insertedGravityPoints.Count > 0)
                    {
                        // Selecting the markers again after the form closes replaces the selection
                        // made from rows in the form.
                        SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, _insertedGravityPoints, true);
                    }
                    _formProblematicElements = null;
                    _revitApp.Idling -= new EventHandler<IdlingEventArgs>(revitApp_Idling);
                }
            }
        }

        /// <summary>
        /// Same select-and-show logic as SelectAndShowProblematicElement, but it works on the grid
        /// passed as sender rather than on the stored form.
        /// </summary>
        void dataGrid_SelectionChanged(object sender, EventArgs e)
        {
            var gridView = sender as DataGridView;

            if (gridView != null && gridView.SelectedRows != null && gridView.SelectedRows.Count > 0)
            {
                List<ElementId> selectedElementsIds = new List<ElementId>();
                List<Element> selectedElementsForSelectionHighlight = new List<Element>();
                foreach (System.Windows.Forms.DataGridViewRow selectedRow in gridView.SelectedRows)
                {
                    var selectedElement = selectedRow.Cells["Element"].Value as Element;

                    if (selectedElement != null)
                    {
                        selectedElementsIds.Add(selectedElement.Id);
                        selectedElementsForSelectionHighlight.Add(selectedElement);
                    }
                }

                // Highlight selection
                SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, selectedElementsForSelectionHighlight, true);

                // Show element
                _commandData.Application.ActiveUIDocument.ShowElements(selectedElementsIds);
            }
        }

        /// <summary>
        /// Single-point mode. It expands the whole selection into one part list and computes one
        /// combined point, returning a one-item list or null when the list is empty or any part
        /// blocks the point.
        /// </summary>
        private List<XYZ> InsertOneForAll(ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            List<XYZ> intanceGravityPoints = null;

            // Collect all elements and subElements
            List<Element> allElementsAndSubElements = new List<Element>();
            CollectAllElementsForSelectedElements(ref allElementsAndSubElements);

            if (allElementsAndSubElements != null && allElementsAndSubElements.Count > 0)
            {
                XYZ gravityPointOneForAllElements = null;
                // One failing part anywhere in the selection leaves the point null, while the
                // problem rows for all parts are still collected.
                ComputeOneGravityPointForAllElements(allElementsAndSubElements, ref gravityPointOneForAllElements, _originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                if (gravityPointOneForAllElements != null)
                {
                    List<XYZ> intanceGravityPointsOneGravityPnt = new List<XYZ>();
                    intanceGravityPointsOneGravityPnt.Add(gravityPointOneForAllElements);

                    intanceGravityPoints = intanceGravityPointsOneGravityPnt;
                }
            }

            return intanceGravityPoints;
        }

        /// <summary>
        /// Works out one point per selected element, or per compound parent. Elements that give no
        /// point are left out. Returns null when nothing gives a point.
        /// </summary>
        private List<XYZ> InserForAll(ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            //Collect elements with gravity points
            try
            {
             // Keyed by the selected element. A second selected member of a parent already handled
             // gets null from the expansion because of _parentsId, so it adds no key twice.
             var elementDic= new Dictionary<Element, XYZ>();

                foreach (var e in _selectedElements)
                {
                    // The branch order here differs from CollectAllElementsForSelectedElements:
                    // groups and nested families are checked before trusses. A truss member inside
                    // a group is therefore measured with its group here, and with its truss in
                    // single-point mode.
                    if ((e is Wall wall && wall.CurtainGrid != null) ||
                        (e is FamilyInstance fi && fi.Host != null && fi.Host is Wall wall1 && wall1.CurtainGrid != null))
                    {
                        CalculateGravityPointForCurtainWallElement(_originLocation, ref elementDic, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if (e is AssemblyInstance || (e.AssemblyInstanceId != null && e.AssemblyInstanceId.IntegerValue != -1))
                    {
                        CalculateGravityPointForAssemblyElement(_originLocation, ref elementDic, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if (e is Group || ElementInfoCS.GetGroup(e) !=null)
                    {
                        CalculateGravityPointForGroupElement(_originLocation, ref elementDic, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if (e is FamilyInstance && (SubComponentsUtilities.GetSubComponents(e as FamilyInstance) !=null ||
                        (e as FamilyInstance).SuperComponent != null))
                    {
                        CalculateGravityPointForNestedElement(_originLocation, ref elementDic, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if ((e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralTruss) ||
                        (e is FamilyInstance fi1 && fi1.Host != null && fi1.Host.Category != null && fi1.Host.Category.Id != null && fi1.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralTruss))
                    {
                        CalculateGravityPointForStructuralTrussElement(_originLocation, ref elementDic, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else
                    {
                        XYZ gravityPointInstance = null;

                        // Mapping e to itself gives its problem rows its own id as parent and
                        // makes it count once in InsertGravityPointsByMass's expected total.
                        if (!_elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                        {
                            _elementIdParentIdDictionary.Add(e.Id.IntegerValue, e.Id);
                        }

                        ComputeElementGravityPoint(_originLocation, ref gravityPointInstance, e, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                        if (gravityPointInstance != null)
                        {
                            // Only elements that produced a point get an entry.
                            elementDic.Add(e, gravityPointInstance);
                        }
                    }
                }

                if (elementDic != null && elementDic.Values != null && elementDic.Values.Count > 0)
                {
                    // One point for each entry. A compound met a second time adds no second entry.
                    return elementDic.Values.ToList();
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any exception ends the whole mode: the user sees the message, and the run
                // returns null, dropping points already found.
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }
        #endregion

        #region Public Element info

        /// <summary>
        /// Returns the total mass of an element, or of its compound parent when lookForSuperElement
        /// is set. It returns 0 if any part or solid cannot be given a mass. The parent map is
        /// reset on each call, but _parentsId is not, so a parent already expanded on this manager
        /// gives an empty list and a mass of 0.
        /// </summary>
        public double CalculateMassForElement(Element e, bool lookForSuperElement)
        {
            try
            {
                _elementIdParentIdDictionary = new Dictionary<int, ElementId>();
                var allElements = new List<Element>();

                // With lookForSuperElement false every branch is skipped and only e is measured.
                // The branch order matches CollectAllElementsForSelectedElements.
                if (lookForSuperElement &&
                    ((e is Wall wall && wall.CurtainGrid != null) ||
                    (e is FamilyInstance fi && fi.Host != null && fi.Host is Wall wall1 && wall1.CurtainGrid != null)))
                {
                    ElementId parentElementId = null;
                    allElements = GetAllCurtainGridElements(e, ref parentElementId);

                    AddToParentElementDictionay(allElements, parentElementId);
                }
                else if (lookForSuperElement && (e is AssemblyInstance || (e.AssemblyInstanceId != null && e.AssemblyInstanceId.IntegerValue != -1)))
                {
                    ElementId parentElementId = null;
                    allElements = GetAllAssemblyElements(e, ref parentElementId);

                    AddToParentElementDictionay(allElements, parentElementId);
                }
                else if (lookForSuperElement && ((e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralTruss) ||
                    (e is FamilyInstance fi1 && fi1.Host != null && fi1.Host.Category != null && fi1.Host.Category.Id != null && fi1.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralTruss)))
                {
                    ElementId parentElementId = null;
                    allElements = GetAllTrussElements(e, ref parentElementId);

                    AddToParentElementDictionay(allElements, parentElementId);
                }
                else if (lookForSuperElement && (e is Group || ElementInfoCS.GetGroup(e) != null))
                {
                    ElementId parentElementId = null;
                    allElements = GetAllGroupElements(e, ref parentElementId);

                    AddToParentElementDictionay(allElements, parentElementId);
                }
                else if (lookForSuperElement && e is FamilyInstance && (SubComponentsUtilities.GetSubComponents(e as FamilyInstance) != null ||
                (e as FamilyInstance).SuperComponent != null))
                {
                    ElementId parentElementId = null;
                    allElements = GetAllNestedElements(e, ref parentElementId);

                    AddToParentElementDictionay(allElements, parentElementId);
                }
                else
                {
                    // A plain element, or any element when lookForSuperElement is false, is
                    // measured on its own.
                    allElements.Add(e);
                }

                // A null list from an expansion, for a parent already seen or after an error,
                // makes the loop in CalculateMassForElements throw. Its catch logs the error and
                // the result is 0.
                return CalculateMassForElements(allElements);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Adds up masses and returns 0 at the first element without usable solids, or at the first
        /// solid whose mass failed for a known reason.
        /// </summary>
        private double CalculateMassForElements(List<Element> elementsForCalculation)
        {                      
            try
            {
                double entireElementMassKG = 0;
                int allSolidsOfEntireElementCount = 0;
                // Counts solids that got a mass, and it must match the positive-volume count for
                // the total to be returned.
                int solidsCouldBeComputedCount = 0;

                foreach (var e in elementsForCalculation)
                {
                    var solids = MyGeometry.GetSolids(e);
                    if (solids != null)
                    {
                        if (solids.Count > 0)
                        {
                            var allSolidsOfElementWithPositiveVolumeCount = 0;


                            foreach (var solid in solids)
                            {
                                bool massCalculated = false;
                                double massKG = 0;
                                GravityPointMissinCommponent solidMissingComponent = GravityPointMissinCommponent.None;

                                if (solid != null && solid.Volume > 0)
                                {
                                    allSolidsOfEntireElementCount += 1;
                                    allSolidsOfElementWithPositiveVolumeCount += 1;

                                    try
                                    {
                                        CalculateMassForSolidFromFirstFaceAndItsMass(ref entireElementMassKG, solid, ref massCalculated, ref massKG, ref solidMissingComponent, e);
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (massCalculated)
                                {
                                    // Successful masses have already been added to
                                    // entireElementMassKG inside the face routine.
                                    solidsCouldBeComputedCount += 1;
                                }
                                else
                                {
                                    // Check why we didn't compute the mass of the solid
                                    if (solidMissingComponent != GravityPointMissinCommponent.None)
                                    {
                                        // Solid is problematic, return immediatly
                                        return 0;
                                    }
                                }
                            }
                            if (allSolidsOfElementWithPositiveVolumeCount == 0)
                            {
                                // Solids Count is 0, return immediatly
                                return 0;
                            }
                        }
                        else
                        {
                            // No solids
                            return 0;
                        }
                    }
                    else
                    {
                        // No solids
                        return 0;
                    }
                }

                // A solid that failed without a reason, such as one with no faces, does not return
                // early but leaves the count short. Example: three counted solids with two masses
                // give 3 ≠ 2, and the method returns 0.
                if (allSolidsOfEntireElementCount > 0 && allSolidsOfEntireElementCount == solidsCouldBeComputedCount)
                {
                    return entireElementMassKG;
                }
                else if (allSolidsOfEntireElementCount == 0)
                {
                    // No solids found
                    return 0;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and give 0, like every other failure here.
                DebugUtilities.WriteLine(ex);
            }

            return 0;
        }

        #endregion

        #region Linked document information
        /// <summary>
        /// Records every linked document together with its link instance, and adds the host
        /// document with a null instance last. A non-null list is what makes TransformPointIfNeeded
        /// look up links.
        /// </summary>
        public void FillAllDocumentsInformation()
        {
            // Starting from an empty list means a failed lookup still ends with only the host
            // entry.
            _allDocumentInformationData = new List<LinkedDocumentInformation>();

            try
            {
                //elements which are linked from rvt links
                List<Element> linkInstances = DocumentManager.GetLinkedDocumentsInstances(_commandData.Application.ActiveUIDocument.Document);
                // Link instances are found in the active document first, and then their documents
                // and instances are paired into the information list.
                _allDocumentInformationData = DocumentManager.GetLinkedDocumentsInformation(_commandData.Application.ActiveUIDocument.Document, DocumentManager.GetLinkedDocumentsFromLinkElements(linkInstances, _commandData.Application.ActiveUIDocument.Document));
            }
            catch
            {
            }

            if (_allDocumentInformationData == null)
            {
                _allDocumentInformationData = new List<LinkedDocumentInformation>();
            }

            _allDocumentInformationData.Add(new LinkedDocumentInformation(_commandData.Application.ActiveUIDocument.Document, null));
        }

        #endregion

        /// <summary>
        /// Returns the density parameter of the material's structural asset. It returns null when
        /// there is no asset, or when reading it throws, for example because layerMaterial is null.
        /// </summary>
        public static Parameter GetDensityParameterForMaterial(Document document, Material layerMaterial)
        {
            Parameter densityParameter = null;

            try
            {
                ElementId ISM = layerMaterial.StructuralAssetId;
                // InvalidElementId means the material has no structural asset, and the result
                // stays null.
                if (ISM != ElementId.InvalidElementId)
                {
                    var invalidStructuralAsset = document.GetElement(ISM);
                    if (invalidStructuralAsset != null)
                    {
                        PropertySetElement invalidStructuralAssetPropertySetElement = invalidStructuralAsset as PropertySetElement;
                        if (invalidStructuralAssetPropertySetElement != null)
                        {
                            // Only a PropertySetElement is read; any other element type leaves the
                            // result null.
                            densityParameter = invalidStructuralAssetPropertySetElement.get_Parameter(BuiltInParameter.STRUCTURAL_ASSET_PARAM_DENSITY);
                        }
                    }
                }
            }
            catch
            {
            }

            return densityParameter;
        }
    }
}
