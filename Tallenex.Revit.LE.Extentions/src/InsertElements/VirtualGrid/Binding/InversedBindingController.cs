/*
 * Brings the elements of a bound group into line with a virtual grid. CheckBinding reads the
 * grid's coordinates and gets the group's family instances. It then trims them against the group
 * ids stored in project info, deleting from the document whatever does not match on either side.
 * Next it updates the remaining elements through RvtGroup and moves them onto the grid points. It
 * returns the updated list, or null when no element is left or a step throws.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.HiddenGroup;
using Tallenex.Revit.LE.Extentions.Utilities ;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding
{

    public class InversedBindingController : IVirtualGridBindingController
    {
        public List<InsertedElement> CheckBinding(IVirtualGridManager vgManger)
        {
            try
            {
                XYZ[,] parentCoords;
              
                parentCoords = vgManger.GetCoords();
                
                List<FamilyInstance> groupElements;
                groupElements = RvtGroup.GetGroupElementsVG(vgManger.Space, vgManger.Binding.BindsToGroup);
                
                GroupProjectInfoPersistence persistence;
                // Init receives the document and true; the ids it yields for the bound group
                // decide which instances survive the synchronizing step below.
                persistence = GroupProjectInfoPersistence.Init(vgManger.Doc, true);
                
                List<int> groupIds = persistence.GetGroupIds(vgManger.Binding.BindsToGroup);
                groupElements = SynchronizeBindedGroupElementsFromProjectInfo(groupElements, groupIds);
                List<InsertedElement> groupElementsXY;
                // GetGroupElementsXY turns the surviving instances into InsertedElement entries;
                // an empty result skips all updating, and the method returns null.
                groupElementsXY = vgManger.GetGroupElementsXY(groupElements) ;

                if (groupElementsXY.Count > 0)
                {
                    FamilyInstance firstElementInBindedGroup ;
                    firstElementInBindedGroup = groupElementsXY[0].Fi ;
                    
                    Level level;
                    // The first entry supplies both the reference instance and the level passed to
                    // the update.
                    level = ElementInfoCS.GetLevel(firstElementInBindedGroup);
                    
                    // Passes false for ungroupElements, createHiddenGroup and diffusers; the
                    // returned list replaces the old one, so the move and refresh below work on
                    // the updated entries.
                    groupElementsXY = RvtGroup.UpdateGroupElementsXYAuto(vgManger.InsertManager,
                                                                               ref firstElementInBindedGroup,  // должен обновиться в ссылающемся групповом елементе
                                                                               groupElementsXY,
                                                                               vgManger.RealSubComponentCount,
                                                                               parentCoords,
                                                                               vgManger.Doc,
                                                                               vgManger.VGridID,
                                                                               level , 
                                                                               ungroupElements  : false,
                                                                               createHiddenGroup  : false,
                                                                               diffusers : false,                                                                               
                                                                               vgManager: vgManger);

                    // The coordinates were read by GetCoords before the update, so elements go to
                    // the grid points as they were at the start of this call.
                    PlacementGridUtilities.MoveXYElementsToPoints(groupElementsXY, parentCoords);
                    // A failure of the second refresh is swallowed, so the moved list is still
                    // returned.
                    try
                    {
                        InsertMehods.UpdateRefreshBeforModifying (vgManger.Doc,  groupElementsXY[0].Fi) ; // делаем повторное обновление - это нужно потому что при первом обновлении, при обновлении самого элемента бинд-группы, виртуальная сетка ушла в 0,0 , и не учла его габарит, что привело к смещению
                    }
                    catch
                    {
                        
                    }
                    return groupElementsXY;
                }

            }
            catch ( Exception e)
            {
                DebugUtilities.WriteLine ( "public void CheckBinding(GroupToGroupBinding groupToGroupBinding)"  ,e);
            }
            return null;
        }

        /// <summary>
        /// Keeps only instances whose id is in groupIds and deletes the rest from the document,
        /// then deletes stored ids that have no surviving instance and removes them from groupIds,
        /// which changes the caller's list. Example: instances 10, 11 and 12 with ids [10, 12, 13]
        /// give result [10, 12]; elements 11 and 13 are deleted and ids become [10, 12]. A null
        /// groupIds returns the input untouched.
        /// </summary>
        private List<FamilyInstance> SynchronizeBindedGroupElementsFromProjectInfo(List< FamilyInstance> vgGroupElements , List<int> groupIds  )
        {
           

            if (groupIds != null )
            {

                List<FamilyInstance> result = new List<FamilyInstance>() ;
                Document doc = null;
                foreach ( FamilyInstance fi in vgGroupElements)
                {
                    if ( fi != null)
                    {
                        // The document comes from the first non-null instance and is used later to
                        // delete ids that have no instance.
                        if (doc == null) doc = fi.Document;
                        if (   groupIds.Any( x => x ==  fi.Id.IntegerValue))
                        {
                            result.Add(fi);
                        }
                        else
                        {
                            ElementInfoCS.DeleteElement(fi.Document, fi);
                        }                        
                    }
                }

                // important for reverse processing  
                if (vgGroupElements.Count > 0)
                {
                    // Walking from the end lets RemoveAt drop an entry without shifting the
                    // indices still to be visited.
                    for (int i = groupIds.Count -1; i >= 0; i--)
                    {
                        if (! result.Any(x => x != null && x.Id.IntegerValue == groupIds[i]))
                        {
                            ElementId eId = new ElementId(groupIds[i]);
                            // -1 is Revit's invalid element id, so such an entry is neither
                            // deleted nor removed from the list.
                            if (eId.IntegerValue != -1)
                            {
                                ElementInfoCS.DeleteElement(doc, eId);
                                groupIds.RemoveAt(i); 
                            }

                        }
                    }
                }
                return result; 
            }

            return vgGroupElements ;
        }



       
    }
}
