/*
 * Static helpers behind Revit commands that place a grid of family instances inside a room or
 * space, tag them as one hidden group, and later modify, select or refresh such groups. Both
 * insert paths run the same chain: pick a bounded space, pick a wall, pick a family type, build a
 * VirtualGrid and its VirtualGridInfo, place instances with SpecialGrid.PlaceOnCoords, tag them
 * with a new GUID through RvtGroup, store their ids through GroupProjectInfoPersistence, then open
 * the VirtualGridManager parameters form on the first placed instance. Ceiling-style inserts can
 * create a temporary floor, hidden in the active view, that the insert manager uses as a host. The
 * static origin-family names are shared state: SetPrefix must run before LoadUnloadedFamilies
 * reads them. Most methods catch and discard exceptions and report Result.Succeeded.
 */
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.BID.WallJoins;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;
using Tallenex.Revit.LE.Extentions.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;


using Tallenex.Gui.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.InsertElements.HiddenGroup
{
    /// <summary>
    /// Holds no per-call state; the only state is the two static name fields, which every caller in
    /// the process shares.
    /// </summary>
    public static class InsertMehods
    {
        /// <summary>
        /// Compared with Family element names in LoadUnloadedFamilies; it stays null until
        /// SetPrefix has run once.
        /// </summary>
        public static string OriginFamilyName;
        /// <summary>
        /// Appended to the library path when the origin family has to be loaded from disk.
        /// </summary>
        public static string OriginFileName;



        /// <summary>
        /// Will decide if default families have metric or imperial prefix
        /// </summary>
        public static void SetPrefix(Document doc)
        {


            // If the display unit system is neither METRIC nor IMPERIAL, the prefix stays empty
            // and the names become plain "Planning_Origin" and "Planning_Origin.rfa".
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


            // Worked example: a metric document gives "M_Planning_Origin" and
            // "M_Planning_Origin.rfa". Both fields are overwritten on every call, so the most
            // recent document passed in decides the names used by later calls.
            OriginFamilyName = prefix + "Planning_Origin";
            OriginFileName = prefix + "Planning_Origin.rfa";

        }






        /// <summary>
        ///Will load family to project.
        /// </summary>
        public static void LoadUnloadedFamilies(ExternalCommandData commandData, string libraryPath)
        {
            // Any failure while scanning or loading is written to debug output and swallowed; the
            // caller gets no result or error back.
            try
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;

                // Collects every Family element in the document so the loop can look for an origin
                // family that is already loaded.
                FilteredElementCollector collector = new FilteredElementCollector(doc);

                List<Element> _families = collector.OfClass(typeof(Family)).ToList();

                bool _familyLoaded = false;
                foreach (Element _e in _families)
                {
                    if (_e != null)
                    {
                        // The cheap name test runs first, so the costlier checks below, including
                        // opening the family document, run only for families whose name matches.
                        if (_e.Name == InsertMehods.OriginFamilyName)
                        {
                            // The default of -1 means a family without this parameter never counts
                            // as loaded. Only a value of exactly 0 passes the next test.
                            int _id = ElementInfoCS.GetParameterValueAsInteger(_e, BuiltInParameter.FAMILY_SHARED, -1);

                            // A family counts as loaded only if all three hold: the integer value
                            // is 0, the element is a Family, and IsValidOriginFamily finds its
                            // "Wall" parameter.
                            if (_id == 0 && _e is Family && IsValidOriginFamily(_e as Family))
                            {
                                _familyLoaded = true;
                            }
                        }
                    }
                }

                string _libPath = LibraryUtilities.GetLibraryPath(doc, libraryPath);
                _libPath = libraryPath;

                // No separator is inserted between the library path and the file name, so the path
                // passed in needs its own trailing separator. Loading is skipped entirely when a
                // valid origin family was found above.
                bool _overwriteExisting = false;
                Tallenex.Revit.LE.Extentions.Utilities.FamilyLoaderUtilities.LoadFamilyResult _loadResult = Tallenex.Revit.LE.Extentions.Utilities.FamilyLoaderUtilities.LoadFamilyResult.Unknown;
                if (!_familyLoaded)
                {
                    Tallenex.Revit.LE.Extentions.Utilities.FamilyLoaderUtilities.LoadFamilyOverwriteExisting(commandData.Application, _libPath + InsertMehods.OriginFileName, _overwriteExisting, ref _loadResult);
                }
            }
            catch (Exception _ex)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(_ex);
            }

        }

        /// <summary>
        /// Returns Cancelled only when no space is resolved or the space has no boundary. Other
        /// early exits fall through to Succeeded: nothing picked, no wall, no family type, or
        /// nothing placed. When the parameters form opens, its result is returned instead.
        /// </summary>
        public static Result InsertHiddenGroup(ExternalCommandData commandData, string libraryPath, string formCaption = "")
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;

            // Refreshes the shared origin-family names for this document. This method does not
            // read them, but LoadUnloadedFamilies does.
            SetPrefix(doc);


            SpatialElement spatialElement = null;

            // A null result means nothing in a space was chosen, and the whole insert is skipped
            // with Succeeded.
            Element _spatialEl = SelectionUtils.GetElementInSpace(commandData.Application.ActiveUIDocument);

            if (_spatialEl != null)
            {
                spatialElement = ElementInfoCS.GetSpatialElement(_spatialEl, false);
                if (spatialElement == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Asterisk);
                    return Result.Cancelled;
                }
                // An unbounded space is refused before any wall or family prompt is shown.
                if (!SpatialElementUtilities.SpatialElementHasBounds(spatialElement))
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGNoSpaceBoundary"), MessageBoxIcon.Asterisk);
                    return Result.Cancelled;
                }
                // First asks the user to pick a wall through a walls-only category filter. If that
                // gives nothing or a non-Wall element, it falls back to picking a wall by point at
                // the Z of the space's location point.
                Wall wall = SelectionUtils.PromptUserToSelectInModel(commandData, ObjectType.Element, new Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter(new[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWall"), true) as Wall;
                if (wall == null)
                    wall = Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.VGSelectionUtilities.PickWallByPoint(commandData.Application.ActiveUIDocument, MyGeometry.GetLocationPointPoint(spatialElement).Z, "");

                if (wall != null)
                {
                    // Clears the current selection before the family type prompt.
                    commandData.Application.ActiveUIDocument.Selection.Elements.Clear();

                    // FillCategories fills _symbols with candidate family symbol ids. The
                    // hosting-behaviour filter then trims that set, here using its default
                    // behaviour list.
                    List<int> _categories = new List<int>();
                    HashSet<ElementId> _symbols = new HashSet<ElementId>();
                    CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref _symbols, null, _categories);


                    FamilySymbol sym = SelectionUtils.PromptToSelectFamilySymbol(commandData, "Select Family Type", SelectionUtils.FilterOutByFamilyHostingBehaviour(_symbols, doc));
                    if (sym != null)
                    {
                        // The grid is built from the space, the wall and the chosen type. The
                        // bounding rectangle is calculated into _vgInfo before SetInfo, and the
                        // elevation is recalculated from _vgInfo.Origin afterwards, so the origin
                        // read there is the one just calculated.
                        VirtualGrid.VirtualGrid _vGrid = new VirtualGrid.VirtualGrid(doc, spatialElement, wall, sym);



                        VirtualGridInfo _vgInfo = new VirtualGridInfo(wall, false);
                        _vGrid.CalculateBoundingRectangle(doc, _vgInfo);
                        _vGrid.SetInfo(_vgInfo);
                        _vGrid.RecalculateDiffuserElevation(_vgInfo.Origin);
                        // Copies the recalculated elevation back into the info object, because
                        // that object is what gets stored with the group later.
                        _vgInfo.Diffuser_Elevation = _vGrid.Diffuser_Elevation;


                        // The temporary floor is created at the computed elevation before
                        // placement and handed to the insert manager as TmpFloor. It may be null
                        // if creation failed.
                        Floor tempFloor = CreteTmpFloor(spatialElement, _vgInfo.Diffuser_Elevation);
                        XYZ[,] _coordinates = _vGrid.CalculateCoordinates(true);
                        DiffuserInsertManager _diffuserInsertManager = new DiffuserInsertManager();
                        _diffuserInsertManager.TmpFloor = tempFloor;
                        Level _placedElementLevel = null;
                        // The placement level is looked up by absolute elevation. Example: a space
                        // level at 10.0 with a diffuser elevation of 8.5 looks up a level at 18.5.
                        // If the space has no level, null is passed to placement.
                        Level _spatialElementLevel = ElementInfoCS.GetLevel(spatialElement);
                        if (_spatialElementLevel != null)
                        {
                            _placedElementLevel = LevelUtil.GetLevelByElevation(_spatialElementLevel.Elevation + _vGrid.Diffuser_Elevation, true, doc);
                        }
                        List<InsertedElement> _insertedElement = SpecialGrid.PlaceOnCoords(_diffuserInsertManager, doc, _coordinates, sym, spatialElement, _placedElementLevel);

                        if (_insertedElement.Count > 0)
                        {
                            // One new GUID string names the group. The same string both tags the
                            // subcomponents and keys the persisted id list, which links the two.
                            Guid _guid = Guid.NewGuid();
                            string _rGuid = _guid.ToString();

                            RvtGroup.MakeGroupSubcomponents(_insertedElement, _rGuid, _vgInfo, spatialElement, null, new LockedGroupExtendInfo());

                            // Loads the project-wide group store, adds this group's element ids
                            // under the GUID, and writes it back.
                            GroupProjectInfoPersistence _groupInfoPersist = GroupProjectInfoPersistence.Init(doc, true);
                            _groupInfoPersist.SetGroupIds(_rGuid, InsertedElement.ToElementIds(_insertedElement));
                            _groupInfoPersist.Serialize(false);

                            // The first placed instance stands in for the whole group when the
                            // manager is built.
                            if (_insertedElement[0].Fi != null)
                            {
                                VirtualGridManager _vgm = new VirtualGridManager(_insertedElement[0].Fi, _diffuserInsertManager, spatialElement, true);
                                if (_vgm.GridInfo != null)
                                {
                                    // Records that a temporary floor was used. ManageHiddenGroup
                                    // checks this flag later to create a fresh temporary floor
                                    // before opening the form.
                                    if (tempFloor != null)
                                        _vgm.GridInfo.FaceBasedReplaceWithFloor = true;

                                    // If the elevation recalculation fails, the failure is ignored
                                    // so the form still opens.
                                    try
                                    {
                                        _vgm.RecalculateDiffuserElevation(MyGeometry.GetLocationPointPoint(_insertedElement[0].Fi));
                                    }
                                    catch
                                    {

                                    }

                                    // Returning here skips the temporary floor deletion below, so
                                    // the floor stays with the insert manager for the form.
                                    return _vgm.ShowChangeParametersForm("");
                                }
                            }

                        }
                        else
                        {
                            // Nothing was placed, so the message depends on the family's hosting
                            // behaviour. Wall-hosted families get a fixed English text, and
                            // behaviours not listed show no message.
                            FamilyHostingBehavior _fHB = ElementInfoCS.GetFamilyHostingBehavior(sym);

                            switch (_fHB)
                            {
                                case FamilyHostingBehavior.None:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Exclamation);
                                    break;
                                case FamilyHostingBehavior.Wall:
                                    MessageBoxUtilities.ShowMessage1("Can't insert wall based elements with this tool.", MessageBoxIcon.Exclamation);
                                    break;
                                case FamilyHostingBehavior.Floor:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoFloorFound"), MessageBoxIcon.Exclamation);
                                    break;
                                case FamilyHostingBehavior.Ceiling:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoCeilingFound"), MessageBoxIcon.Exclamation);
                                    break;
                                case FamilyHostingBehavior.Roof:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoRoofFound"), MessageBoxIcon.Exclamation);
                                    break;
                                case FamilyHostingBehavior.Face:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Exclamation);
                                    break;
                            }
                        }


                        // Reached only when the form was not shown. The temporary floor is then
                        // removed again.
                        if (tempFloor != null)
                            ElementInfoCS.DeleteElement(tempFloor);
                    }
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Creates a floor for the space at the given elevation inside a GlobalTransaction. If the
        /// floor is visible and can be hidden, it is hidden in the active view. Returns null if
        /// creation yields nothing or throws.
        /// </summary>
        public static Floor CreteTmpFloor(SpatialElement spatialElement, double elevation)
        {
            Floor tempFloor = null;
            bool _transactionOpen = false;
            try
            {
                GlobalTransaction.StartTransaction();//Elements must be created inside a transaction.
                // The flag is set right after the transaction starts and cleared just before the
                // commit. The catch uses it to tell whether the commit was reached; a commit that
                // throws is therefore not attempted a second time.
                _transactionOpen = true;
                tempFloor = SpecialGrid.CreateFloors(spatialElement, elevation);
                // The floor is hidden only if it exists, is not already hidden in the active view,
                // and the view allows hiding it.
                if (tempFloor != null && !tempFloor.IsHidden(tempFloor.Document.ActiveView) && tempFloor.CanBeHidden(tempFloor.Document.ActiveView))
                {
                    Autodesk.Revit.DB.View _view = tempFloor.Document.ActiveView;
                    List<ElementId> _elList = new List<ElementId>();
                    _elList.Add(tempFloor.Id);
                    _view.HideElements(_elList);
                }

                _transactionOpen = false;
                GlobalTransaction.CommitTransaction();
            }
            catch (Exception _ex)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(_ex);
                // On failure, a transaction that is still open is closed by committing it. A
                // failure in that commit is only logged.
                if (_transactionOpen)
                {
                    try
                    {
                        GlobalTransaction.CommitTransaction();
                    }
                    catch (Exception _commitEx)
                    {
                        Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(_commitEx);
                    }
                }
            }
            return tempFloor;
        }

        /// <summary>
        /// Opens the parameters form for an existing hidden group, starting from the selected
        /// element or a prompt. Returns Cancelled when nothing is picked, no space is found or the
        /// space is unbounded. Returns the form's result when the form opens, and Succeeded
        /// otherwise.
        /// </summary>
        public static Result ManageHiddenGroup(ExternalCommandData commandData, string formCaption = "")
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;

            FamilyInstance _fi = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(doc, new HiddenGroupElementSelectionFilter());
            if (_fi == null)
            {
                return Result.Cancelled;
            }

            // The refresh may give back a different instance, or null if the modify was cancelled.
            _fi = UpdateRefreshBeforModifying(commandData.Application.ActiveUIDocument.Document, _fi, true);//Since start tool will decide which group were selected by mouse


            // Regenerates the document so the refreshed elements are up to date before their
            // location and category are read below.
            DocumentManager.RegenerateWithRefreshActiveView(commandData.Application.ActiveUIDocument.Document);

            try
            {

                // This access throws when _fi or its Category is null, for example after the
                // refresh above returned null. The method then ends quietly with Succeeded.
                int _catId = _fi.Category.Id.IntegerValue;//will throw execption if null
            }
            catch
            {
                return Result.Succeeded;
            }

            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(_fi, false);
            if (spatialElement != null)
            {
                // The boundary check happens before the manager is built, so an unbounded space
                // never reaches the form.
                if (!SpatialElementUtilities.SpatialElementHasBounds(spatialElement))
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGmodifyNoBoundry"), MessageBoxIcon.Asterisk);
                    return Result.Cancelled;
                }

                DiffuserInsertManager _diffuserInsertManager = new DiffuserInsertManager();
                VirtualGridManager _vgm = new VirtualGridManager(_fi, _diffuserInsertManager, spatialElement, true);
                if (_vgm.GridInfo != null)
                {
                    try
                    {
                        _vgm.RecalculateDiffuserElevation(MyGeometry.GetLocationPointPoint(_fi));

                        // The flag was set at insert time when a temporary floor was used. A new
                        // temporary floor is created at the stored elevation and handed to the
                        // manager's insert manager.
                        if (_vgm.GridInfo.FaceBasedReplaceWithFloor)
                        {
                            Floor tempFloor = CreteTmpFloor(spatialElement, _vgm.GridInfo.Diffuser_Elevation);
                            _vgm.InsertManager.TmpFloor = tempFloor;
                        }
                    }
                    catch
                    { }
                    // Any failure in the elevation or floor steps above is ignored, and the form
                    // opens anyway.
                    return _vgm.ShowChangeParametersForm(formCaption);
                }
            }
            else
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Exclamation);
                return Result.Cancelled;
            }

            return Result.Succeeded;
        }


        //fi: Set to null if modify has been cancelled
        public static FamilyInstance UpdateRefreshBeforModifying(Document doc, FamilyInstance fi, bool checkBinding = true)
        {
            try
            {
                if (fi != null)
                {
                    // A fresh manager is initialised from this instance on each call; no manager
                    // state is kept between calls.
                    VirtualGridManager _vgm = new VirtualGridManager(false);
                    _vgm.InintAndUpdateRefreshBeforeModifying(doc, fi);
                    fi = _vgm.RefreshVGridIfSpaceChanged(doc, _vgm, checkBinding);

                }
            }
            catch
            {

            }
            return fi;
        }


        /// <summary>
        /// Reads the "SpaceInfo" string from the instance's VGridSchema entity. Returns an empty
        /// string when the instance is null, the schema is missing, the entity is absent or
        /// invalid, or anything throws.
        /// </summary>
        public static String GetOriginalSpaceUID(FamilyInstance fi)
        {
            String spaceUID = "";

            try
            {
                if (fi != null)
                {
                    if (fi != null)
                    {
                        Schema _schema = VGridSchema.GetSchema();
                        if (_schema != null)
                        {
                            Entity _ent = fi.GetEntity(_schema);
                            if (_ent != null && _ent.IsValid())
                            {
                                spaceUID = _ent.Get<string>("SpaceInfo");
                            }
                        }
                    }
                }
            }
            catch
            {
            }



            return spaceUID;
        }


        /// <summary>
        /// Same lookup as GetOriginalSpaceUID, but through GroupingSchema. The two results can
        /// differ if an instance carries only one of the entities.
        /// </summary>
        public static String GetOriginalSpaceUID2(FamilyInstance fi)
        {
            String spaceUID = "";

            try
            {
                if (fi != null)
                {
                    if (fi != null)
                    {
                        Schema _schema = GroupingSchema.GetSchema();
                        if (_schema != null)
                        {
                            Entity _ent = fi.GetEntity(_schema);
                            if (_ent != null && _ent.IsValid())
                            {
                                spaceUID = _ent.Get<string>("SpaceInfo");
                            }
                        }
                    }
                }
            }
            catch
            {
            }



            return spaceUID;
        }




        /// <summary>
        /// Turns stored integer ids back into family instances. An id is kept only if the
        /// hidden-group filter allows the element and the element is a FamilyInstance. A null doc,
        /// a null list or an empty list gives an empty list.
        /// </summary>
        public static List<FamilyInstance> GetGroupElements(Document _doc, List<int> groupIds)
        {
            List<FamilyInstance> _fis = new List<FamilyInstance>();



            try
            {
                if (_doc != null && groupIds != null && groupIds.Count > 0)
                {
                    ISelectionFilter _groupElSelFilter = new HiddenGroupElementSelectionFilter();
                    // Input order is kept, and repeated ids give repeated entries. If a lookup
                    // throws, the loop stops and the instances collected so far are returned.
                    foreach (int _elId in groupIds)
                    {
                        Element _el = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(_doc, _elId);
                        if (_groupElSelFilter.AllowElement(_el))
                        {
                            FamilyInstance _fi = _el as FamilyInstance;
                            if (_fi != null)
                            {
                                _fis.Add(_fi);//Elements that passed Allow Element test
                            }
                        }
                    }
                }
            }
            catch
            { }


            return _fis;
        }



        /// <summary>
        /// Selects every hidden-group element in the same space, the same group and the same
        /// category as one chosen element. If nothing is chosen, the method returns Succeeded and
        /// leaves the selection untouched.
        /// </summary>
        public static Result SelectHddenGroupElementsInSpatialElementsSameGroup(ExternalCommandData commandData)
        {

            Document doc = commandData.Application.ActiveUIDocument.Document;

            ISelectionFilter _hgElSelFilter = new HiddenGroupElementSelectionFilter();

            FamilyInstance _fi = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(doc, _hgElSelFilter);


            List<FamilyInstance> _selElements = new List<FamilyInstance>();

            if (_fi != null)
            {
                _selElements.Add(_fi);
            }


            if (_selElements.Count > 0)
            {
                List<FamilyInstance> _resultSelElements = new List<FamilyInstance>();

                // Maps the chosen elements to the distinct UniqueIds of their spaces and drops
                // elements without a space. With one element there is at most one id.
                var _rSpaceInfo = _selElements.Select(item => new
                    {
                        fi = item,
                        roomEl = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetSpatialElement(item, false)
                    })
                .Where(a => a.roomEl != null)
                .Select(a => new
                    {
                        a.fi,
                        uid = a.roomEl.UniqueId
                    })
                .Select(a => a.uid).Distinct();

                List<SpatialElement> _rElements = new List<SpatialElement>();

                foreach (string _uid in _rSpaceInfo)
                {
                    // Resolves each UniqueId back to an element. Anything that does not cast to
                    // SpatialElement is dropped.
                    SpatialElement _rEl = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(doc, _uid) as SpatialElement;

                    if (_rEl != null)
                    {

                        _rElements.Add(_rEl);
                    }
                }

                // The selection is cleared before the space check, so it ends up empty even when
                // no space was found and Cancelled is returned.
                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();


                if (_rElements.Count > 0)
                {
                    // Passes both the chosen element's group names and its category id, so only
                    // subcomponents matching the space, the group and the category are collected.
                    List<String> _groups = RvtGroup.GetUniqueGroupsFromElements(_selElements);

                    List<FamilyInstance> _resultSub = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements(_rElements, _groups, new List<int>() { _selElements[0].Category.Id.IntegerValue }, _hgElSelFilter);


                    // Replaces the selection with the collected subcomponents.
                    Tallenex.Revit.LE.Extentions.Utilities.SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, _resultSub, true);
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
            }

            return Result.Succeeded;
        }






        /// <summary>
        /// Multi-element variant: selects hidden-group elements in every space that holds one of
        /// the chosen instances, restricted to the chosen categories. Unlike the single-element
        /// variant, it picks through a general family-instance filter and passes null instead of
        /// group names.
        /// </summary>
        public static Result SelectHddenGroupElementsInSpatialElements(ExternalCommandData commandData)
        {

            Document doc = commandData.Application.ActiveUIDocument.Document;

            ISelectionFilter _hgElSelFilter = new Tallenex.FENNOTOR.ElementUtils.SelectionFilter.FamilyInstanceFilter();
            List<FamilyInstance> _selElements = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPromptMulti(doc, _hgElSelFilter);


            // The returned list is read directly, so this code relies on the prompt helper
            // returning a list rather than null.
            if (_selElements.Count > 0)
            {
                List<FamilyInstance> _resultSelElements = new List<FamilyInstance>();



                var _rSpaceInfo = _selElements.Select(item => new
                {
                    fi = item,
                    roomEl = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetSpatialElement(item, false)
                })
                .Where(a => a.roomEl != null)
                .Select(a => new
                {
                    a.fi,
                    uid = a.roomEl.UniqueId
                })
                .Select(a => a.uid).Distinct();

                List<SpatialElement> _rElements = new List<SpatialElement>();

                foreach (string _uid in _rSpaceInfo)
                {
                    SpatialElement _rEl = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(doc, _uid) as SpatialElement;

                    if (_rEl != null)
                    {

                        _rElements.Add(_rEl);
                    }
                }


                // As in the single-element variant, the selection is cleared before the space
                // check.
                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();

                if (_rElements.Count > 0)
                {
                    List<String> _groups = null;

                    // Collects the distinct category ids of the chosen elements. Example: three
                    // instances in two spaces with categories A, A and B give two space ids and
                    // the category list {A, B}.
                    List<int> _catIds = _selElements.Where(item => item != null).Select(item => new
                        {
                            fi = item,
                            catId = item.Category.Id.IntegerValue

                        }).Select(a => a.catId).Distinct().ToList();


                    List<FamilyInstance> _resultSub = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements(_rElements, _groups, _catIds, _hgElSelFilter);


                    Tallenex.Revit.LE.Extentions.Utilities.SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, _resultSub, true);
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
            }

            return Result.Succeeded;
        }


        /// <summary>
        /// Wall-hosted counterpart of InsertHiddenGroup. It also records the clicked point to
        /// decide the wall end, builds a wall-based grid and info, and gives the insert manager the
        /// wall as host plus a vector toward the space. It creates no temporary floor and stores
        /// the grid's reference plane id with the group. Any exception is swallowed and reported as
        /// Succeeded.
        /// </summary>
        public static Result InsertVirtualGroupOnWall(ExternalCommandData commandData, string formCaption)
        {
            try
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;

                SpatialElement spatialElement = null;
                Element _spatialEl = SelectionUtils.GetElementInSpace(commandData.Application.ActiveUIDocument);

                if (_spatialEl != null)
                {
                    spatialElement = ElementInfoCS.GetSpatialElement(_spatialEl, false);
                    if (spatialElement == null)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Asterisk);
                        return Result.Cancelled;
                    }
                    if (!SpatialElementUtilities.SpatialElementHasBounds(spatialElement))
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGNoSpaceBoundary"), MessageBoxIcon.Asterisk);
                        return Result.Cancelled;
                    }

                    XYZ _cPoint = null;
                    // The out parameter captures the clicked point from whichever pick succeeds.
                    // That point decides the wall end below.
                    Wall wall = SelectionUtils.PromptUserToSelectInModel(commandData, ObjectType.Element, new Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter(new[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWall"), out _cPoint, true) as Wall;
                    if (wall == null)
                        wall = Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.VGSelectionUtilities.PickWallByPoint(commandData.Application.ActiveUIDocument, MyGeometry.GetLocationPointPoint(spatialElement).Z, out _cPoint, "");

                    if (wall != null)
                    {
                        commandData.Application.ActiveUIDocument.Selection.Elements.Clear();


                        List<int> _categories = new List<int>();
                        HashSet<ElementId> _symbols = new HashSet<ElementId>();
                        HashSet<BuiltInCategory> _categoriesSet = new HashSet<BuiltInCategory>();
                        CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref _symbols, _categoriesSet, _categories);


                        // Passes an explicit list of Wall, Face and None behaviours to the hosting
                        // filter, instead of the default used by InsertHiddenGroup.
                        FamilySymbol sym = SelectionUtils.PromptToSelectFamilySymbol(commandData, formCaption, SelectionUtils.FilterOutByFamilyHostingBehaviour(_symbols, doc, new List<FamilyHostingBehavior>() { FamilyHostingBehavior.Wall, FamilyHostingBehavior.Face, FamilyHostingBehavior.None }));
                        if (sym != null)
                        {
                            VirtualGrid.VirtualGrid _vGrid = new VirtualGrid.VirtualGrid(doc, spatialElement, wall, sym);
                            // The Start value is only a placeholder. It is replaced below by the
                            // end nearest to the clicked point, per GetWallEndFromClickedPoint.
                            _vGrid.wallEnd = WallEndType.Start;
                            _vGrid.WallBased = true;
                            _vGrid.wallEnd = Tallenex.Revit.LE.Extentions.BID.WallJoins.WallUtilities.GetWallEndFromClickedPoint(wall, _cPoint);


                            VirtualGridInfo _vgInfo = new VirtualGridInfo(wall, true);
                            // The info has to carry the same wall end as the grid, because the
                            // info is what gets stored with the group.
                            _vgInfo.WallEnd = _vGrid.wallEnd;


                            // Uses the wall-specific rectangle calculation, then SetInfo, then the
                            // elevation from the info origin, in the same order as the floor-based
                            // insert.
                            _vGrid.CalculateBoundingRectangleWall(doc, _vgInfo);
                            _vGrid.SetInfo(_vgInfo);

                            _vGrid.RecalculateDiffuserElevation(_vgInfo.Origin);
                            _vgInfo.Diffuser_Elevation = _vGrid.Diffuser_Elevation;


                            XYZ[,] _coordinates = _vGrid.CalculateCoordinates(true);

                            DiffuserInsertManager _diffuserInsertManager = new DiffuserInsertManager();
                            _diffuserInsertManager.WallBased = true;
                            _diffuserInsertManager.Host = wall;
                            // Configures the insert manager for wall hosting: the wall as host and
                            // the direction from the wall into the space.
                            _diffuserInsertManager.VectorToSpace = _vGrid.GetVectorFromWallToSpatialElement();

                            FamilyHostingBehavior _fHBtemp = ElementInfoCS.GetFamilyHostingBehavior(sym);
                            // A wall whose document path differs from the active document comes
                            // from a linked model. Such inserts are refused unless the family has
                            // no hosting behaviour.
                            if (doc.PathName != wall.Document.PathName && _fHBtemp != FamilyHostingBehavior.None)
                            {

                                MessageBoxUtilities.ShowMessage1("Can't insert elements on linked wall.\nThis is an Autodesk bug in Revit 2013.\nTo insert elements on linked wall please use 2012 version of Revit and this tool, or wait for bugfix from Autodesk.", MessageBoxIcon.Asterisk);
                                return Result.Cancelled;
                            }


                            try
                            {
                                Level _placedElementLevel = null;
                                Level _spatialElementLevel = ElementInfoCS.GetLevel(spatialElement);
                                if (_spatialElementLevel != null)
                                {
                                    _placedElementLevel = LevelUtil.GetLevelByElevation(_spatialElementLevel.Elevation + _vGrid.Diffuser_Elevation, true, doc);
                                }
                                List<InsertedElement> _insertedElement = SpecialGrid.PlaceOnCoords(_diffuserInsertManager, doc, _coordinates, sym, spatialElement, _placedElementLevel);
                                if (_insertedElement.Count > 0)
                                {
                                    if (_insertedElement[0].Fi != null)
                                    {
                                        // Here the elevation is taken again from the instance that
                                        // was actually placed, and written into the info before
                                        // grouping, so the stored info matches the real placement.
                                        _vGrid.RecalculateDiffuserElevation(MyGeometry.GetLocationPointPoint(_insertedElement[0].Fi));
                                        _vgInfo.Diffuser_Elevation = _vGrid.Diffuser_Elevation;
                                    }


                                    Guid _guid = Guid.NewGuid();
                                    string _rGuid = _guid.ToString();
                                    RvtGroup.MakeGroupSubcomponents(_insertedElement, _rGuid, _vgInfo, spatialElement, null, new LockedGroupExtendInfo());

                                    GroupProjectInfoPersistence _groupInfoPersist = GroupProjectInfoPersistence.Init(doc, true);
                                    // The reference plane id is stored as the group's second
                                    // value; UpdateAllVirtualGroups later reads it as Item2.
                                    _groupInfoPersist.SetGroupIds(_rGuid, InsertedElement.ToElementIds(_insertedElement), _vgInfo.ReferencePlaneId);
                                    _groupInfoPersist.Serialize(false);


                                    if (_insertedElement[0].Fi != null)
                                    {
                                        VirtualGridManager _vgm = new VirtualGridManager(_insertedElement[0].Fi, _diffuserInsertManager, spatialElement, true);
                                        if (_vgm.GridInfo != null)
                                        {
                                            try
                                            {
                                                _vgm.RecalculateDiffuserElevation(MyGeometry.GetLocationPointPoint(_insertedElement[0].Fi));
                                            }
                                            catch
                                            {
                                            }

                                            return _vgm.ShowChangeParametersForm("");
                                        }
                                    }
                                }
                                else
                                {
                                    // Nothing was placed: wall-hosted families show no message,
                                    // the other behaviours show their text, and this path returns
                                    // Cancelled.
                                    FamilyHostingBehavior _fHB = ElementInfoCS.GetFamilyHostingBehavior(sym);
                                    switch (_fHB)
                                    {
                                        case FamilyHostingBehavior.None:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Exclamation);
                                            break;
                                        case FamilyHostingBehavior.Wall:
                                            break;
                                        case FamilyHostingBehavior.Floor:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoFloorFound"), MessageBoxIcon.Exclamation);
                                            break;
                                        case FamilyHostingBehavior.Ceiling:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoCeilingFound"), MessageBoxIcon.Exclamation);
                                            break;
                                        case FamilyHostingBehavior.Roof:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoRoofFound"), MessageBoxIcon.Exclamation);
                                            break;
                                        case FamilyHostingBehavior.Face:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Exclamation);
                                            break;
                                    }
                                    return Result.Cancelled;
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


            return Result.Succeeded;

        }



        /// <summary>
        /// Refreshes every group stored in the project. Each entry maps a group GUID string to its
        /// element ids (Item1) and a reference plane id (Item2). Progress moves one step per group,
        /// even when that group fails. A null commandData or any outer failure gives a silent
        /// Succeeded.
        /// </summary>
        public static Result UpdateAllVirtualGroups(ExternalCommandData commandData, string progressMessage)
        {
            try
            {
                if (commandData != null)
                {
                    Document doc = commandData.Application.ActiveUIDocument.Document;

                    GroupProjectInfoPersistence _groupInfoPersist = GroupProjectInfoPersistence.Init(doc, true);
                    Dictionary<String, Tuple<List<int>, int>> _allGroups = _groupInfoPersist.GetAllGroups();

                    HiddenGroupElementSelectionFilter _hlgSelFilter = new HiddenGroupElementSelectionFilter();

                    // With no stored groups, the user gets a message and no progress window is
                    // shown.
                    if (_allGroups != null && _allGroups.Count > 0)
                    {
                        Progress.Show(progressMessage, true);
                        Progress.SetStatus("Updating Virtual Groups..");
                        Progress.ProgressInit(_allGroups.Count);
                        foreach (KeyValuePair<String, Tuple<List<int>, int>> _item in _allGroups)
                        {
                            try
                            {
                                int _elInProjectCount = 0;
                                // Walks the ids until the first element that exists and passes the
                                // hidden-group filter. Only that element is refreshed, and the
                                // loop stops there. An exception during that refresh moves on to
                                // the next id without counting it.
                                foreach (int _elId in _item.Value.Item1)
                                {
                                    Element _el = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(doc, _elId);
                                    if (_el != null && _hlgSelFilter.AllowElement(_el))
                                    {
                                        try
                                        {
                                            UpdateRefreshBeforModifying(commandData.Application.ActiveUIDocument.Document, _el as FamilyInstance, true);
                                            break;
                                        }
                                        catch
                                        {
                                            continue;
                                        }
                                    }
                                    // Counts ids that were missing or filtered out before the
                                    // first live member was found.
                                    _elInProjectCount++;

                                }

                                try
                                {
                                    // If every id was skipped, the group has no live member left,
                                    // so its reference plane is removed when one is stored.
                                    // Example: ids [10, 11, 12] all missing gives a count of 3
                                    // equal to 3, and the plane is deleted. If 11 is live, the
                                    // loop stops at a count of 1 and the plane is kept.
                                    if (_elInProjectCount == _item.Value.Item1.Count && _item.Value.Item2 != ElementId.InvalidElementId.IntegerValue)//delete reference plane
                                    {
                                        try
                                        {
                                            Element _refPlane = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(doc, _item.Value.Item2);
                                            // The element is deleted only if it really is a
                                            // ReferencePlane, which guards against a reused or
                                            // wrong id.
                                            if (_refPlane is ReferencePlane)
                                            {
                                                Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.DeleteElement(_refPlane);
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
                            catch
                            {
                            }
                            Progress.ProgressNext();
                        }
                        Progress.Hide();
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoVirtualGroupsInProject"), MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch
            { }

            return Result.Succeeded;
        }




        /// <summary>
        /// Opens the family's editing document and treats the family as valid if any family
        /// parameter is named "Wall". Returns false for a null family or on any exception.
        /// </summary>
        public static bool IsValidOriginFamily(Family family)
        {
            bool _valid = false;
            try
            {
                if (family != null)
                {
                    Document f_doc = family.Document.EditFamily(family);
                    try
                    {

                        if (f_doc != null && f_doc.IsFamilyDocument)
                        {
                            foreach (FamilyParameter _para in f_doc.FamilyManager.Parameters)
                            {
                                if (_para != null && _para.Definition.Name == "Wall")
                                {
                                    _valid = true;
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Closes the family document without saving, in all cases, so the check
                        // leaves no editing document open.
                        f_doc.Close(false);
                    }
                }
            }
            catch
            {

            }

            return _valid;
        }
    }
}
