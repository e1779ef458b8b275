using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.InsertElements.Grouping;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LorroZo.InsertElements.HiddenGroup;

namespace Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Binding
{
    /// <summary>
    /// Keeps a virtual grid's placed elements in line with the group it is bound to, and puts them
    /// back on the grid's own coordinates.
    /// </summary>
    public class InversedBindingController : IVirtualGridBindingController
    {
        /// <summary>
        /// Returns the updated elements, or null when the group has no elements left or any step
        /// throws.
        /// </summary>
        public List<InsertedElement> CheckBinding(IVirtualGridManager vgManger)
        {
            try
            {

                // We need original cooords for restore elements placements.
                var originalCoords = vgManger.GetCoords();

                // Elements on the grid and in the bound group; the project info ids below decide
                // which of them are kept.
                List<FamilyInstance> groupElements =
                    RvtGroup.GetGroupElementsVG(vgManger.Space, vgManger.Binding.BindsToGroup);

                GroupProjectInfoPersistence groupProjectInfoPersistence =
                    GroupProjectInfoPersistence.Init(vgManger.Doc, true);

                List<int> groupIds =
                    groupProjectInfoPersistence.GetGroupIds(vgManger.Binding.BindsToGroup);

                // Sometimes (when undo for example) we have situation which internal ids from project info for group is erased from project info, but actually still exists.
                // We need check this problem and resolve it.
                groupElements = SynchronizeBindedGroupElementsFromProjectInfo(groupElements, groupIds);

                // Elements are resolved after the sync, so ones just deleted are not passed on.
                List<InsertedElement> elements = vgManger.GetGroupElementsXY(groupElements);               

                if (elements.Count > 0)
                {
                    FamilyInstance fi = elements[0].Fi;
                    Level level = ElementInfoCS.GetLevel(fi);
                    // The first element's instance and level drive the update for the whole list.
                    elements = RvtGroup.UpdateGroupElementsXYAuto(
                        vgManger.InsertManager, 
                        ref fi,
                        elements, 
                        vgManger.RealSubComponentCount,
                        originalCoords, 
                        vgManger.Doc,
                        vgManger.VGridID, 
                        level, 
                        false, 
                        false, 
                        false,
                        vgManger,
                        true
                        );


                    // put elements on exact XY coords.
                    PlacementGridUtilities.MoveXYElementsToPoints(elements, originalCoords);


                    // Refresh group for remove artefacts from display.
                    try
                    {
                        // A failed refresh is ignored, since the elements have already been
                        // placed.
                        InsertMehods.UpdateRefreshBeforModifying(vgManger.Doc, elements[0].Fi, false);
                    }
                    catch
                    {
                    }


                    return elements;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("public void CheckBinding(GroupToGroupBinding groupToGroupBinding)", ex);
            }

            return null;
        }

        /// <summary>
        /// Deletes elements whose ids are not stored in project info, then drops stored ids whose
        /// elements no longer exist. With null ids, nothing is deleted and the list is returned
        /// unchanged.
        /// </summary>
        private List<FamilyInstance> SynchronizeBindedGroupElementsFromProjectInfo(List<FamilyInstance> vgGroupElements, List<int> groupIds)
        {
            if (groupIds != null)
            {
                List<FamilyInstance> list = new List<FamilyInstance>();

                // If element not contains in project info it delete also. It handling situation after Undo for example.
                foreach (FamilyInstance fi in vgGroupElements)
                {
                    // Null entries are neither kept nor deleted.
                    if (fi != null && groupIds.Any(x => x == fi.Id.IntegerValue))
                    {
                        list.Add(fi);
                    }
                    else if (fi != null)
                    {
                        ElementInfoCS.DeleteElement(fi.Document, fi);
                    }
                }


                // If element remove from VG group we need remove it from Project Info.
                if (vgGroupElements.Count > 0)
                {
                    // Walks backwards so that RemoveAt does not shift the indices still to be
                    // visited.
                    for (int i = groupIds.Count - 1; i >= 0; i--)
                    {
                        if (!vgGroupElements.Any(x => x != null && x.Id.IntegerValue == groupIds[i]))
                        {
                            // This element was removed from group and also must be removed from project info.
                            ElementId el = new ElementId(groupIds[i]);
                            // An id of -1 is never deleted or removed from the list.
                            if (el.IntegerValue != -1)
                            {
                                // The document comes from the first element, which is why this
                                // pass runs only when the list is not empty.
                                ElementInfoCS.DeleteElement(vgGroupElements[0].Document, el);

                                groupIds.RemoveAt(i);
                            }
                        }
                    }
                }

                return list;
            }
            return vgGroupElements;
        }
    }
}
