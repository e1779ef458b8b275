/*
 * Places duct-terminal or sprinkler family instances at the coordinate points of a virtual grid
 * that the user selects or is prompted for, then records them as groups. Each insertion method
 * gets the grid, its spatial host and a family symbol, and returns silently if any of them is
 * missing. It then computes the coordinates and creates a temporary floor at the diffuser
 * elevation for face-based placement. After placing instances, it stores group ids for both the
 * grid elements and the new instances in project info and binds the grid to the new group. The
 * temporary floor is deleted after the try block, because exceptions thrown inside it are caught
 * and shown in a dialog.
 */
using System;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
using Tallenex.Revit.LE.Extentions.InsertElements.Diffusers;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.HiddenGroup;
using Tallenex.Revit.LE.Extentions.InsertElements.Sprinklers;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    public class VGFamilyInstanceInsertionManager
    {
        /// <summary>
        /// Kept because the family-symbol prompt needs the command data, not just the document.
        /// </summary>
        ExternalCommandData _commandData;
        public VGFamilyInstanceInsertionManager(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }
        public void InsertToVirtualGrid(Document doc, bool groupInsertedElements, string formCaption)
        {
            // An element is pickable only if it passes both filters, so it must be a diffuser grid
            // element and also have a valid group id or group.
            var filter = new Tallenex.FENNOTOR.ElementUtils.SelectionFilter.LogicalAndSelectionFilter(new List<ISelectionFilter>
                {
                    new Diffusers.DiffuserVirtualGridElementSelectionFilter(),
                    new HiddenGroupElementSelectionFilter()
                });
            var vGrid = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc,filter);
            if (vGrid == null) return;

            // Passed later as the host to both the temporary-floor helper and the placement call.
            var floor = ElementInfoCS.GetSpatialElement(vGrid, false);
            if (floor == null) return;
            var insertMnager = new DiffuserInsertManager();
            var vGridMangaer = new VirtualGridManager(vGrid, insertMnager, floor, true);
            if (vGridMangaer.GridInfo == null) return;
            var lightingFixturesSymbol = SelectionUtils.PromptUserToSelectFamilySymbol(_commandData, BuiltInCategory.OST_DuctTerminal, formCaption);
            if (lightingFixturesSymbol == null) return;

            // Elevation is recalculated before GetCoords and CreteTmpFloor, which both read the
            // grid info.
            try
            {
                // A failure is ignored, so the coordinates use whatever elevation the grid info
                // already holds.
                vGridMangaer.RecalculateDiffuserElevation(vGrid.GetLocationPointPoint());
            }
            catch (Exception)
            {
            }

            var coords = vGridMangaer.GetCoords();
            // This gives face-based families a host face at the diffuser elevation. The
            // replace-with-floor flag is set only when a floor was actually created.
            Floor floorTmp = InsertMehods.CreteTmpFloor(floor, vGridMangaer.GridInfo.Diffuser_Elevation);
            // The insert manager must hold the temporary floor before PlaceOnCoords runs, so
            // placement can use it.
            insertMnager.TmpFloor = floorTmp;
            if (floorTmp != null) vGridMangaer.GridInfo.FaceBasedReplaceWithFloor = true;
            try
            {
                vGridMangaer.InsertManager = insertMnager;
                var insertedElements = SpecialGrid.PlaceOnCoords(insertMnager, doc, coords, lightingFixturesSymbol, floor, null);
                // Without grouping the placed terminals are left as they are, bound to no group.
                if (groupInsertedElements)
                {
                    // The binding links the new group to the grid's id as an object-to-placeholder
                    // pair. "--INVALID--" is the same sentinel that
                    // HiddenGroupElementSelectionFilter treats as having no group id.
                    var vgGroupBinder = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, vGridMangaer.VGridID);
                    string newGroupID = Guid.NewGuid().ToString();
                    insertedElements.MakeGroupXY(floor, "--INVALID--", vgGroupBinder, newGroupID, vGridMangaer);                    
                    // Persistence is initialised again before each SetGroupIds/Serialize pair. The
                    // grid's element ids are written first, then the inserted elements are written
                    // under the new group id.
                    var projInfoPersustence = GroupProjectInfoPersistence.Init(doc, true);
                    projInfoPersustence.SetGroupIds(vGridMangaer.VGridID, vGridMangaer.VgElements.ToElementIds());
                    projInfoPersustence.Serialize(false);


                    projInfoPersustence = GroupProjectInfoPersistence.Init(doc, true);
                    projInfoPersustence.SetGroupIds(newGroupID, insertedElements.ToElementIds());
                    projInfoPersustence.Serialize(false);
                    // Binding comes last, so the grid is linked only after both id sets have been
                    // serialized.
                    vGridMangaer.BindToGroup(newGroupID);
                }
            }
            catch (Exception ex) { TaskDialog.Show(formCaption, ex.Message); }
            // Runs after successful placement and after a caught placement failure alike.
            if(floorTmp !=null)
                floorTmp.DeleteElement();
        }
        public void InsertToVirtualGridSprinkler(Document doc, bool groupInsertedElements, string caption)
        {
            var vGrid = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc,new SprinklerMarkAndHiddenGroupSelectionFilter());
            if (vGrid == null) return;
            var floor = ElementInfoCS.GetSpatialElement(vGrid, false);
            if (floor == null) return;
            var insertMnager = new SprinklerInsertManager();
            var vGridMangaer = new VirtualGridManager(vGrid,insertMnager , floor, true);
            if (vGridMangaer.GridInfo == null) return;
            var lightingFixturesSymbol = SelectionUtils.PromptUserToSelectFamilySymbol(_commandData, BuiltInCategory.OST_Sprinklers, caption);
            if (lightingFixturesSymbol == null) return;
            
            try{
                // Only Z is replaced, with the grid's location Z; X and Y stay as they were. If
                // this throws, the origin is left unchanged.
                vGridMangaer.GridInfo.Origin = new XYZ(vGridMangaer.GridInfo.Origin.X, vGridMangaer.GridInfo.Origin.Y, vGrid.GetLocationPointPoint().Z);
            }
            catch (Exception) {  }
            var coords = vGridMangaer.GetCoords();
            Floor floorTmp = InsertMehods.CreteTmpFloor(floor, vGridMangaer.GridInfo.Diffuser_Elevation);
            insertMnager.TmpFloor = floorTmp;
            if (floorTmp != null)
                vGridMangaer.GridInfo.FaceBasedReplaceWithFloor = true;
            try
            {
                // The level is looked up from the grid's location elevation and passed to
                // placement. The diffuser path passes null here instead.
                var levelForPlacing = LevelUtil.GetLevelByElevation(vGrid.GetLocationPointPoint().Z, true, doc, false);
                var insertedElements = SpecialGrid.PlaceOnCoords(insertMnager, doc, coords, lightingFixturesSymbol, floor, levelForPlacing);
                var vgGroupBinder = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, vGridMangaer.VGridID);                
                string newGroupID = Guid.NewGuid().ToString();
                insertedElements.MakeGroupXY(floor, "--INVALID--", vgGroupBinder, newGroupID, vGridMangaer);
                var projInfoPersustence = GroupProjectInfoPersistence.Init(doc, true);
                projInfoPersustence.SetGroupIds(vGridMangaer.VGridID, vGridMangaer.VgElements.ToElementIds());
                projInfoPersustence.Serialize(false);

                projInfoPersustence = GroupProjectInfoPersistence.Init(doc, true);
                projInfoPersustence.SetGroupIds(newGroupID, insertedElements.ToElementIds());
                projInfoPersustence.Serialize(false);
                vGridMangaer.BindToGroup(newGroupID);
            }
            catch (Exception ex) { TaskDialog.Show(caption, ex.Message); }             
            if(floorTmp !=null)
                floorTmp.DeleteElement();
        }
    }
    
    /// <summary>
    /// Admits family instances that carry a usable group id or group name. Elements without a
    /// category and non-family-instance elements are rejected.
    /// </summary>
    public class HiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            if (element != null)
            {
                if (element.Category == null) return false;
                if (element is FamilyInstance)
                {
                    var fInstance = element as FamilyInstance;
                    if (fInstance != null)
                    {
                        try
                        {
                            // A group id other than "--INVALID--", or failing that a group other
                            // than "-INVALID_GROUP-", admits the element. If either call throws,
                            // the catch falls through to a rejection.
                            if (fInstance.GetGroupID() != "--INVALID--") return true;
                            if (fInstance.GetGroup() != "-INVALID_GROUP-") return true;
                        }
                        catch
                        {
                        }
                    }
                }
                return false;
            }
            return false;
        }

        public bool AllowReference(global::Autodesk.Revit.DB.Reference refer, global::Autodesk.Revit.DB.XYZ point)
        {
            // No references such as faces or edges are selectable, so only whole elements can be
            // picked.
            return false;
        }
    }
}
