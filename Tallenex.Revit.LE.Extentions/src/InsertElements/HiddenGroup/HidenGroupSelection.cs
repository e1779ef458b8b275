/*
 * Finds family instances that share a room or space, and optionally a hidden group id, with an
 * element the user picks, and then selects them. The spatial elements of the picked instances are
 * resolved first. Candidates are gathered per space with a bounding-box query and then kept only
 * if they truly belong to that space. They can then be narrowed further by group id, category and
 * an optional selection filter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements.HiddenGroup
{
    public class HidenGroupSelection
    {
        /// <summary>
        /// Returns Succeeded without changing anything when no element is picked. It returns
        /// Cancelled after showing a message when the picked element lies in no room or space. With
        /// sellectAllGroups true, group filtering is turned off and every instance of the same
        /// category in the space is selected.
        /// </summary>
        public static Autodesk.Revit.UI.Result SelectElementsWithSameHiddenGroup(Autodesk.Revit.UI.UIDocument uiDocument, bool sellectAllGroups = false)
        {
            #region setup
            FamilyInstance selectedElement = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(uiDocument.Document, new HiddenGroupElementSelectionFilter());
            #endregion setup

            if (selectedElement != null)
            { //-- Item selected

                List<FamilyInstance> selectedElements = new List<FamilyInstance>();
                selectedElements.Add(selectedElement);

                List<SpatialElement> foundSpatialElements = GetSpatialElementsInElements(uiDocument.Document, selectedElements);
                // The current selection is cleared before the branch, so it stays empty even when
                // the command ends as Cancelled.
                uiDocument.Selection.Elements.Clear();

                if (foundSpatialElements.Count > 0)
                {
                    List<string> groupIds = null;
                    if (sellectAllGroups == false)
                    {
                        // The group ids come from the single picked element, so only members of
                        // its group are collected.
                        groupIds = VirtualGridSubcomponent.GetUniqueGroupsFromElements(selectedElements);
                    }
                    // The category list holds only the picked element's category, so instances of
                    // other categories in the same space are never included.
                    var allElements = GetAllHiddenGroupInSpatialElements(foundSpatialElements, groupIds, new List<int> { selectedElement.Category.Id.IntegerValue }, null);
                    SelectionUtils.SelectElements(uiDocument, allElements, true);
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageNoSpaceOrRoomFound"), MessageBoxIcon.Exclamation);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Gets all elements within the foundSpatialElements (computed by the means of a "point-in-space"- bounding box test.)  If uniqueGroupIds is not null, a secondary test of the group ids is made as well.
        /// </summary>
        /// <param name="foundSpatialElements">An array of elements (may be obtained using GetSpatialElementsInElements)</param>
        /// <param name="uniqueGroupIds">If null, no filtering for group ids will be done</param>
        /// <param name="categoryIds">The categories the elements must belong to</param>
        public static List<FamilyInstance> GetAllHiddenGroupInSpatialElements(List<SpatialElement> foundSpatialElements, List<string> uniqueGroupIds, ICollection<int> categoryIds, ISelectionFilter filter = null)
        {
            bool rejectPoints = false;
            // The category filters are combined with OR, so an element passes if it is in any of
            // the given categories.
            ElementFilter elementFilter = new LogicalOrFilter(ElementFilterUtilities.GetCategoryFilter(categoryIds));

            List<FamilyInstance> elementsFound = new List<FamilyInstance>();
            foreach (SpatialElement foundSpatial in foundSpatialElements)
            {
                string foundSpatialUniqueId = foundSpatial.UniqueId;

                // Passing null asks for the model-space bounding box of the room or space, not one
                // tied to a view.
                BoundingBoxXYZ bbox = foundSpatial.get_BoundingBox(null);
                Outline outline = new Outline(bbox.Min, bbox.Max);
                if (outline == null)
                {
                    return null;
                }
                BoundingBoxIntersectsFilter boundingBoxFilter = new BoundingBoxIntersectsFilter(outline);
                // Revit measures this tolerance in internal units (feet), so the box is widened by
                // about 0.1 ft to catch elements at the room edges.
                boundingBoxFilter.Tolerance = 0.1; // tolerance for ceilings at room edges
                FilteredElementCollector collector;
                collector = new FilteredElementCollector(foundSpatial.Document);
                collector.WherePasses(boundingBoxFilter);
                if (null != collector)
                {
                    collector.OfClass(typeof(FamilyInstance));
                    collector.WhereElementIsNotElementType();
                    collector.WherePasses(elementFilter);
                    foreach (Element element in collector)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        if ((null != fi) && (null != element) && (null != element.Category))
                        {
                            // The box is rectangular and can reach into neighbouring rooms. Each
                            // candidate is therefore kept only when its resolved spatial element
                            // has the same UniqueId as the space being scanned.
                            SpatialElement foundRoom = ElementInfoCS.GetSpatialElement(fi, rejectPoints);
                            if ((null != foundRoom) && foundRoom.UniqueId == foundSpatialUniqueId)
                            {
                                // The tests run in a fixed order: first group id, when ids are
                                // given, then the optional selection filter. An element must pass
                                // every test that applies.
                                if (uniqueGroupIds == null)
                                {
                                    if (filter != null)
                                    {
                                        if (filter.AllowElement(element))
                                        {
                                            elementsFound.Add(fi);
                                        }
                                    }
                                    else
                                    {
                                        elementsFound.Add(fi);
                                    }
                                }
                                else
                                {
                                    string id = Tallenex.Revit.LE.Extentions.InsertElements.Grouping.RvtGroup.GetGroupID(fi);
                                    // Compares by the group id string, so an instance whose id is
                                    // not in uniqueGroupIds is skipped even if it is in the right
                                    // space.
                                    if ((uniqueGroupIds != null) && uniqueGroupIds.Contains(id))
                                    {
                                        if (filter != null)
                                        {
                                            if (filter.AllowElement(element))
                                            {
                                                elementsFound.Add(fi);
                                            }
                                        }
                                        else
                                        {
                                            elementsFound.Add(fi);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return elementsFound;
        }

        /// <summary>
        /// Resolves each instance's room or space and returns each space once. For example, two
        /// instances in room A and one in room B give [A, B], and an instance in no room adds
        /// nothing.
        /// </summary>
        public static List<SpatialElement> GetSpatialElementsInElements(Document doc, List<FamilyInstance> elements)
        {
            IEnumerable<string> uids =
                elements
                .Select(item => new { fi = item, roomEl = ElementInfoCS.GetSpatialElement(item, false) })
                .Where(a => a.roomEl != null)
                .Select(a => new { a.fi, uid = a.roomEl.UniqueId })
                .Select(a => a.uid)
                .Distinct();
            List<SpatialElement> roomsFound = new List<SpatialElement>();

            foreach (var uid in uids)
            {
                // The as cast drops any id that resolves to an element that is not a
                // SpatialElement.
                SpatialElement room = ElementInfoCS.GetElement(doc, uid) as SpatialElement;
                if (room != null)
                {
                    roomsFound.Add(room);
                }
            }
            return roomsFound;
        }
    }
}
