/*
 * Reconciles the elements of a bound group with the virtual grid and moves them onto the grid's
 * coordinates. CheckBinding reads the grid points, collects the group's family instances in the
 * grid's space, and syncs them against the group ids stored in project info. It then updates the
 * surviving elements through RvtGroup and moves them to the points. It returns null when the group
 * has no elements or when an exception occurs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding;

namespace Tallenex.Revit.LE.Extentions.InsertElements
{
    public class DefaultBindingController: IVirtualGridBindingController
    {
        

        public List<InsertedElement> CheckBinding(IVirtualGridManager vgManger)
        {
            try
            {
                // Coordonates din grid virtual acum
                XYZ[,] coords = vgManger.GetCoords();

                // The group is looked up by the name held in the grid's binding.
                List<FamilyInstance> groupElements = Grouping.RvtGroup.GetGroupElements(vgManger.Space, vgManger.Binding.BindsToGroup);
                GroupProjectInfoPersistence gpip = GroupProjectInfoPersistence.Init(vgManger.Doc, true);


                //Obtin ID-urile stocate in ProjetIfo
                List<int> groupIds = gpip.GetGroupIds(vgManger.Binding.BindsToGroup);

                // sincronizez Elementele din grup cu ID-urile din ProjetIfo
                groupElements = SynchronizeBindedGroupElementsFromProjectInfo(groupElements, groupIds);


                List<InsertedElement> result = Grouping.RvtGroup.GetGroupElementsXY(groupElements);
                if (result.Count > 0)
                {
                    // The first member and its level are passed as the template for the update
                    // call, which receives the sample by reference.
                    FamilyInstance sample = result[0].Fi;
                    Level sampleLevel = sample.GetLevel();
                    result = Tallenex.Revit.LE.Extentions.InsertElements.Grouping.RvtGroup.UpdateGroupElementsXYAuto(vgManger.InsertManager, ref sample, result, vgManger.RealSubComponentCount, coords, vgManger.Doc, vgManger.VGridID, sampleLevel, false, true, true, vgManger, false);
                    PlacementGridUtilities.MoveXYElementsToPoints(result, coords);
                    return result;
                }
            }
            catch(Exception ex)
            {
                DebugUtilities.WriteLine("public void CheckBinding(GroupToGroupBinding groupToGroupBinding)", ex);
            }

            return null;
        }

        /// <summary>
        /// With null ids, the list is returned unchanged. Otherwise, members whose id is stored are
        /// kept and the others are deleted. Each stored id without a matching member is then
        /// deleted and removed from the caller's list. Example: members 101 and 102 with ids
        /// [102,103] keep 102, delete 101 and 103, and leave the ids as [102].
        /// </summary>
        private List<FamilyInstance> SynchronizeBindedGroupElementsFromProjectInfo(List<FamilyInstance> vgGroupElements, List<int> groupIds)
        {
            if (groupIds != null)
            {
                List<FamilyInstance> toBeReturned = new List<FamilyInstance>();
                // Ids and document are read before any member is deleted.
                List<int?> memberIds = vgGroupElements.Select(x => x?.Id.IntegerValue).ToList();
                // The document comes from the first member and is null when that member is null.
                Document doc = vgGroupElements.Count > 0 ? vgGroupElements[0]?.Document : null;
                foreach (FamilyInstance fi in vgGroupElements)
                {
                    if (fi != null)
                    {
                        if (groupIds.Any(x => (x == fi.Id.IntegerValue)))
                        { toBeReturned.Add(fi); continue; }
                    }

                    if (fi != null)
                        ElementInfoCS.DeleteElement(fi.Document, fi);
                }

                //asta ar trebui  sa sincronizeze, nu are rost sa pastreze un id, fara elemente in spate.
                //cum post raspunde la o cerere, fara sa se schimbe, trebuie sa se schimbe cand e scos de aici.
                if (vgGroupElements.Count > 0) 
                { 
                    // The loop runs backwards so that RemoveAt does not shift the indices still to
                    // be visited; it is skipped entirely when there are no members, which leaves
                    // the stored ids intact.
                    for (int i = groupIds.Count - 1; i >= 0; i--)
                    {
                        if (!memberIds.Any(x => x == groupIds[i]))
                        {
                            ElementId eid = new ElementId(groupIds[i]);
                            // An id of -1 is neither deleted nor removed from the list.
                            if (eid.IntegerValue != -1)
                            {
                                ElementInfoCS.DeleteElement(doc, eid);
                                groupIds.RemoveAt(i);
                            }
                        }
                    }
                }
                return toBeReturned;

            }
            return vgGroupElements;
        }
    }
}
