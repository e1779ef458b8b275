/*
 * Finds the family instances that make up virtual-grid groupings and reads grouping data stored on
 * them. Elements come from the current selection, or from a single-pick prompt when the selection
 * yields nothing usable. Two searches collect instances inside given spatial elements: they query
 * each element's bounding box, then keep only instances that Revit places in that same spatial
 * element. Optionally these searches narrow the results by a list of group keys. Other helpers
 * follow a stored group-to-group binding to a partner instance, or collect the distinct group IDs
 * kept in virtual-grid extensible storage. All methods are static and share no state.
 */
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    public class VirtualGridSubcomponent
    {
        /// <summary>
        /// Selected elements that fail the filter or are not FamilyInstances are dropped. The
        /// prompt runs only when nothing survives, so a selection of unrelated elements still leads
        /// to a prompt, which adds at most one instance.
        /// </summary>
        public static List<FamilyInstance> GetVGSubComponentsFromSelectionOrPrompt(Document doc, ISelectionFilter filter)
        {
            var selectedIds = ElementInfoCS.GetElementsSelected(doc);
            var vgSubcomponents = new List<FamilyInstance>();

            FamilyInstance fi = null;

            // build subcomponents from pre-selected elements
            if (selectedIds != null && selectedIds.Count > 0)
            {
                foreach (Element element in selectedIds)
                {
                    if (!filter.AllowElement(element))
                        continue;

                    fi = element as FamilyInstance;
                    if (fi != null)
                    {
                        vgSubcomponents.Add(fi);
                    }
                }
            }

            // if no elements were pre-selected, prompt user to select
            if (vgSubcomponents.Count == 0)
            {
                var element1 = SelectionUtils.PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, filter, Localization.GetString("globalCaptionSelectVirtuallGrid"));

                if (element1 != null)
                {
                    fi = element1 as FamilyInstance;
                    if (fi != null)
                    {
                        vgSubcomponents.Add(fi);
                    }
                }

            }

            return vgSubcomponents;
        }

        /// <summary>
        /// The bounding box is only a coarse search. Every candidate is rechecked by comparing the
        /// UniqueId of its own spatial element. A null uniqueGroupIds disables group filtering;
        /// otherwise GetGroupID of the instance must be in the list. The selection filter applies
        /// in both cases.
        /// </summary>
        public static List<FamilyInstance> GetAllVGSubcomponentsInSpatialElements(List<SpatialElement> foundSpatialElements, List<string> uniqueGroupIds, ICollection<int> categoryIds, ISelectionFilter filter)
        {
            // An instance passes if its category matches any of the given category ids.
            ElementFilter filter1 = new LogicalOrFilter(ElementFilterUtilities.GetCategoryFilter(categoryIds));
            var vgSubcomponents = new List<FamilyInstance>();

            foreach (SpatialElement spatialElement in foundSpatialElements)
            {
                string uid = spatialElement.UniqueId;

                // Spatial elements that have no bounding box are skipped rather than ending the
                // search.
                var boundsCombined = spatialElement.get_BoundingBox(null);
                if (boundsCombined == null)
                    continue;

                var roomOutline = new Outline(boundsCombined.Min, boundsCombined.Max);
                if (roomOutline == null)
                    return null;

                var boundingBoxFilter = new BoundingBoxIntersectsFilter(roomOutline);
                // A positive tolerance lets elements lying slightly outside the box pass. The
                // ownership check further down discards any that belong to a neighbouring space.
                boundingBoxFilter.Tolerance = 0.1;

                FilteredElementCollector elements = new FilteredElementCollector(spatialElement.Document);
                elements.WherePasses(boundingBoxFilter);

                if (elements != null)
                {
                    // These calls narrow the same collector, so enumerating elements below sees
                    // the bounding-box, class, non-type and category filters together.
                    elements.OfClass(typeof(FamilyInstance))
                        .WhereElementIsNotElementType()
                        .WherePasses(filter1);

                    foreach (Element element in elements)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        if (fi != null && element != null && fi.Category != null)
                        {
                            // Overlapping boxes of adjacent rooms or spaces would otherwise return
                            // neighbours. For example, an instance in room B that also falls
                            // inside room A's box is dropped while A is searched, because its
                            // UniqueId differs.
                            var spatialElement1 = ElementInfoCS.GetSpatialElement(fi, false);
                            if (spatialElement1 != null && spatialElement1.UniqueId == uid)
                            {
                                if (uniqueGroupIds == null)
                                {
                                    if (filter.AllowElement(element))
                                    {
                                        vgSubcomponents.Add(fi);
                                    }
                                }
                                else
                                {
                                    var groupId = RvtGroup.GetGroupID(fi);
                                    if (uniqueGroupIds != null && uniqueGroupIds.Contains(groupId) && filter.AllowElement(element))
                                    {
                                        vgSubcomponents.Add(fi);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return vgSubcomponents;
        }

        /// <summary>
        /// Same spatial search as GetAllVGSubcomponentsInSpatialElements, but with no selection
        /// filter and with a different group key.
        /// </summary>
        public static List<FamilyInstance> GetAllGroupingElementsInSpatialElements(List<SpatialElement> foundSpatialElements, List<string> uniqueGroupIds, ICollection<int> categoryIds)
        {
            ElementFilter filter1 = new LogicalOrFilter(ElementFilterUtilities.GetCategoryFilter(categoryIds));
            var vgSubcomponents = new List<FamilyInstance>();

            foreach (SpatialElement spatialElement in foundSpatialElements)
            {
                string uid = spatialElement.UniqueId;

                var boundsCombined = spatialElement.get_BoundingBox(null);
                if (boundsCombined == null)
                    continue;

                var roomOutline = new Outline(boundsCombined.Min, boundsCombined.Max);
                if (roomOutline == null)
                    return null;

                var boundingBoxFilter = new BoundingBoxIntersectsFilter(roomOutline);
                boundingBoxFilter.Tolerance = 0.1;

                FilteredElementCollector elements = new FilteredElementCollector(spatialElement.Document);
                elements.WherePasses(boundingBoxFilter);

                if (elements != null)
                {
                    elements.OfClass(typeof(FamilyInstance))
                        .WhereElementIsNotElementType()
                        .WherePasses(filter1);

                    foreach (Element element in elements)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        if (fi != null && element != null && fi.Category != null)
                        {
                            var spatialElement1 = ElementInfoCS.GetSpatialElement(fi, false);
                            if (spatialElement1 != null && spatialElement1.UniqueId == uid)
                            {
                                if (uniqueGroupIds == null)
                                {
                                    vgSubcomponents.Add(fi);
                                }
                                else
                                {
                                    var group = RvtGroup.GetGroup(fi);
                                    // When GetGroup returns either of these two markers, the
                                    // instance is matched by GetGroupID instead.
                                    if (group == "--INVALID--" || group == "-INVALID_GROUP-")
                                        group = RvtGroup.GetGroupID(fi);

                                    if (uniqueGroupIds != null && uniqueGroupIds.Contains(group))
                                    {
                                        vgSubcomponents.Add(fi);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return vgSubcomponents;
        }

        /// <summary>
        /// Returns the first selected element that passes vgFilter. If that element is not a
        /// FamilyInstance, null is returned at once and no prompt is shown.
        /// </summary>
        public static FamilyInstance GetVirtualGridFromSelectionOrPrompt(Document doc, ISelectionFilter vgFilter)
        {
            var selectedIds = ElementInfoCS.GetElementsSelected(doc);
            FamilyInstance vg = null;

            // build vg from pre-selected elements
            if (selectedIds != null && selectedIds.Count > 0)
            {
                foreach (Element element in selectedIds)
                {
                    if (vgFilter.AllowElement(element))
                    {
                        vg = element as FamilyInstance;
                        return vg;
                    }
                }
            }

            // if no elements were pre-selected, prompt user to select
            if (vg != null)
                return vg;

            {
                // Reached only when no selected element passed vgFilter.
                var element1 = SelectionUtils.PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, vgFilter, Localization.GetString("globalCaptionSelectVirtuallGrid"));

                if (element1 != null)
                {
                    vg = element1 as FamilyInstance;
                }
            }

            return vg;
        }

        /// <summary>
        /// Reads the XML stored in the "TypeName" field of the grouping schema entity, then follows
        /// its binding to the bound group within the same spatial element. Null is returned if
        /// there is no spatial element, no schema, no valid entity, the XML does not deserialize,
        /// there is no binding, or the bound group has no elements there.
        /// </summary>
        public static FamilyInstance GetVGSubComponentFromElement(Document doc, FamilyInstance selectedFI)
        {
            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(selectedFI, false);

            if (spatialElement != null)
            {
                Schema gsSchema = GroupingSchema.GetSchema();

                if (gsSchema == null)
                {
                    return null;
                }

                // GetEntity returns an entity whose IsValid is false, not null, when the element
                // has no data for this schema.
                Entity gsEnt = selectedFI.GetEntity(gsSchema);

                if (gsEnt.IsValid())
                {
                    string instanceDataStr = gsEnt.Get<string>("TypeName");
                    var myElem2 = Serializer.DeserializeXml(instanceDataStr, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                    if (myElem2 != null)
                    {
                        GroupToGroupBinding binding = myElem2.binding;
                        if (binding != null)
                        {
                            // get the elements of the bound group in the same space
                            var vgSubcomponents = RvtGroup.GetGroupElementsVG(spatialElement, binding.BindsToGroup);
                            // Only the first instance is returned, in the order GetGroupElementsVG
                            // supplies.
                            return vgSubcomponents.Count > 0 ? vgSubcomponents[0] : null;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Blank IDs and instances without virtual-grid data are skipped, and duplicates keep their
        /// first-seen position. For example, the IDs "A", "", "A", "B" give ["A", "B"]. A null list
        /// or a missing schema yields an empty list.
        /// </summary>
        public static List<string> GetUniqueGroupsFromElements(List<FamilyInstance> vgSubcomponents)
        {
            var uniqueGroupIds = new List<string>();
            if (vgSubcomponents != null)
            {
                Schema vgSchema = VGridSchema.GetSchema();

                if (vgSchema == null)
                    return uniqueGroupIds;

                foreach (FamilyInstance vgSubComponentMepCurve in vgSubcomponents)
                {
                    Entity vgEnt = vgSubComponentMepCurve.GetEntity(vgSchema);

                    if (vgEnt.IsValid())
                    {
                        string groupId = vgEnt.Get<string>("GroupID");

                        if (!string.IsNullOrWhiteSpace(groupId))
                        {
                            if (!uniqueGroupIds.Any(x => x == groupId))
                                uniqueGroupIds.Add(groupId);
                        }
                    }
                }
            }
            return uniqueGroupIds;
        }
    }
}
