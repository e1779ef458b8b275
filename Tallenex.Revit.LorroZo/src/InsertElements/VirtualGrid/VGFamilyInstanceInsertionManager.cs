/*
 * Places duct-terminal or sprinkler family instances on the points of a virtual grid that the user
 * picks, inside the grid's spatial element. Both methods follow the same order: get the grid
 * instance from the selection or a prompt, resolve its spatial element, and build a
 * VirtualGridManager around a type-specific insert manager. They then prompt for a family symbol,
 * fix the grid's height, compute coordinates and create a temporary floor. Finally they place
 * instances, group them and persist group ids, bind the grid to the group, and delete the
 * temporary floor.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.SelectionFilter;
using Tallenex.Revit.LorroZo.InsertElements.Grouping;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Binding;
using Tallenex.Revit.LorroZo.InsertElements.Sprinklers;
using Tallenex.Revit.LorroZo.InsertElements.Diffusers;
using Tallenex.Revit.LorroZo.InsertElements.HiddenGroup;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.InsertElements.VirtualGrid
{
    public class VGFamilyInstanceInsertionManager
    {
        /// <summary>
        /// Kept only so the family-symbol prompt can be shown with the command's UI context.
        /// </summary>
        ExternalCommandData _commandData;

        public VGFamilyInstanceInsertionManager(ExternalCommandData commandData)
        {
            this._commandData = commandData;
        }

        /// <summary>
        /// Places diffusers, and groups them with the grid only when groupInsertedElements is true;
        /// formCaption titles both the symbol prompt and any error dialog.
        /// </summary>
        public void InsertToVirtualGrid(Document doc, bool groupInsertedElements, string formCaption)
        {
            List<ISelectionFilter> selectionFilters = new List<ISelectionFilter>();
            selectionFilters.Add(new DiffuserVirtualGridElementSelectionFilter() );
            selectionFilters.Add(new HiddenGroupElementSelectionFilter());
            // Both filters are handed to the LogicalAndSelectionFilter, which limits what may be
            // taken as the grid.
            LogicalAndSelectionFilter filter = new LogicalAndSelectionFilter(selectionFilters);
            FamilyInstance familyInstaceGrid = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, filter);

            // A null grid means nothing usable was picked, so the method ends without touching the
            // document.
            if (familyInstaceGrid == null) return;

            SpatialElement se = familyInstaceGrid.GetSpatialElement(false);

            // Without a spatial element there is no boundary for the temporary floor or for
            // placement.
            if (se == null) return;

            DiffuserInsertManager diffuserInsertManager = new DiffuserInsertManager();
            // The same diffuserInsertManager instance is given to the grid manager, receives the
            // temporary floor, and drives PlaceOnCoords, so state set on it is shared by all
            // three.
            VirtualGridManager vgm = new VirtualGridManager(familyInstaceGrid, diffuserInsertManager, se, true);

            if (vgm.GridInfo != null)
            {
                FamilySymbol familySymbol = SelectionUtils.PromptUserToSelectFamilySymbol(this._commandData, BuiltInCategory.OST_DuctTerminal, formCaption);
                
                if (familySymbol != null)
                {
                    try
                    {
                        // Recalculated before GetCoords so the coordinates use the grid instance's
                        // current location; if it throws, placement continues with the elevation
                        // already stored.
                        vgm.RecalculateDiffuserElevation(familyInstaceGrid.GetLocationPointPoint());
                    }
                    catch (Exception ex)
                    {
                        
                    }
                    Autodesk.Revit.DB.XYZ[,] locations = vgm.GetCoords();
                    // The floor is created at Diffuser_Elevation within the spatial element and
                    // handed to the insert manager before any placement.
                    Floor floor = InsertMehods.CreteTmpFloor(se, vgm.GridInfo.Diffuser_Elevation);
                    diffuserInsertManager.TmpFloor = floor;
                    if (floor != null)
                    {
                        // Set only when a temporary floor actually exists.
                        vgm.GridInfo.FaceBasedReplaceWithFloor = true;
                    }

                    try
                    {
                        vgm.InsertManager = diffuserInsertManager;
                        List<InsertedElement> inserted = SpecialGrid.PlaceOnCoords(diffuserInsertManager, doc, locations, familySymbol, se, null);
                        // When grouping is off, the placed diffusers are left bound to no group.
                        if (groupInsertedElements)
                        {
                            // The binding is keyed by the grid's own id.
                            GroupToGroupBinding gtgb = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, vgm.VGridID );
                            // A new GUID string identifies this batch of placed elements.
                            string groupId = Guid.NewGuid().ToString();
                            RvtGroup.MakeGroupXY(inserted, se, "--INVALID--", gtgb, groupId, vgm);
                            // The grid id is mapped to the grid's element ids and saved first;
                            // persistence is initialised again before the new group id is mapped
                            // to the placed elements and saved.
                            GroupProjectInfoPersistence persistence = GroupProjectInfoPersistence.Init(doc, true);
                            persistence.SetGroupIds(vgm.VGridID, InsertedElement.ToElementIds(vgm.VgElements));
                            persistence.Serialize(false);
                            persistence = GroupProjectInfoPersistence.Init(doc, true);
                            persistence.SetGroupIds(groupId, InsertedElement.ToElementIds(inserted));
                            persistence.Serialize(false);
                            // Binding happens only after both id sets are serialized.
                            vgm.BindToGroup(groupId);
                        }
                    }
                    catch (Exception ex)
                    {   
                        // An error is reported but does not skip the floor cleanup below.
                        TaskDialog.Show(formCaption, ex.Message);
                    }

                    if (floor != null)
                    {
                        // Removes the temporary floor on every path that created it, including
                        // after a caught error.
                        floor.DeleteElement();
                    }
                }
            }
        }

        /// <summary>
        /// Sprinkler variant with its own selection filter and category; it sets the grid origin's
        /// height directly and places on a level.
        /// </summary>
        public void InsertToVirtualGridSprinkler(Document doc, bool groupInsertedElements, string caption)
        {
            FamilyInstance familyInstaceGrid = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, new SprinklerMarkAndHiddenGroupSelectionFilter());

            if (familyInstaceGrid == null) return;

            SpatialElement se = familyInstaceGrid.GetSpatialElement(false);

            if (se == null) return;

            SprinklerInsertManager sprinklerInsertManager = new SprinklerInsertManager();
            VirtualGridManager vgm = new VirtualGridManager(familyInstaceGrid, sprinklerInsertManager, se, true);

            if (vgm.GridInfo != null)
            {
                FamilySymbol familySymbol = SelectionUtils.PromptUserToSelectFamilySymbol(this._commandData, BuiltInCategory.OST_Sprinklers, caption);

                if (familySymbol != null)
                {
                    try
                    {
                        // Keeps X and Y and takes Z from the grid instance, e.g. origin (10, 5, 0)
                        // with the instance at Z 9 becomes (10, 5, 9); a failure leaves the origin
                        // unchanged.
                        vgm.GridInfo.Origin = new XYZ(vgm.GridInfo.Origin.X, vgm.GridInfo.Origin.Y, familyInstaceGrid.GetLocationPointPoint().Z);
                    }
                    catch (Exception ex)
                    {
                        
                    }
                    Autodesk.Revit.DB.XYZ[,] locations = vgm.GetCoords();
                    // The temporary floor still uses Diffuser_Elevation, not the updated origin
                    // height.
                    Floor floor = InsertMehods.CreteTmpFloor(se, vgm.GridInfo.Diffuser_Elevation);
                    sprinklerInsertManager.TmpFloor = floor;
                    if (floor != null)
                    {
                        vgm.GridInfo.FaceBasedReplaceWithFloor = true;
                    }

                    try
                    {
                        // The level is found from the grid instance's height and passed to
                        // placement, whereas the diffuser path passes null.
                        Level level = LevelUtil.GetLevelByElevation(familyInstaceGrid.GetLocationPointPoint().Z, true, doc, false);
                        List<InsertedElement> inserted = SpecialGrid.PlaceOnCoords(sprinklerInsertManager, doc, locations, familySymbol, se, level);
                        GroupToGroupBinding gtgb = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, vgm.VGridID);
                        string groupId = Guid.NewGuid().ToString();
                        RvtGroup.MakeGroupXY(inserted, se, "--INVALID--", gtgb, groupId, vgm);
                        // Same two-step persistence as the diffuser path: grid elements first,
                        // then the placed sprinklers under the new group id.
                        GroupProjectInfoPersistence persistence = GroupProjectInfoPersistence.Init(doc, true);
                        persistence.SetGroupIds(vgm.VGridID, InsertedElement.ToElementIds(vgm.VgElements));
                        persistence.Serialize(false);
                        persistence = GroupProjectInfoPersistence.Init(doc, true);
                        persistence.SetGroupIds(groupId, InsertedElement.ToElementIds(inserted));
                        persistence.Serialize(false);
                        vgm.BindToGroup(groupId);
                    }
                    catch (Exception ex)
                    {
                        TaskDialog.Show(caption, ex.Message);
                    }

                    if (floor != null)
                    {
                        // Cleanup runs whether or not placement and grouping succeeded.
                        floor.DeleteElement();
                    }
                }
            }
        }
    }
}
