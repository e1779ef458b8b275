/*
 * Revit commands that place a grid of family instances inside a room or space and manage them
 * afterwards as one hidden group. An insert command first finds the spatial element, checks that
 * it has bounds, gets a host wall by selection or by a picked point, and asks for a family type. A
 * VirtualGrid then works out the bounding rectangle, the elevation and the placement coordinates,
 * and SpecialGrid.PlaceOnCoords creates the instances. The instances are tagged with a new group
 * id, that id and its element ids are saved through GroupProjectInfoPersistence, and a
 * VirtualGridManager built on the first instance opens the parameters form. The manage, select and
 * update commands find existing group members with HiddenGroupElementSelectionFilter and refresh
 * them first with UpdateRefreshBeforModifying. Where a family is hosted on a face, a temporary
 * floor hidden in the active view can stand in for the host.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Lighting;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.InsertElements;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.InsertElements.Grouping;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Schemas;
using Tallenex.Revit.LorroZo.Forms;
using Tallenex.Revit.LorroZo.Common.SelectionFilter;

using Tallenex.Gui.Forms;

using Tallenex.Revit.LorroZo.BID.WallJoins;
using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;

using RBS = Autodesk.Revit.DB.BuiltInParameter;
using CategorySelectionFilter = Tallenex.Revit.LorroZo.Common.SelectionFilter.ElementCategoryFilter;
using InstanceSelectionFilter = Tallenex.Revit.LorroZo.Common.SelectionFilter.FamilyInstanceFilter;

using System.Windows.Forms;

using Tallenex.Revit.LorroZo.MEP.Utilities;

namespace Tallenex.Revit.LorroZo.InsertElements.HiddenGroup
{
    public static class InsertMehods
    {

        /// <summary>
        /// Shared by every caller of this static class and set only by SetPrefix. Until SetPrefix
        /// runs, both fields are null, so LoadUnloadedFamilies matches no family and loads from
        /// libraryPath with nothing appended.
        /// </summary>
        public static string OriginFamilyName;
        public static string OriginFileName;


        /// <summary>
        /// Chooses the prefix from the document's display unit system. A metric document gives
        /// "M_Planning_Origin" and "M_Planning_Origin.rfa", and an imperial one gives
        /// "I_Planning_Origin". If neither case matches, the prefix stays empty. Call this before
        /// LoadUnloadedFamilies so both names fit the active document.
        /// </summary>
        public static void SetPrefix(Autodesk.Revit.DB.Document doc)
        {
            string prefix = "";
            switch (doc.DisplayUnitSystem)
            {
                case DisplayUnit.METRIC:
                    prefix = "M_";
                    break;
                case DisplayUnit.IMPERIAL:
                    prefix = "I_";
                    break;
            }
            OriginFamilyName = prefix + "Planning_Origin";
            OriginFileName = prefix + "Planning_Origin.rfa";
        }


        /// <summary>
        /// Checks the project for a usable origin family and loads the family file only when there
        /// is none. A family counts as loaded when its name equals OriginFamilyName, it is not an
        /// in-place family, and IsValidOriginFamily accepts it. Several matches change nothing,
        /// because the flag is only ever set to true. Any exception is written to the debug output
        /// and swallowed, so the caller gets no sign that loading failed.
        /// </summary>
        public static void LoadUnloadedFamilies(ExternalCommandData commandData, string libraryPath)
        {
            try
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;
                FilteredElementCollector fCollector = new FilteredElementCollector(doc);
                List<Element> list = fCollector.OfClass(typeof(Family)).ToList();

                bool hasFamilyLoaded = false;

                foreach (Element e in list)
                {
                    if (e != null && e.Name == OriginFamilyName)
                    {
                        // Returns -1 when the parameter cannot be read. Only an exact 0 (not
                        // in-place) goes on to the more costly family check, so a family without
                        // this parameter is treated as absent.
                        int famIsInPlace = e.GetParameterValueAsInteger(RBS.FAMILY_ALWAYS_IN_PLACE, -1);
                        if (famIsInPlace == 0)
                        {
                            // IsValidOriginFamily opens the family for editing, so it is called
                            // last and only for families that passed the cheaper name and in-place
                            // tests.
                            if (e is Family && IsValidOriginFamily(e as Family))
                            {
                                hasFamilyLoaded = true;
                            }
                        }
                    }
                }

                string famPath = LibraryUtilities.GetLibraryPath(doc, libraryPath);
                famPath = libraryPath;
                bool overWrite = false;
                FamilyLoaderUtilities.LoadFamilyResult famResult = FamilyLoaderUtilities.LoadFamilyResult.Unknown;
                if (!hasFamilyLoaded) 
                {
                    // The file path is plain string concatenation with no separator added, so
                    // libraryPath must already end in a directory separator. overWrite is false,
                    // so a family already in the project is not replaced.
                    FamilyLoaderUtilities.LoadFamilyOverwriteExisting(commandData.Application, famPath + OriginFileName, overWrite, ref famResult);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(ex);
            }
        }

        /// <summary>
        /// Interactive command that fills the room or space around the current view or selection
        /// with instances of a chosen family type. It returns Cancelled only when no spatial
        /// element or boundary is found. If the user dismisses the wall or type prompt, it returns
        /// Succeeded having done nothing. When instances are placed and the manager has grid info,
        /// the result of the parameters form is returned. The formCaption argument is not passed
        /// on; the form gets an empty caption.
        /// </summary>
        public static Autodesk.Revit.UI.Result InsertHiddenGroup(ExternalCommandData commandData, string libraryPath, string formCaption = "")
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // Refreshes the static origin names for this document's unit system before any other
            // step runs.
            SetPrefix(doc);
            SpatialElement spatialElement = null;
            // When no element in a space is found, the whole body is skipped and the command
            // reports Succeeded.
            Element space = SelectionUtils.GetElementInSpace(commandData.Application.ActiveUIDocument);
            if (space != null)
            {
                spatialElement = space.GetSpatialElement(false);
                if (spatialElement == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Information);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }

                // A spatial element without bounds cannot give the grid a rectangle, so the
                // command stops here with a message.
                if (!SpatialElementUtilities.SpatialElementHasBounds(spatialElement))
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGNoSpaceBoundary"), MessageBoxIcon.Information);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }

                // The wall prompt allows only wall-category elements. If it yields nothing,
                // PickWallByPoint is tried at the height of the spatial element's location point.
                Wall host = SelectionUtils.PromptUserToSelectInModel(commandData, ObjectType.Element, new CategorySelectionFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWall"), true) as Wall;

                if (host == null)
                {
                    host = VGSelectionUtilities.PickWallByPoint(commandData.Application.ActiveUIDocument, spatialElement.GetLocationPointPoint().Z, "");
                }

                if (host != null)
                {
                    commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                    List<int> famCategories = new List<int>();
                    HashSet<ElementId> elType = new HashSet<ElementId>();
                    // FillCategories fills elType with candidate type ids.
                    // FilterOutByFamilyHostingBehaviour, with its default arguments, narrows them
                    // before the type prompt opens.
                    CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref elType, null, famCategories);
                    FamilySymbol ss = SelectionUtils.PromptToSelectFamilySymbol(commandData, "Select Family Type", SelectionUtils.FilterOutByFamilyHostingBehaviour(elType, doc));
                    if (ss != null)
                    {
                        // The order follows the data. The bounding rectangle is written into
                        // gridInfo, the grid takes that info, and the elevation is worked out from
                        // gridInfo.Origin. The elevation is then copied back so the saved group
                        // info and the temporary floor use the same value.
                        VirtualGrid.VirtualGrid newVG = new VirtualGrid.VirtualGrid(doc, spatialElement, host, ss);

                        VirtualGridInfo gridInfo = new VirtualGridInfo(host, false);

                        newVG.CalculateBoundingRectangle(doc, gridInfo);

                        newVG.SetInfo(gridInfo);

                        newVG.RecalculateDiffuserElevation(gridInfo.Origin);
                        gridInfo.Diffuser_Elevation = newVG.Diffuser_Elevation;
                        // May return null, because CreteTmpFloor swallows its own errors. Later
                        // steps check for null before using the floor.
                        Floor tmpFloor = CreteTmpFloor(spatialElement, gridInfo.Diffuser_Elevation);

                        XYZ[,] coords = newVG.CalculateCoordinates(true);

                        DiffuserInsertManager insManager = new DiffuserInsertManager();
                        // The insert manager holds the temporary floor so the placement step can
                        // reach it. When the parameters form is shown, the method returns while
                        // this reference is still held.
                        insManager.TmpFloor = tmpFloor;
                        Level level = null;
                        Level spatialLevel = spatialElement.GetLevel();
                        if (spatialLevel != null)
                        {
                            // The level is looked up by absolute height, which is the spatial
                            // element's level elevation plus the diffuser elevation. For example,
                            // a level at 10 ft plus an elevation of 9 ft looks up a level at 19
                            // ft. If the spatial element has no level, level stays null and is
                            // passed to placement as null.
                            level = LevelUtil.GetLevelByElevation(spatialLevel.Elevation + newVG.Diffuser_Elevation, true, doc, false);
                        }
                        List<InsertedElement> insertedElements = SpecialGrid.PlaceOnCoords(insManager, doc, coords, ss, spatialElement, level);

                        if (insertedElements.Count > 0)
                        {
                            // A fresh GUID string joins the tagged subcomponents and the saved
                            // record, so both must receive this same value.
                            string groupId = Guid.NewGuid().ToString();
                            // The instances are tagged as group subcomponents first. The group id
                            // and element ids are then recorded in project info, and Serialize
                            // writes that record to the document.
                            RvtGroup.MakeGroupSubcomponents(insertedElements, groupId, gridInfo, spatialElement, null, new LockedGroupExtendInfo());
                            GroupProjectInfoPersistence gp = GroupProjectInfoPersistence.Init(doc, true);
                            gp.SetGroupIds(groupId, InsertedElement.ToElementIds(insertedElements));
                            gp.Serialize(false);

                            #region showchange parameter form
                            // The first placed instance stands for the whole group when the
                            // manager is built. If it has no FamilyInstance or no grid info, no
                            // form is shown and the code goes on to delete the temporary floor.
                            if (insertedElements[0].Fi != null)
                            {
                                VirtualGridManager gManager = new VirtualGridManager(insertedElements[0].Fi, insManager, spatialElement, true);
                                if (gManager.GridInfo != null)
                                {
                                    if (tmpFloor != null)
                                    {
                                        // Records that a temporary floor stood in for the host
                                        // face. ManageHiddenGroup reads this flag and creates a
                                        // new temporary floor when the group is edited later.
                                        gManager.GridInfo.FaceBasedReplaceWithFloor = true;
                                    }

                                    try
                                    {
                                        // The elevation is worked out again from where the first
                                        // instance actually landed. A failure is ignored so that
                                        // the form still opens.
                                        gManager.RecalculateDiffuserElevation(insertedElements[0].Fi.GetLocationPointPoint());
                                    }
                                    catch { }

                                    return gManager.ShowChangeParametersForm("");
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            // Nothing was placed, so the message depends on the hosting behaviour
                            // of the chosen type. A ceiling-hosted type shows the no-ceiling
                            // message, and a wall-hosted type shows a fixed text. Any behaviour
                            // not listed shows nothing.
                            switch (ss.GetFamilyHostingBehavior())
                            {
                                case FamilyHostingBehavior.None:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Warning);
                                    break;
                                case FamilyHostingBehavior.Wall:
                                    MessageBoxUtilities.ShowMessage1("Can't insert wall based elements with this tool.", MessageBoxIcon.Warning);
                                    break;
                                case FamilyHostingBehavior.Floor:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoFloorFound"), MessageBoxIcon.Warning);
                                    break;
                                case FamilyHostingBehavior.Ceiling:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoCeilingFound"), MessageBoxIcon.Warning);
                                    break;
                                case FamilyHostingBehavior.Roof:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoRoofFound"), MessageBoxIcon.Warning);
                                    break;
                                case FamilyHostingBehavior.Face:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Warning);
                                    break;
                            }
                        }

                        // Reached on every path that shows no form, whether placement succeeded or
                        // not, so the hidden temporary floor does not stay in the model.
                        if (tmpFloor != null)
                        {
                            tmpFloor.DeleteElement();
                        }
                    }
                }
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Creates a floor for the spatial element at the given elevation and hides it in the
        /// active view, all inside one GlobalTransaction. Any exception is swallowed and skips the
        /// commit. The method then returns whatever f held at that point, which is null if
        /// CreateFloors itself threw.
        /// </summary>
        public static Floor CreteTmpFloor(SpatialElement spatialElement, double elevation)
        {
            Floor f = null;
            try
            {
                GlobalTransaction.StartTransaction();

                f = SpecialGrid.CreateFloors(spatialElement, elevation);
                if (f != null)
                {
                    // HideElements rejects elements that cannot be hidden in the view, so both
                    // checks come first. A floor already hidden is left alone.
                    if (!f.IsHidden(f.Document.ActiveView))
                    {
                        if (f.CanBeHidden(f.Document.ActiveView))
                        {
                            View av = f.Document.ActiveView;
                            List<ElementId> idList = new List<ElementId>();
                            idList.Add(f.Id);
                            av.HideElements(idList);
                        }
                    }
                }
                GlobalTransaction.CommitTransaction();
            }
            catch
            {
            }
            return f;
        }

        /// <summary>
        /// Opens the parameters form for an existing hidden group, using the selected group element
        /// or one picked at a prompt. The element is refreshed and the view regenerated before
        /// anything is read from it. It returns Cancelled when no element is chosen, the spatial
        /// element has no bounds, or no spatial element is found. If the manager has no grid info,
        /// it returns Succeeded without showing a form.
        /// </summary>
        public static Autodesk.Revit.UI.Result ManageHiddenGroup(ExternalCommandData commandData, string formCaption = "")
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            FamilyInstance groupElement = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(doc, new HiddenGroupElementSelectionFilter());
            if (groupElement == null) return Autodesk.Revit.UI.Result.Cancelled;

            // The refresh may return a different instance than the one selected, so the variable
            // is replaced and later steps use only the returned instance.
            groupElement = UpdateRefreshBeforModifying(commandData.Application.ActiveUIDocument.Document, groupElement, true);

            DocumentManager.RegenerateWithRefreshActiveView(commandData.Application.ActiveUIDocument.Document);
            // Reading the category id is only a probe. A null element, or one without a category,
            // throws here, and the command then ends quietly with Succeeded.
            try
            {
                int categoryId = groupElement.Category.Id.IntegerValue;
            }
            catch
            {
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            SpatialElement se = groupElement.GetSpatialElement(false);
            if (se != null)
            {
                if (!SpatialElementUtilities.SpatialElementHasBounds(se))
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGmodifyNoBoundry"), MessageBoxIcon.Information);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }


                // A new insert manager is created for this session. The manager reads the group's
                // stored grid info from the existing element.
                VirtualGrid.DiffuserInsertManager insManager = new VirtualGrid.DiffuserInsertManager();
                VirtualGrid.VirtualGridManager gm = new VirtualGrid.VirtualGridManager(groupElement, insManager, se, true);

                if (gm.GridInfo != null)
                {
                    try
                    {
                        gm.RecalculateDiffuserElevation(groupElement.GetLocationPointPoint());
                        // If the group was created with a floor standing in for its host face, a
                        // new temporary floor is made at the stored elevation and handed to the
                        // manager. Failures in this block are swallowed so the form still opens.
                        if (gm.GridInfo.FaceBasedReplaceWithFloor)
                        {
                            Floor tmpFloor = CreteTmpFloor(se, gm.GridInfo.Diffuser_Elevation);
                            gm.InsertManager.TmpFloor = tmpFloor;
                        }
                    }
                    catch { }

                    // Only this command passes formCaption through to the form; the insert
                    // commands pass an empty caption.
                    return gm.ShowChangeParametersForm(formCaption);
                }
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Warning);
            return Autodesk.Revit.UI.Result.Cancelled;
        }

        /// <summary>
        /// Brings a group element up to date before it is edited and returns the instance that
        /// callers should use from then on, which may not be the one passed in. It first
        /// initialises a manager with the instance and then asks that same manager to refresh the
        /// grid if its space has changed. A null input is returned unchanged. If any step throws,
        /// the exception is swallowed and the original instance is returned.
        /// </summary>
        public static FamilyInstance UpdateRefreshBeforModifying(Document doc, FamilyInstance fi, bool checkBinding = true)
        {
            try
            {
                if (fi != null)
                {
                    VirtualGridManager gm = new VirtualGridManager(false);
                    gm.InintAndUpdateRefreshBeforeModifying(doc, fi);
                    fi = gm.RefreshVGridIfSpaceChanged(doc, gm, checkBinding);
                }
            }
            catch
            {
            }

            return fi;
        }

        /// <summary>
        /// Reads the string field "SpaceInfo" from the element's VGridSchema entity. It returns an
        /// empty string when the instance is null, the schema is missing, the element has no valid
        /// entity for the schema, or the read throws.
        /// </summary>
        public static string GetOriginalSpaceUID(FamilyInstance fi)
        {
            string spaceId = "";
            try
            {

                if (fi != null)
                {
                    Schema schema = VGridSchema.GetSchema();
                    if (schema != null)
                    {
                        // GetEntity gives an invalid entity, not null, when the element holds no
                        // data for the schema, so IsValid is the check that matters here.
                        Entity entity = fi.GetEntity(schema);
                        if (entity != null && entity.IsValid())
                        {
                            spaceId = entity.Get<string>("SpaceInfo");
                        }
                    }
                }
            }
            catch { }
            return spaceId;
        }

        /// <summary>
        /// Does the same as GetOriginalSpaceUID, but reads the "SpaceInfo" field through
        /// GroupingSchema. It also returns an empty string in the same failure cases.
        /// </summary>
        public static string GetOriginalSpaceUID2(FamilyInstance fi)
        {
            string spaceId = "";
            try
            {

                if (fi != null)
                {
                    Schema schema = GroupingSchema.GetSchema();
                    if (schema != null)
                    {
                        Entity entity = fi.GetEntity(schema);
                        if (entity != null && entity.IsValid())
                        {
                            spaceId = entity.Get<string>("SpaceInfo");
                        }
                    }
                }
            }
            catch { }
            return spaceId;
        }

        /// <summary>
        /// Turns stored integer element ids into group member instances. Only elements that the
        /// hidden-group filter accepts and that are FamilyInstance objects are kept. A null
        /// document or an empty id list gives an empty list. Any exception ends the loop and
        /// returns the instances found up to that point.
        /// </summary>
        public static List<FamilyInstance> GetGroupElements(Document _doc, List<int> groupIds)
        {
            List<FamilyInstance> returnList = new List<FamilyInstance>();
            try
            {
                if (_doc != null && groupIds != null && groupIds.Count > 0)
                {
                    ISelectionFilter elementFilter = new HiddenGroupElementSelectionFilter();
                    
                    foreach (int id in groupIds)
                    {
                        // A deleted id gives null here, and the filter receives it as is. If the
                        // filter throws on it, the catch below ends the scan.
                        Element tmp = _doc.GetElement(id);
                        if (elementFilter.AllowElement(tmp))
                        {
                            FamilyInstance fi = tmp as FamilyInstance;
                            if (fi != null)
                            {
                                returnList.Add(fi);
                            }
                        }
                    }
                }
            }
            catch {}
            return returnList;
        }

        /// <summary>
        /// Selects every hidden-group element of the same group and category in the spatial element
        /// of one chosen group element. If nothing is chosen, it returns Succeeded with the
        /// selection untouched. Otherwise the current selection is cleared before the search. If no
        /// spatial element is found, the selection stays empty and the command returns Cancelled.
        /// </summary>
        public static Autodesk.Revit.UI.Result SelectHddenGroupElementsInSpatialElementsSameGroup(ExternalCommandData commandData)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            ISelectionFilter elementFilter = new HiddenGroupElementSelectionFilter();
            FamilyInstance e = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(doc, elementFilter);
            List<FamilyInstance> fis = new List<FamilyInstance>();
            if(e != null){fis.Add(e);}
            if (fis.Count > 0)
            {
                List<FamilyInstance> diff = new List<FamilyInstance>();
                // Maps each chosen instance to the UniqueId of its spatial element and drops
                // repeats. Instances that have no spatial element are skipped.
                var result =
  (from ta in fis
  let roomEl = ta.GetSpatialElement(false)
  where roomEl != null
  let uid = roomEl.UniqueId
  select uid).Distinct();
                List<SpatialElement> spatialElements = new List<SpatialElement>();
                foreach (string uid in result)
                {
                    // The spatial elements are fetched again by UniqueId, and any lookup that does
                    // not give a SpatialElement is dropped.
                    SpatialElement see = ElementInfoCS.GetElement(doc, uid) as SpatialElement;
                    if (see != null)
                    {
                        spatialElements.Add(see);
                    }
                }
                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                if (spatialElements.Count > 0)
                {
                    // Limits the search to the groups of the chosen element and to its category.
                    // The companion command below passes no group ids.
                    List<string> groupID = RvtGroup.GetUniqueGroupsFromElements(fis);
                    List<FamilyInstance> result1 = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements(spatialElements, groupID, new List<int> { fis[0].Category.Id.IntegerValue }, elementFilter);
                    SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, result1, true);
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Multi-pick form of the command above. The chosen family instances can belong to any
        /// groups. The search covers all their spatial elements, limited only to the categories of
        /// the picked instances. The same instance filter is used for the prompt and for the
        /// search.
        /// </summary>
        public static Autodesk.Revit.UI.Result SelectHddenGroupElementsInSpatialElements(ExternalCommandData commandData)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            ISelectionFilter selectionFilter = new InstanceSelectionFilter();
            List<FamilyInstance> fis = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPromptMulti(doc, selectionFilter);
            if (fis.Count > 0)
            {
                List<FamilyInstance> diff = new List<FamilyInstance>();
                var result =
  (from ta in fis
  let roomEl = ta.GetSpatialElement(false)
  where roomEl != null
  let uid = roomEl.UniqueId
  select uid).Distinct();
                List<SpatialElement> spatialElements = new List<SpatialElement>();

                foreach (string uid in result)
                {
                    SpatialElement see = ElementInfoCS.GetElement(doc, uid) as SpatialElement;
                    if (see != null)
                    {
                        spatialElements.Add(see);
                    }
                }
                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                if (spatialElements.Count > 0)
                {
                    // Category ids are collected without repeats. For example, two lighting
                    // fixtures and one air terminal give two category ids. Null group ids are
                    // passed where the same-group command passes the picked group's ids.
                    List<FamilyInstance> result1 = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements(spatialElements, null, fis.Where(p => p != null).Select(p => p.Category.Id.IntegerValue).Distinct().ToList(), selectionFilter);
                    SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, result1, true);
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }



        /// <summary>
        /// Wall-based form of InsertHiddenGroup. The point clicked on the wall is kept to decide
        /// which wall end the grid starts from, and the grid info, the grid and the insert manager
        /// are all flagged as wall-based. No temporary floor is used. If placement yields nothing,
        /// it returns Cancelled. Exceptions are swallowed and the command returns Succeeded.
        /// </summary>
        public static Autodesk.Revit.UI.Result InsertVirtualGroupOnWall(ExternalCommandData commandData, string formCaption)
        {
            try
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;
                SpatialElement spatialElement = null;
                XYZ pickedPoint = null;
                Element space = SelectionUtils.GetElementInSpace(commandData.Application.ActiveUIDocument);
                if (space != null)
                {
                    spatialElement = space.GetSpatialElement(false);
                    if (spatialElement == null)
                    {
                        MessageBoxUtilities.ShowMessage1( Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Information);
                        return Autodesk.Revit.UI.Result.Cancelled;
                    }

                    if (!SpatialElementUtilities.SpatialElementHasBounds(spatialElement))
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGNoSpaceBoundary"), MessageBoxIcon.Information);
                        return Autodesk.Revit.UI.Result.Cancelled;
                    }



                    pickedPoint = null;
                    // This prompt overload also returns the clicked point through pickedPoint. The
                    // fallback pick by point fills the same variable, so both ways of choosing a
                    // wall give a point for the wall end.
                    Wall host = SelectionUtils.PromptUserToSelectInModel(commandData, ObjectType.Element,
                          new CategorySelectionFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWall"), out pickedPoint, true) as Wall;
                    if (host == null)
                    {
                        host = VGSelectionUtilities.PickWallByPoint(commandData.Application.ActiveUIDocument, spatialElement.GetLocationPointPoint().Z, out pickedPoint, "");
                    }
                    if (host != null)
                    {
                        commandData.Application.ActiveUIDocument.Selection.Elements.Clear();

                        List<int> famCategories = new List<int>();
                        HashSet<ElementId> elType = new HashSet<ElementId>();
                        HashSet<BuiltInCategory> bIcats = new HashSet<BuiltInCategory>();
                        CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref elType, bIcats, famCategories);
                        // Wall, Face and None are passed as the hosting behaviours for
                        // FilterOutByFamilyHostingBehaviour to use on the type list.
                        // InsertHiddenGroup uses the filter's default instead.
                        FamilySymbol ss = SelectionUtils.PromptToSelectFamilySymbol(commandData, formCaption, SelectionUtils.FilterOutByFamilyHostingBehaviour(elType, doc, new List<FamilyHostingBehavior> { FamilyHostingBehavior.Wall, FamilyHostingBehavior.Face, FamilyHostingBehavior.None }));
                        if (ss != null)
                        {
                            VirtualGrid.VirtualGrid newVG = new VirtualGrid.VirtualGrid(doc, spatialElement, host, ss);
                            // The wall end is set on the grid before the rectangle is calculated
                            // and is copied into gridInfo so that it is saved with the group.
                            newVG.wallEnd = WallUtilities.GetWallEndFromClickedPoint(host, pickedPoint);

                            newVG.WallBased = true;
                            VirtualGridInfo gridInfo = new VirtualGridInfo(host, true);
                            gridInfo.WallEnd = newVG.wallEnd;
                            newVG.CalculateBoundingRectangleWall(doc, gridInfo);
                            newVG.SetInfo(gridInfo); 
                            newVG.RecalculateDiffuserElevation(gridInfo.Origin);
                            gridInfo.Diffuser_Elevation = newVG.Diffuser_Elevation;

                            XYZ[,] coords = newVG.CalculateCoordinates(true);

                            DiffuserInsertManager insManager = new DiffuserInsertManager();
                            insManager.WallBased = true;
                            insManager.Host = host;
                            // The vector from the wall towards the spatial element is computed
                            // here so that placement can find the side of the wall that faces the
                            // room.
                            insManager.VectorToSpace = newVG.GetVectorFromWallToSpatialElement();
                            // Compares document paths to tell a wall in a linked model from one in
                            // the current document. Hosted families are refused on a linked wall,
                            // while a family with no hosting behaviour is still allowed.
                            if (doc.PathName != host.Document.PathName && ss.GetFamilyHostingBehavior() != FamilyHostingBehavior.None)
                            {
                                MessageBoxUtilities.ShowMessage1("Can't insert elements on linked wall.\nThis is an Autodesk bug in Revit 2013.\nTo insert elements on linked wall please use 2012 version of Revit and this tool, or wait for bugfix from Autodesk.", MessageBoxIcon.Information);
                                return Autodesk.Revit.UI.Result.Cancelled;
                            }
                            try
                            {
                                Level level = null;
                                Level spatialLevel = spatialElement.GetLevel();
                                if (spatialLevel != null)
                                {
                                    level = LevelUtil.GetLevelByElevation(spatialLevel.Elevation + newVG.Diffuser_Elevation, true, doc, false);
                                }
                                List<InsertedElement> insertedElements = SpecialGrid.PlaceOnCoords(insManager, doc, coords, ss, spatialElement, level);
                                if (insertedElements.Count > 0)
                                {
                                    if (insertedElements[0].Fi != null)
                                    {
                                        // Unlike InsertHiddenGroup, this updates the elevation
                                        // from the first placed instance before saving, so the
                                        // stored grid info matches the actual placement.
                                        newVG.RecalculateDiffuserElevation(insertedElements[0].Fi.GetLocationPointPoint());
                                        gridInfo.Diffuser_Elevation = newVG.Diffuser_Elevation;
                                    }

                                    string groupId = Guid.NewGuid().ToString();
                                    RvtGroup.MakeGroupSubcomponents(insertedElements, groupId, gridInfo, spatialElement, null, new LockedGroupExtendInfo());
                                    GroupProjectInfoPersistence gp = GroupProjectInfoPersistence.Init(doc, true);
                                    // The reference plane id is saved with the group.
                                    // UpdateAllVirtualGroups later uses it to delete that plane
                                    // once none of the group's elements remain.
                                    gp.SetGroupIds(groupId, InsertedElement.ToElementIds(insertedElements), gridInfo.ReferencePlaneId);
                                    gp.Serialize(false);

                                    #region showchange parameter form 
                                    if (insertedElements[0].Fi != null)
                                    {
                                        try
                                        {
                                            VirtualGridManager gManager = new VirtualGridManager(insertedElements[0].Fi, insManager, spatialElement, true);
                                            if (gManager.GridInfo != null)
                                            {
                                                try
                                                {
                                                    gManager.RecalculateDiffuserElevation(insertedElements[0].Fi.GetLocationPointPoint());
                                                }
                                                catch{}

                                                return gManager.ShowChangeParametersForm("");
                                            }
                                        }
                                        catch {}
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // In this wall-based tool, a wall-hosted type that placed
                                    // nothing shows no message. All no-placement cases return
                                    // Cancelled.
                                    switch (ss.GetFamilyHostingBehavior())
                                    {
                                    case FamilyHostingBehavior.None:
                                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Warning);
                                        break;
                                    case FamilyHostingBehavior.Wall:
                                        break;
                                    case FamilyHostingBehavior.Floor:
                                        MessageBoxUtilities.ShowMessage1( Localization.GetString("messageNoFloorFound"), MessageBoxIcon.Warning);
                                        break;
                                    case FamilyHostingBehavior.Ceiling:
                                        MessageBoxUtilities.ShowMessage1( Localization.GetString("messageNoCeilingFound"), MessageBoxIcon.Warning);
                                        break;
                                    case FamilyHostingBehavior.Roof:
                                        MessageBoxUtilities.ShowMessage1( Localization.GetString("messageNoRoofFound"), MessageBoxIcon.Warning);
                                        break;
                                    case FamilyHostingBehavior.Face:
                                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Warning);
                                        break;
                                    }

                                    return Autodesk.Revit.UI.Result.Cancelled;
                                }


                            }
                            catch
                            {
                            }
                        }
                    }
                }

            }
            catch
            {
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Refreshes every saved virtual group, with a progress bar that advances once per group.
        /// Each record maps a group id to its element ids and a reference plane id. Only the first
        /// live member that passes the filter is refreshed for each group. A group with no live
        /// members has its stored reference plane deleted. Errors are swallowed per group and
        /// overall, and the command always returns Succeeded.
        /// </summary>
        public static Autodesk.Revit.UI.Result UpdateAllVirtualGroups(ExternalCommandData commandData, string progressMessage)
        { 
            try
            {
                if (commandData != null)
                {
                    Document doc = commandData.Application.ActiveUIDocument.Document;
                    GroupProjectInfoPersistence gp = GroupProjectInfoPersistence.Init(doc, true);
                    Dictionary<string, Tuple<List<int>, int>> allGroups = gp.GetAllGroups();

                    HiddenGroupElementSelectionFilter elementFilter = new HiddenGroupElementSelectionFilter();

                    if (allGroups != null && allGroups.Count >0)
                    {
                        Progress.Show(progressMessage, true);
                        Progress.SetStatus("Updating Virtual Groups..");
                        Progress.ProgressInit(allGroups.Count);

                        foreach (var kvp in allGroups)
                        {
                            try
                            {
                                int c = 0;
                                // c counts the members skipped before the first one accepted by
                                // the filter. For example, with ids [101, 102] where only 102
                                // exists, the loop breaks with c = 1. If both are gone, c ends at
                                // 2. A member whose refresh throws moves on without being counted.
                                foreach (var elId in kvp.Value.Item1)
                                {
                                    Element hostElement = doc.GetElement(elId);
                                    if (hostElement != null && elementFilter.AllowElement(hostElement))
                                    {
                                        try
                                        {
                                            UpdateRefreshBeforModifying(commandData.Application.ActiveUIDocument.Document, hostElement as FamilyInstance, true);
                                            break;
                                        }
                                        catch
                                        {
                                            continue;
                                        }
                                        
                                    }
                                    c++;
                                }

                                try
                                {
                                    // The plane is removed only when every stored member was
                                    // missing or rejected, so c equals the count, and a valid
                                    // plane id was saved. An empty member list gives 0 == 0 and
                                    // also qualifies.
                                    if (c == kvp.Value.Item1.Count && kvp.Value.Item2 !=  ElementId.InvalidElementId.IntegerValue)
                                    {
                                            try
                                            {
                                                Element oldRef = doc.GetElement(kvp.Value.Item2);
                                                // The type check keeps the code from deleting an
                                                // element that now has the stored id but is not a
                                                // reference plane.
                                                if (oldRef is ReferencePlane)
                                                {
                                                     oldRef.DeleteElement();
                                                }
                                            }
                                            catch
                                            {}
                                    }
                                }
                                catch
                                {}
                            }
                            catch
                            {
                                
                            }
                            
                            // Called once per group, even when that group failed, so the progress
                            // bar reaches the count set in ProgressInit.
                            Progress.ProgressNext();
                        }

                        Progress.Hide();
                    }

                    else
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoVirtualGroupsInProject"), MessageBoxIcon.Information);
                    }
                }

            }
            catch
            {
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Accepts a family as the origin family only when its family document defines a parameter
        /// named "Wall". EditFamily opens a separate family document, which is closed without
        /// saving in the finally block. The Revit API does not allow this while the owning document
        /// has an open transaction, and any exception, including one from Close, gives false.
        /// </summary>
        public static bool IsValidOriginFamily(Family family)
        {
            bool validFamiliy = false;
            try
            {
                if (family != null)
                {
                    Document doc = family.Document.EditFamily(family);
                    try
                    {
                        if (doc != null && doc.IsFamilyDocument)
                        {
                            foreach (FamilyParameter fp in doc.FamilyManager.Parameters)
                            {
                                if (fp != null && fp.Definition.Name == "Wall")
                                {
                                    validFamiliy = true;
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        doc.Close(false);
                    }
                }
            }
            catch
            {
            }

            return validFamiliy;
        }

    }
}
