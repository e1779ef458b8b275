/*
 * Loads, edits and rebuilds a rectangular grid of family instances placed in one Revit room or
 * space. Initalize reads the grid settings, group id, binding and lock data from extensible
 * storage on one member instance. It tries the VGridSchema layout first and falls back to the
 * GroupingSchema layout, then builds a VirtualGrid and the insert manager's wall, reference plane
 * and direction settings from that data. Group members are checked against the id list kept in the
 * project information before they become the indexed member list. Edits from the parameter form or
 * the Update methods go through UpdateVirtualGrid, which recomputes coordinates and adds, removes
 * or moves members, and Initalize then runs again on the instance it returns; a locked group is
 * not rebuilt.
 */
namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.HiddenGroup;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using DB = Autodesk.Revit.DB;

public class VirtualGridManager : IVirtualGridManager
{
    /// <summary>
    /// The constructor copies this from a DiffuserInsertManager. With any other insert manager it
    /// stays null unless something outside assigns it.
    /// </summary>
    public Func<List<DB.FamilyInstance>, bool, Tuple<string, double>> GetThrowNameAndValue;

    /// <summary>
    /// During initialization this receives the wall-based flag, the host wall, the vector toward
    /// the space and the reference plane. InintAndUpdateRefreshBeforeModifying replaces it with a
    /// new DiffuserInsertManager.
    /// </summary>
    private IElementInsertion insertManager;

    private DB.FamilySymbol _fs;

    /// <summary>
    /// Set true when the member instance carries GroupingSchema data instead of VGridSchema data.
    /// UpdateVirtualGrid then moves and updates members directly instead of rewriting group data.
    /// </summary>
    private bool _ediditingElementDirectly;

    /// <summary>
    /// Initalize sets this true when the first indexed member is a duct terminal. Nothing in this
    /// class sets it back to false.
    /// </summary>
    public bool Diffusers;

    /// <summary>
    /// The member whose stored data drives initialization. SynchronizeGroupElementsFromProjectInfo
    /// may swap it for another member of the same group when this one has to be deleted.
    /// </summary>
    private DB.FamilyInstance _vgSubComponent;

    private DB.Document _doc;

    /// <summary>
    /// The room or space that holds the grid. When it cannot be found, Initalize marks the manager
    /// invalid and reads nothing else.
    /// </summary>
    private DB.SpatialElement _spatialElement;

    /// <summary>
    /// Holds whichever schema the last initialization read from, VGridSchema or GroupingSchema.
    /// </summary>
    private DB.ExtensibleStorage.Schema _schema;

    /// <summary>
    /// Group members that carry both a stored X index and a stored Y index; members without them
    /// are left out. The indexes are one-based, as GetCoords shows when it subtracts one from each.
    /// </summary>
    private List<InsertedElement> vgElements;

    private DB.XYZ[,] _coords;

    /// <summary>
    /// Deserialized from the member's stored XML. It becomes null when that XML cannot be read, or
    /// when every member found was deleted as a duplicate.
    /// </summary>
    private VirtualGridInfo _gridInfo;

    private VirtualGrid _vGrid;

    private string _vGridID;

    private Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding.GroupToGroupBinding _binding;

    private Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas.LockedGroupExtendInfo _extendedInfo = new Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas.LockedGroupExtendInfo();

    /// <summary>
    /// Initalize sets this false only when no room or space is found for the member. Nothing in
    /// this class sets it back to true.
    /// </summary>
    private bool isValid = true;

    /// <summary>
    /// Starts as the default controller. Both initialization paths switch it to the inversed
    /// controller when the member has no valid VGridSchema entity, and it stays switched afterward.
    /// </summary>
    private IVirtualGridBindingController bindingManager = new DefaultBindingController();

    public bool EdiditingElementDirectly
    {
        get
        {
            return _ediditingElementDirectly;
        }
        set
        {
            _ediditingElementDirectly = value;
        }
    }

    /// <summary>
    /// True when direct editing is on, or when there is no binding. For example, with direct
    /// editing off and Binding null the getter returns true. The setter writes the same backing
    /// field as EdiditingElementDirectly.
    /// </summary>
    public bool EdiditingElementDirectlySpaceConfiguration
    {
        get
        {
            if (EdiditingElementDirectly)
            {
                return EdiditingElementDirectly;
            }
            if (Binding == null)
            {
                return true;
            }
            return false;
        }
        set
        {
            _ediditingElementDirectly = value;
        }
    }

    /// <summary>
    /// The lock flag is stored inside the extended info, so replacing ExtendedInfo also replaces
    /// the lock state.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            return _extendedInfo.GroupLocked;
        }
        set
        {
            _extendedInfo.GroupLocked = value;
        }
    }

    public Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas.LockedGroupExtendInfo ExtendedInfo
    {
        get
        {
            return _extendedInfo;
        }
        set
        {
            _extendedInfo = value;
        }
    }

    public DB.FamilySymbol GridFs
    {
        get
        {
            return _fs;
        }
        set
        {
            _fs = value;
        }
    }

    public DB.FamilyInstance VgSubComponent
    {
        get
        {
            return _vgSubComponent;
        }
        set
        {
            _vgSubComponent = value;
        }
    }

    public DB.Document Doc
    {
        get
        {
            return _doc;
        }
        set
        {
            _doc = value;
        }
    }

    public DB.SpatialElement Space
    {
        get
        {
            return _spatialElement;
        }
        set
        {
            _spatialElement = value;
        }
    }

    public List<InsertedElement> VgElements
    {
        get
        {
            return vgElements;
        }
        set
        {
            vgElements = value;
        }
    }

    public VirtualGrid VGrid
    {
        get
        {
            return _vGrid;
        }
        set
        {
            _vGrid = value;
        }
    }

    /// <summary>
    /// Initalize and InintAndUpdateRefreshBeforeModifying write the backing field directly and
    /// bypass this setter.
    /// </summary>
    public string VGridID
    {
        set
        {
            SetVgridID(value);
            _vGridID = value;
        }
        get
        {
            return _vGridID;
        }
    }

    /// <summary>
    /// Read-only here. Initialization and the update methods replace the object, so callers should
    /// read it again after any of those runs.
    /// </summary>
    public VirtualGridInfo GridInfo
    {
        get
        {
            return _gridInfo;
        }
    }

    public int XItemCount
    {
        get
        {
            return _gridInfo.X_Number_True;
        }
    }

    public int YItemCount
    {
        get
        {
            return _gridInfo.Y_Number_True;
        }
    }

    /// <summary>
    /// The count of indexed members actually found. It can differ from XItemCount times YItemCount
    /// when members are missing or duplicated. It needs vgElements, which is set by initialization.
    /// </summary>
    public int RealSubComponentCount
    {
        get
        {
            return vgElements.Count;
        }
    }

    public Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding.GroupToGroupBinding Binding
    {
        get
        {
            return _binding;
        }
        set
        {
            _binding = value;
        }
    }

    /// <summary>
    /// Leaves every field at its default and runs no initialization, so only the field initializers
    /// apply.
    /// </summary>
    public VirtualGridManager(bool temp)
    {
    }

    /// <summary>
    /// Initialization dereferences the insert manager whenever the member has valid stored grid
    /// data, so the insert manager should not be null in that case.
    /// </summary>
    public VirtualGridManager(DB.FamilyInstance vgSubComponent, IElementInsertion insertManager, DB.SpatialElement spatialElement = null, bool readParametersFromVGElement = true)
    {
        this.insertManager = insertManager;
        if (insertManager != null && insertManager is DiffuserInsertManager)
        {
            var dim = insertManager as DiffuserInsertManager;
            if(dim != null)
            {
                GetThrowNameAndValue = dim.GetThrowNameAndValue;
            }
        }
            
        
        // Initalize must run first, because ReadParametersFromVgSubComponent needs GridFs, the
        // grid info and the VirtualGrid that Initalize sets.
        Initalize(vgSubComponent, spatialElement);
        if (readParametersFromVGElement)
        {
            ReadParametersFromVgSubComponent(vgSubComponent);
        }
    }

    /// <summary>
    /// Copies live instance parameter values into the grid info. This happens only when the type's
    /// marker parameter carries the diffuser value or the sprinkler value. Each value is read in
    /// its own try block, so a missing parameter or a null grid info skips just that value and
    /// leaves the stored value in place.
    /// </summary>
    private void ReadParametersFromVgSubComponent(DB.FamilyInstance vgSubComponent)
    {
        if (GridFs != null && (vgSubComponent != null))
        {
            DB.XYZ oldP = MyGeometry.GetLocationPointPoint(vgSubComponent);
            bool parametersValid = false;
            try
            {
                // If the type lacks the marker parameter, the lookup fails, the empty catch
                // swallows it, and parametersValid stays false, so nothing is copied.
                parametersValid = GridFs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue;
                if (!parametersValid && !parametersValid)
                {
                    parametersValid = GridFs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler;
                }
            }
            catch
            {
            }
            if (parametersValid)
            {
                try
                {
                    _gridInfo.Air_Speed_in_Space = vgSubComponent.get_Parameter("Air_Speed_in_Space").AsDouble();
                }
                catch
                {
                }
                double val;
                try
                {
                    // A new elevation is accepted only if the point at level elevation plus the
                    // new value lies inside the room or space. For example, with the level at 10
                    // and a value of 3, the test point has Z 13. If the level lookup fails, the
                    // base elevation is taken as 0.
                    val = vgSubComponent.get_Parameter("Diffuser_Elevation").AsDouble();
                    if (_gridInfo.Diffuser_Elevation != val)
                    {
                        double levelElev = 0;
                        try
                        {
                            levelElev = ElementInfoCS.GetLevel(_spatialElement).Elevation;
                        }
                        catch
                        {
                        }
                        oldP = new DB.XYZ(oldP.X, oldP.Y, levelElev + val);
                        bool pointinSpatial = SpatialElementUtilities.IsPointInSpatialElement(_spatialElement, oldP, false);
                        if (pointinSpatial)
                        {
                            _gridInfo.Diffuser_Elevation = val;
                        }
                    }
                }
                catch
                {
                }
                try
                {
                    _gridInfo.Calculation_Elevation = vgSubComponent.get_Parameter("Calculation_Elevation").AsDouble();
                }
                catch
                {
                }

                // The grid type comes from the family type and decides which parameter the throw
                // value is stored into.
                var gridType = VirtualGridTypeUtilities.GetGridType(GridFs);

                try
                {
                    GridInfo.GridType = gridType;
                }
                catch
                {
                }

                try
                {
                    if (gridType == VirtualGridType.Diffuser)
                    {
                        // The type holds the name of the throw parameter as a string. The instance
                        // parameter with that name is read as Throw for diffuser grids and as
                        // Spacing for sprinkler grids.
                        _gridInfo.Throw = vgSubComponent.get_Parameter(GridFs.get_Parameter(GlobalParametersVG.VirtualGridThrowParameter).AsString()).AsDouble();
                    }
                    else if (gridType == VirtualGridType.Sprinkler)
                    {
                        _gridInfo.Spacing = vgSubComponent.get_Parameter(GridFs.get_Parameter(GlobalParametersVG.VirtualGridThrowParameter).AsString()).AsDouble();
                    }
                }
                catch
                {
                }

                // Passes the updated info to the VirtualGrid so its later coordinate calculations
                // use the live instance values.
                if (_vGrid != null)
                {
                    _vGrid.SetInfo(_gridInfo);
                }
            }

        }
    }

    public bool IsValid
    {
        set
        {
            isValid = value;
        }
        get
        {
            return isValid;
        }
    }

    /// <summary>
    /// In both branches the result is true only when the type has no hosting behavior. A hosted
    /// family, or any exception such as a null GridFs, gives false.
    /// </summary>
    public bool CanChangeElementElevation
    {
        get
        {
            try
            {
                if (_ediditingElementDirectly && vgElements != null && vgElements.Count > 0)
                {
                    if (ElementInfoCS.GetFamilyHostingBehavior(GridFs) == DB.FamilyHostingBehavior.None)
                    {
                        return true;
                    }
                }
                else
                {
                    if (ElementInfoCS.GetFamilyHostingBehavior(GridFs) == DB.FamilyHostingBehavior.None)
                    {
                        return true;
                    }

                }
            }
            catch
            {

            }
            return false;
        }
    }

    public IElementInsertion InsertManager
    {
        get
        {
            return insertManager;
        }
        set
        {
            insertManager = value;
        }
    }

    /// <summary>
    /// Binds the manager to one member instance. It finds the room or space, then reads VGridSchema
    /// data or, if that entity is missing or invalid, GroupingSchema data. In either path it
    /// deserializes the grid info, finds the base wall, collects and checks the group members, and
    /// builds the VirtualGrid and insert manager settings. If the group turns out to be a copy, it
    /// shows a message and returns with a null grid info.
    /// </summary>
    public void Initalize(DB.FamilyInstance vgSubComponent, DB.SpatialElement spatialElement = null)
    {
        _vgSubComponent = vgSubComponent;
        // The instance must not be null; its document becomes the working document for every later
        // lookup and deletion.
        _doc = _vgSubComponent.Document;
        if(spatialElement != null) _spatialElement = spatialElement;
        else
        _spatialElement = ElementInfoCS.GetSpatialElement(_vgSubComponent, false);
       
        if (_spatialElement != null)
        {
            _fs = _vgSubComponent.Symbol;
            DB.Wall baseWall = null;

            // If the schema is not available, the entity stays null and control falls through to
            // the GroupingSchema path.
            _schema = VGridSchema.GetSchema();
            DB.ExtensibleStorage.Entity entity = null;
            if (_schema != null)
            {
                entity = _vgSubComponent.GetEntity(_schema);

            }
            if (entity != null && entity.IsValid())
            {
                _vGridID = entity.Get<string>("GroupID");

                string gridInfoXml = entity.Get<string>(_schema.GetField("GridInfo"));

                _gridInfo = Serializer.DeserializeXml(gridInfoXml, typeof(VirtualGridInfo)) as VirtualGridInfo;
                if (_gridInfo != null)
                {
                    _gridInfo.Use_Predefined_Number = true;
                    // The wall id is searched across all documents the DocumentManager returns, so
                    // the base wall can come from another loaded document. A missing element or a
                    // non-wall element leaves the grid without a base wall.
                    var element = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                    if (element != null && element is DB.Wall)
                    {
                        baseWall = element as DB.Wall;
                    }

                    string eInfo = entity.Get<string>("ElementInfo");
                    // These are members found in the room or space under the group id. They are
                    // checked next against the id list saved in the project information.
                    var g = RvtGroup.GetGroupElementsVG(_spatialElement, _vGridID);

                    // The project information keeps the list of element ids for each group.
                    // Synchronizing deletes members that are not on that list and listed ids that
                    // have no member.
                    var _info = GroupProjectInfoPersistence.Init(_doc, true);
                    var gIds = _info.GetGroupIds(_vGridID);

                    bool allElementsDeleted = false;
                    g = SynchronizeGroupElementsFromProjectInfo(g, gIds, out allElementsDeleted);

                    // When every member found had to be deleted, the group data is treated as a
                    // duplicate. The grid info is cleared and the method returns before the
                    // VirtualGrid and the insert manager are touched.
                    if (allElementsDeleted)
                    {
                        MessageBoxUtilities.ShowMessage1("Can't perform operation, because virtual group information is duplicate. \nProbablly virtual group elements were copied form other space/room.", MessageBoxIcon.Exclamation);
                        _gridInfo = null;
                        return;
                    }

                    // Only members with both indexes stored under VGridSchema are kept.
                    vgElements = GetGroupElementsXY(g);
                    if (vgElements.Count > 0)
                    {
                        // The category of the first indexed member alone decides whether the grid
                        // counts as a diffuser grid.
                        if (vgElements[0].Fi.Category.Id.IntegerValue == (int)DB.BuiltInCategory.OST_DuctTerminal)
                        {
                            Diffusers = true;
                        }
                    }   

                    // The anchor instance may have changed during synchronization, so its current
                    // type is used.
                    _vGrid = new VirtualGrid(_doc, _spatialElement, baseWall, _vgSubComponent.Symbol);
                    _vGrid.WallBased = GridInfo.WallBased;
                    _vGrid.wallEnd = GridInfo.WallEnd;
                    insertManager.WallBased = GridInfo.WallBased;
                    insertManager.Host = baseWall;


                    // When no vector comes back, the insert manager keeps the vector it already
                    // had.
                    DB.XYZ vectorWallToSpace = _vGrid.GetVectorFromWallToSpatialElement();
                    if (vectorWallToSpace != null)
                    {
                        insertManager.VectorToSpace = vectorWallToSpace;
                    }

                    // The stored reference plane is looked up only for wall-based grids whose
                    // insert manager has no plane yet. An id of -1 means no plane was stored.
                    if (GridInfo.WallBased)
                    {
                        if (insertManager.RPlane == null)
                        {

                            if (GridInfo.ReferencePlaneId != -1)
                            {
                                var me = ElementInfoCS.GetElement(_doc, GridInfo.ReferencePlaneId);
                                if (me is DB.ReferencePlane)
                                {
                                    insertManager.RPlane = me as DB.ReferencePlane;
                                }
                            }
                        }
                    }


                    _vGrid.SetInfo(_gridInfo);

                    // The ElementInfo XML carries the binding. When it cannot be read, Binding and
                    // the grid's group id are left unchanged.
                    MepSchemaSubclass subClass = Serializer.DeserializeXml(eInfo, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                    if (subClass != null)
                    {

                        Binding = subClass.binding;
                        _vGrid.Binding = Binding;
                        _vGrid.GroupID = VGridID;

                    }

                    // Extended info is optional. Blank text or unreadable XML keeps the current
                    // ExtendedInfo, including its lock flag.
                    var extendInfo = entity.Get<string>("ExtendInfo");
                    if (!string.IsNullOrWhiteSpace(extendInfo))
                    {
                        try
                        {
                            var eSubClass = Serializer.DeserializeXml(extendInfo, typeof(LockedGroupExtendInfo)) as LockedGroupExtendInfo;
                            if (eSubClass != null)
                            {
                                ExtendedInfo = eSubClass;
                            }

                        }
                        catch
                        {

                        }
                    }


                }
            }
            else
            {
                // Switching to the inversed binding controller and to direct editing happens even
                // when no GroupingSchema entity is found afterward.
                bindingManager = new InversedBindingController();
                _ediditingElementDirectly = true;
                _schema = GroupingSchema.GetSchema();
                entity = null;
                if (_schema != null)
                {
                    entity = _vgSubComponent.GetEntity(_schema);
                }
                if (entity != null && entity.IsValid())
                {
                    _vGridID = entity.Get<string>("GroupName");
                    var typeXml = entity.Get<string>("TypeName");
                    var subClass = Serializer.DeserializeXml(typeXml, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                    if (subClass != null)
                    {
                        // Binding, grid info and extended info are taken only when both indexes
                        // are stored. Otherwise the grid info keeps its earlier value, so on a
                        // fresh manager it is null and nothing below runs.
                        if (subClass.XIndex != -1 && subClass.YIndex != -1)
                        {
                            Binding = subClass.binding;
                            _gridInfo = subClass.GridInfo;
                            ExtendedInfo = subClass.ExtendInfo;
                        }

                    }
                    if (_gridInfo != null)
                    {
                        _gridInfo.Use_Predefined_Number = true;
                        var element = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                        if (element != null && element is DB.Wall)
                        {
                            baseWall = element as DB.Wall;
                        }

                        // This path uses the general RvtGroup lookups instead of the VGridSchema
                        // ones and does not set the Diffusers flag.
                        var g = RvtGroup.GetGroupElements(_spatialElement, _vGridID);

                        var _info = GroupProjectInfoPersistence.Init(_doc, true);
                        var gIds = _info.GetGroupIds(_vGridID);

                        bool allElementsDeleted = false;
                        g = SynchronizeGroupElementsFromProjectInfo(g, gIds, out allElementsDeleted);
                        if (allElementsDeleted)
                        {
                            MessageBoxUtilities.ShowMessage1("Can't perform operation, because virtual group information is duplicate. \nProbablly virtual group elements were copied form other space/room.", MessageBoxIcon.Exclamation);
                            _gridInfo = null;
                            return;
                        }

                        vgElements = RvtGroup.GetGroupElementsXY(g);
                        _vGrid = new VirtualGrid(_doc, _spatialElement, baseWall, _vgSubComponent.Symbol);
                        _vGrid.WallBased = GridInfo.WallBased;
                        _vGrid.wallEnd = GridInfo.WallEnd;
                        insertManager.WallBased = GridInfo.WallBased;
                        insertManager.Host = baseWall;

                        DB.XYZ vectorWallToSpace = _vGrid.GetVectorFromWallToSpatialElement();
                        if (vectorWallToSpace != null)
                        {
                            insertManager.VectorToSpace = vectorWallToSpace;
                        }
                        if (GridInfo.WallBased)
                        {
                            if (insertManager.RPlane == null)
                            {
                                if (GridInfo.ReferencePlaneId != -1)
                                {
                                    var me = ElementInfoCS.GetElement(_doc, GridInfo.ReferencePlaneId);
                                    if (me is DB.ReferencePlane)
                                    {
                                        insertManager.RPlane = me as DB.ReferencePlane;
                                    }
                                }
                            }
                        }


                        _vGrid.SetInfo(_gridInfo);
                        if (subClass != null)
                        {

                            Binding = subClass.binding;
                            _vGrid.Binding = Binding;
                            _vGrid.GroupID = VGridID;

                        }
                    }

                }
            }
        }
        else
        {
            // Only the validity flag changes; the type, schema, grid and member list keep their
            // earlier values.
            isValid = false;
        }
    }

    /// <summary>
    /// Reinitializes from a given instance without searching a room or space. Members come straight
    /// from the project information id list, and the room or space comes from the UID stored on the
    /// instance. When the group has no members, only a stored reference plane may be deleted.
    /// </summary>
    public void InintAndUpdateRefreshBeforeModifying(DB.Document doc, DB.FamilyInstance fi)
    {
        if (fi != null)
        {
            _vgSubComponent = fi;
            _doc = doc;
            _schema = VGridSchema.GetSchema();
            DB.Wall baseWall = null;
            var entity = _vgSubComponent.GetEntity(_schema);
            if (entity.IsValid())
            {
                // The manager's _vGridID is updated to the group of this element.
                _vGridID = entity.Get<string>("GroupID");

                string gridInfoXml = entity.Get<string>(_schema.GetField("GridInfo"));

                _gridInfo = Serializer.DeserializeXml(gridInfoXml, typeof(VirtualGridInfo)) as VirtualGridInfo;
                if (_gridInfo != null)
                {
                    _gridInfo.Use_Predefined_Number = true;
                    var element = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                    if (element != null && element is DB.Wall)
                    {
                        baseWall = element as DB.Wall;
                    }


                    string eInfo = entity.Get<string>("ElementInfo");

                    var _info = GroupProjectInfoPersistence.Init(_doc, true);
                    var gIds = _info.GetGroupIds(_vGridID);

                    // Fetched by id, so members that are no longer inside the room or space are
                    // still included.
                    var gElements = InsertMehods.GetGroupElements(_doc, gIds);

                    if (gElements != null && gElements.Count > 0)
                    {
                        vgElements = GetGroupElementsXYSt(gElements);
                        // The room or space is the one whose UID was stored on the instance. If it
                        // is gone, the method returns after the member list has been replaced but
                        // before the VirtualGrid is rebuilt.
                        string s = InsertMehods.GetOriginalSpaceUID(fi);
                        var element1 = ElementInfoCS.GetElement(_doc, s);
                        if (element1 == null || !(element1 is DB.SpatialElement))
                        {
                            return;
                        }
                        _spatialElement = element1 as DB.SpatialElement;
                        _vGrid = new VirtualGrid(_doc, _spatialElement, baseWall, fi.Symbol);
                        _vGrid.WallBased = _gridInfo.WallBased;
                        _vGrid.wallEnd = _gridInfo.WallEnd;

                        // A new insert manager replaces the previous one, and the wall, vector and
                        // plane settings below are applied to the new instance.
                        insertManager = new DiffuserInsertManager();


                        insertManager.WallBased = _gridInfo.WallBased;
                        insertManager.Host = baseWall;

                        DB.XYZ vectorWallToSpace = _vGrid.GetVectorFromWallToSpatialElement();
                        if (vectorWallToSpace != null)
                        {
                            insertManager.VectorToSpace = vectorWallToSpace;
                        }
                        if (_gridInfo.WallBased)
                        {
                            if (insertManager.RPlane == null)
                            {

                                if (_gridInfo.ReferencePlaneId != -1)
                                {
                                    var me = ElementInfoCS.GetElement(_doc, _gridInfo.ReferencePlaneId);

                                    if (me is DB.ReferencePlane)
                                    {
                                        insertManager.RPlane = me as DB.ReferencePlane;
                                    }
                                }
                            }

                        }
                        _vGrid.SetInfo(_gridInfo);

                        MepSchemaSubclass subClass = Serializer.DeserializeXml(eInfo, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                        if (subClass != null)
                        {

                            // In this branch the binding goes only to the VirtualGrid; the
                            // manager's Binding property keeps its earlier value.
                            var binding = subClass.binding;

                            _vGrid.Binding = binding;
                            _vGrid.GroupID = _vGridID;

                        }
                        var extendInfo = entity.Get<string>("ExtendInfo");
                        if (!string.IsNullOrWhiteSpace(extendInfo))
                        {
                            try
                            {
                                var eSubClass = Serializer.DeserializeXml(extendInfo, typeof(LockedGroupExtendInfo)) as LockedGroupExtendInfo;
                                if (eSubClass != null)
                                {
                                    ExtendedInfo = eSubClass;
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                    else if (gElements != null && gElements.Count == 0)
                    {
                        // An empty group means the wall-based grid's stored reference plane is no
                        // longer needed. It is deleted, but only when the insert manager has no
                        // plane of its own.
                        try
                        {
                            if (_gridInfo.WallBased)
                            {
                                if (insertManager.RPlane == null)
                                {

                                    if (_gridInfo.ReferencePlaneId != -1)
                                    {
                                        var me = ElementInfoCS.GetElement(_doc, _gridInfo.ReferencePlaneId);
                                        if (me is DB.ReferencePlane)
                                        {
                                            ElementInfoCS.DeleteElement(me);
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                }
            }
            else
            {
                // This GroupingSchema path mirrors the one in Initalize, except that members come
                // from the project information ids and the room or space comes from the stored
                // UID.
                bindingManager = new InversedBindingController();
                _ediditingElementDirectly = true;
                _schema = GroupingSchema.GetSchema();
                entity = _vgSubComponent.GetEntity(_schema);
                if (entity.IsValid())
                {
                    _vGridID = entity.Get<string>("GroupName");
                    var typeXml = entity.Get<string>("TypeName");
                    var subClass = Serializer.DeserializeXml(typeXml, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                    if (subClass != null)
                    {
                        if (subClass.XIndex != -1 && subClass.YIndex != -1)
                        {
                            Binding = subClass.binding;
                            _gridInfo = subClass.GridInfo;
                            ExtendedInfo = subClass.ExtendInfo;
                        }

                    }
                    if (_gridInfo != null)
                    {
                        _gridInfo.Use_Predefined_Number = true;
                        var element = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                        if (element != null && element is DB.Wall)
                        {
                            baseWall = element as DB.Wall;
                        }


                        var _info = GroupProjectInfoPersistence.Init(_doc, true);
                        var gIds = _info.GetGroupIds(_vGridID);

                        var gElements = InsertMehods.GetGroupElements(_doc, gIds);

                        // Members without both indexes are dropped by RvtGroup.GetGroupElementsXY.
                        vgElements = RvtGroup.GetGroupElementsXY(gElements);
                        string s = InsertMehods.GetOriginalSpaceUID(fi);
                        var element1 = ElementInfoCS.GetElement(_doc, s);
                        if (element1 == null || !(element1 is DB.SpatialElement))
                        {
                            return;
                        }
                        _spatialElement = element1 as DB.SpatialElement;
                        _vGrid = new VirtualGrid(_doc, _spatialElement, baseWall, _vgSubComponent.Symbol);
                        _vGrid.WallBased = GridInfo.WallBased;
                        _vGrid.wallEnd = GridInfo.WallEnd;
                        insertManager.WallBased = GridInfo.WallBased;
                        insertManager.Host = baseWall;

                        DB.XYZ vectorWallToSpace = _vGrid.GetVectorFromWallToSpatialElement();
                        if (vectorWallToSpace != null)
                        {

                            insertManager.VectorToSpace = vectorWallToSpace;
                        }

                        if (GridInfo.WallBased)
                        {
                            if (insertManager.RPlane == null)
                            {
                                if (GridInfo.ReferencePlaneId != -1)
                                {
                                    var me = ElementInfoCS.GetElement(_doc, GridInfo.ReferencePlaneId);
                                    if (me is DB.ReferencePlane)
                                    {
                                        insertManager.RPlane = me as DB.ReferencePlane;
                                    }
                                }
                            }
                        }

                        _vGrid.SetInfo(_gridInfo);
                        if (subClass != null)
                        {

                            Binding = subClass.binding;
                            _vGrid.Binding = Binding;
                            _vGrid.GroupID = VGridID;

                        }
                    }

                }
            }
        }

    }

    /// <summary>
    /// Reconciles the members found with the project information id list in both directions and
    /// deletes whatever does not match. Kept members come back in reverse order. Ids without a
    /// member are removed from the caller's groupIds list. A null id list returns the input
    /// unchanged. For example, members A, B and C with ids A, B and D: C is deleted, the result is
    /// B then A, and D is deleted by id, leaving ids A and B.
    /// </summary>
    private List<DB.FamilyInstance> SynchronizeGroupElementsFromProjectInfo(List<DB.FamilyInstance> vgGroupElements, List<int> groupIds, out bool allElementsDeleted)
    {
        allElementsDeleted = false;
        if (groupIds != null)
        {
            var validElements = new List<DB.FamilyInstance>();
            int deleteCount = 0;
            //  Remove extra VG elements in the group
            for (int i = vgGroupElements.Count - 1; i >= 0; i--)
            {
                // Members whose id is on the list are kept. Any other member is deleted, and when
                // the one to delete is the anchor, the anchor first moves to the first or last
                // member.
                var fi = vgGroupElements[i];
                if (fi != null && groupIds.Any(x => x == fi.Id.IntegerValue))
                {
                    validElements.Add(fi);
                }
                else
                {
                    if (fi.Id != _vgSubComponent.Id)
                    {
                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.DeleteElement(fi.Document, fi);
                        fi = null;
                        deleteCount++;
                    }
                    else
                    {
                        // If the wrong element in the group is assigned as the VG element,
                        // another element of the group takes its place and the wrong one is deleted.
                        try
                        {
                            if (vgGroupElements.First().Id != _vgSubComponent.Id)
                            {
                                _vgSubComponent = vgGroupElements.First();
                            }
                            else
                            {
                                _vgSubComponent = vgGroupElements.Last();
                            }
                            Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.DeleteElement(fi.Document, fi);
                            fi = null;
                            deleteCount++;
                        }
                        catch
                        {

                        }

                    }
                }
            }
            // This also holds when the member list is empty, since zero deletions equal zero
            // members, so an empty search result is reported as a duplicate group.
            if (deleteCount == vgGroupElements.Count)
            {
                allElementsDeleted = true;
                return validElements;
            }
            // The second pass walks the ids backward so that RemoveAt does not shift the ids still
            // to be checked.
            for (int i = groupIds.Count - 1; i >= 0; i--)
            {
                if (!validElements.Any(x => x != null && x.Id.IntegerValue == groupIds[i]))
                {
                    DB.ElementId id = new DB.ElementId(groupIds[i]);
                    // An id of -1 refers to no element and is skipped.
                    if (id.IntegerValue != -1)
                    {
                        // When the missing id is the anchor's own id, the anchor is moved to
                        // another member before the element is deleted.
                        if (id == _vgSubComponent.Id)
                        {
                            if (vgGroupElements.First().Id != _vgSubComponent.Id)
                            {
                                _vgSubComponent = vgGroupElements.First();
                            }
                            else
                            {
                                _vgSubComponent = vgGroupElements.Last();
                            }
                        }
                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.DeleteElement(Doc, id);
                        groupIds.RemoveAt(i);
                    }
                }
            }

            return validElements;
        }
        return vgGroupElements;
    }

    /// <summary>
    /// Builds an X by Y array of member locations. When the number of location rows matches the X
    /// count, rows are copied in order. Otherwise each member goes to the cell given by its stored
    /// indexes. Cells with nothing assigned stay null.
    /// </summary>
    public DB.XYZ[,] GetCoords()
    {
        List<List<DB.XYZ>> pointes = PlacementGridUtilities.GroupByCoords(InsertedElement.ToFamilyInstances(vgElements), _gridInfo.Origin, _gridInfo.YVec);
        int x_num = _gridInfo.X_Number_True;
        int y_num = _gridInfo.Y_Number_True;
        // When both true counts are zero, the grid's requested counts are used instead.
        if (y_num == 0 && x_num == 0)
        {
            x_num = _gridInfo.Number_X;
            y_num = _gridInfo.Number_Y;
        }
        DB.XYZ[,] coords = new DB.XYZ[x_num, y_num];
        // Rows come from grouping locations along the grid origin and YVec. Row-by-row copying is
        // used only when the number of rows equals the X count.
        if (pointes.Count == coords.GetLength(0))
        {
            for (int i = 0; i < coords.GetLength(0); i++)
            {
                for (int j = 0; j < coords.GetLength(1); j++)
                {
                    // Rows shorter than the Y count leave their remaining cells null.
                    if (j <= pointes[i].Count - 1)
                    {
                        coords[i, j] = pointes[i][j];
                    }
                }
            }
        }
        else
        {
            // The flags mark cells already filled, so a second member with the same indexes does
            // not overwrite the first.
            bool[,] insertedItems = new bool[x_num, y_num];
            List<InsertedElement> extra = new List<InsertedElement>();
            foreach (var vgelem in vgElements)
            {
                if (vgelem != null)
                {
                    DB.XYZ p = MyGeometry.GetLocationPointPoint(vgelem.Fi);
                    // Stored indexes are one-based; XIndex 3 with YIndex 1 fills cell [2,0].
                    // Members outside the array, or landing on a filled cell, are gathered in the
                    // extra list and not placed.
                    int x = vgelem.XIndex - 1;
                    int y = vgelem.YIndex - 1;
                    if (x <= x_num - 1 && y <= y_num - 1)
                    {
                        if (insertedItems[x, y] == false)
                        {
                            coords[x, y] = p;
                            insertedItems[x, y] = true;
                        }
                        else
                        {
                            extra.Add(vgelem);
                        }
                    }
                    else
                    {
                        extra.Add(vgelem);
                    }
                }
            }
        }

        return coords;
    }

    /// <summary>
    /// Moves every member to the cell GetCoords computes for it.
    /// </summary>
    public void UpdateMoveToPoints()
    {
        GlobalTransaction.StartTransaction();
        try
        {
            DB.XYZ[,] coords = GetCoords();
            PlacementGridUtilities.MoveXYElementsToPoints(vgElements, coords);
        }
        catch
        {
        }
        // The transaction is committed even when computing or moving failed, because the catch
        // swallows the error.
        GlobalTransaction.CommitTransaction();
    }

    /// <summary>
    /// Static form of GetGroupElementsXY with the same logic. Each member with both indexes stored
    /// becomes an entry at its location point; others are skipped.
    /// </summary>
    public static List<InsertedElement> GetGroupElementsXYSt(List<DB.FamilyInstance> groupElements)
    {
        List<InsertedElement> list = new List<InsertedElement>();
        int index1;
        int index2 = -1;
        foreach (DB.FamilyInstance groupElement in groupElements)
        {
            if (GetXYIndex(groupElement, out index1, out index2))
                list.Add(new InsertedElement(groupElement, MyGeometry.GetLocationPointPoint(groupElement), index1, index2));
        }
        return list;
    }

    /// <summary>
    /// Instance form used by Initalize; members without both indexes stored are skipped.
    /// </summary>
    public List<InsertedElement> GetGroupElementsXY(List<DB.FamilyInstance> groupElements)
    {
        List<InsertedElement> list = new List<InsertedElement>();
        int index1;
        int index2 = -1;
        foreach (DB.FamilyInstance groupElement in groupElements)
        {
            if (GetXYIndex(groupElement, out index1, out index2))
                list.Add(new InsertedElement(groupElement, MyGeometry.GetLocationPointPoint(groupElement), index1, index2));
        }
        return list;
    }

    /// <summary>
    /// Reads the indexes from the ElementInfo XML under VGridSchema. It returns true only when both
    /// are not -1. A missing schema or entity, unreadable XML or any exception returns false with
    /// both set to -1.
    /// </summary>
    private static bool GetXYIndex(DB.FamilyInstance groupFi, out int x, out int y)
    {
        x = -1;
        y = -1;
        try
        {
            var schema = VGridSchema.GetSchema();
            if (schema != null)
            {
                DB.ExtensibleStorage.Entity entity = groupFi.GetEntity(schema);

                if (entity != null && entity.IsValid())
                {

                    var eInfo = entity.Get<string>("ElementInfo");
                    var subClass = Serializer.DeserializeXml(eInfo, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                    if (subClass != null)
                    {
                        if (subClass.XIndex != -1 && subClass.YIndex != -1)
                        {
                            x = subClass.XIndex;
                            y = subClass.YIndex;
                            return true;
                        }
                    }
                }
            }


        }
        catch
        {

        }

        return false;
    }

    /// <summary>
    /// Rebuilds an unlocked grid from the current grid info, then reinitializes from the instance
    /// returned. When no members remain, null comes back and the fields are left as they were.
    /// </summary>
    public void Update()
    {


        if (_vGrid != null && !IsLocked)
        {
            GlobalTransaction.StartTransaction();
            try
            {
                var fi = UpdateVirtualGrid(VgElements, _gridInfo, VGridID, _vGrid.Binding);
                if (fi != null)
                {
                    // Reinitializing reloads the group, members and settings from the data that
                    // was just stored, since the anchor may have been replaced.
                    Initalize(fi);
                }
            }
            catch
            { }
            GlobalTransaction.CommitTransaction();


            UIDocument uidoc = new UIDocument(_doc);
            uidoc.RefreshActiveView();
        }
    }

    private void SetVgridID(string groupID)
    {
    }

    /// <summary>
    /// Applies only when not editing directly. It writes a placeholder-to-object binding into every
    /// member's stored data and onto the grid. The manager's Binding property is not changed.
    /// </summary>
    public void BindToGroup(string groupName)
    {
        if (!EdiditingElementDirectly)
        {
            var binding = new Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding.GroupToGroupBinding(GroupToGroupBindingType.PlaceHolderToObject, groupName);
            RvtGroup.MakeGroupSubcomponents(VgElements, VGridID, _gridInfo, _spatialElement, binding, ExtendedInfo);
            _vGrid.Binding = binding;
        }
    }

    /// <summary>
    /// Refreshes the grid to the current room or space, then shows the parameter form. Accepted
    /// changes rebuild an unlocked grid and save the defaults. For a locked grid they only rewrite
    /// the stored data. A cancel returns Cancelled before the temporary floor is deleted.
    /// </summary>
    public Result ShowChangeParametersForm(string formCaption = "")
    {
        // This refresh may already rebuild the grid through UpdateVirtualGridProxy before the form
        // opens.
        RefreshVGridIfSpaceChanged(_doc, this);
        bool cancel = false;
        if (GridInfo.PromptUserToUpdateParameters(_doc, this, out cancel, formCaption))
        {
            if (!IsLocked)
            {
                // The grid info is taken from the VirtualGrid so that values the form set there
                // drive the rebuild.
                _gridInfo = VGrid.GridInfo;

                var fi = UpdateVirtualGrid(VgElements, GridInfo, VGridID, _vGrid.Binding);
                if (fi != null)
                {
                    Initalize(fi);
                }

                CheckBinding(_vGrid.Binding);

                GridInfo.SaveVirtualGridDefaults();
            }
            else
            {
                // A locked grid keeps its members where they are, and only their stored grid data,
                // binding and extended info are rewritten.
                RvtGroup.MakeGroupSubcomponents(VgElements, VGridID, _vGrid.GridInfo, _spatialElement, _vGrid.Binding, ExtendedInfo);
            }

        }
        else
        {
            // When the form is declined without a cancel, the defaults are still saved.
            if (cancel)
            {
                return Result.Cancelled;
            }
            GridInfo.SaveVirtualGridDefaults();

        }

        // The insert manager's temporary floor is deleted only on the Succeeded path.
        if (insertManager.TmpFloor != null)
        {
            Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.DeleteElement(insertManager.TmpFloor);
        }
        return Result.Succeeded;
    }

    /// <summary>
    /// Recomputes the grid from the current state of the document and copies origin, length and
    /// width into the grid info. For wall-based grids it also copies the axis vectors and moves the
    /// reference plane when the wall is in another document. It then rebuilds through
    /// UpdateVirtualGridProxy and returns the anchor, which may have changed. Some steps read this
    /// manager's own fields instead of those of vgManager.
    /// </summary>
    public DB.FamilyInstance RefreshVGridIfSpaceChanged(DB.Document doc, VirtualGridManager vgManager, bool checkBinding = true)
    {
        vgManager.VGrid.SetInfo(vgManager.GridInfo);
        vgManager.VGrid.PreTrigger(doc);
        double roomElevation = 0;
        try
        {
            roomElevation = ElementInfoCS.GetLevel(_spatialElement).Elevation;
        }
        catch
        {
        }
        // For grids not based on a wall, origin Z is the level elevation plus the diffuser
        // elevation; a level at 10 with an elevation of 2.5 gives 12.5. If the level lookup
        // failed, the base is 0.
        if (!vgManager.VGrid.WallBased)
            vgManager.VGrid.origin = new DB.XYZ(vgManager.VGrid.origin.X, vgManager.VGrid.origin.Y, roomElevation + vgManager.VGrid.Diffuser_Elevation);
        else
        {
            vgManager.VGrid.GridInfo.XVec = vgManager.VGrid.xVec;
            vgManager.VGrid.GridInfo.YVec = vgManager.VGrid.yVec;

        }

        // These three values are copied for both kinds of grid, so the rebuild below uses the
        // recomputed size.
        vgManager.VGrid.GridInfo.Origin = vgManager.VGrid.origin;
        vgManager.VGrid.GridInfo.Length = vgManager.VGrid.Length;
        vgManager.VGrid.GridInfo.Width = vgManager.VGrid.Width;


        try
        {
            if (GridInfo.WallBased)
            {
                DB.Wall baseWall = null;                
                var element = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                if (element != null && element is DB.Wall)
                {
                    baseWall = element as DB.Wall;
                }
                if(baseWall!=null)
                {
                    if (insertManager != null)
                    {
                        // Different path names mean the wall belongs to another document. The
                        // reference plane then runs from Origin to Origin plus XVec times Length;
                        // for example, origin at zero, XVec (1,0,0) and Length 20 give a bubble
                        // end at (20,0,0).
                        if (_doc.PathName != baseWall.Document.PathName)
                        {
                            insertManager.RPlane.BubbleEnd = GridInfo.Origin + GridInfo.XVec * GridInfo.Length;
                            insertManager.RPlane.FreeEnd = GridInfo.Origin;
                        }
                    }
             
                }
           
            }

        }
        catch
        {
        }

        try
        {
            // Any failure here, such as a null insert manager, keeps the previous vector.
            insertManager.VectorToSpace = vgManager.VGrid.GetVectorFromWallToSpatialElement();
        }
        catch
        {

        }
        // Locked grids are not rebuilt inside this call, so only the size and origin values change
        // for them.
        vgManager.UpdateVirtualGridProxy(vgManager.VGrid.GridInfo, vgManager.VGridID, vgManager.Binding, true);

        if (checkBinding)
            vgManager.CheckBinding(vgManager.Binding);
        return vgManager.VgSubComponent;

    }

    /// <summary>
    /// Replaces the grid info and rebuilds an unlocked grid inside a global transaction. It then
    /// reinitializes from the returned instance and refreshes the active view. The rebuild reads
    /// the group id and binding from the manager's VGridID and the grid's Binding.
    /// </summary>
    public void UpdateVirtualGridProxy(VirtualGridInfo gridInfo, string groupID = "", Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding.GroupToGroupBinding binding = null, bool overideWidthLength = true)
    {
        if (!IsLocked)
        {
            _gridInfo = gridInfo;

            GlobalTransaction.StartTransaction();
            try
            {
                var fi = UpdateVirtualGrid(VgElements, _gridInfo, VGridID, _vGrid.Binding);
                if (fi != null)
                {
                    Initalize(fi);
                }
            }
            catch
            {
            }
            GlobalTransaction.CommitTransaction();
            UIDocument uidoc = new UIDocument(_doc);
            uidoc.RefreshActiveView();
        }
    }

    /// <summary>
    /// Recomputes coordinates from the given info and then brings the members to that count.
    /// Members are added, removed or moved, and every member ends at its coordinate and has its
    /// work plane flipped where needed. It returns the anchor, which may have been replaced through
    /// the ref argument, or null when no members remain. The parameter VgElements hides the
    /// property, so the assignments below change only the local list; the field vgElements keeps
    /// its old list until Initalize runs.
    /// </summary>
    public DB.FamilyInstance UpdateVirtualGrid(List<InsertedElement> VgElements, VirtualGridInfo gridInfo, string groupID = "", Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding.GroupToGroupBinding binding = null)
    {
        _vGrid.gridType = gridInfo.GridType;
        _vGrid.PreTrigger(_doc);
        _vGrid.SetInfo(gridInfo);
        // Coordinates must follow PreTrigger and SetInfo so that they reflect both the current
        // document and the new settings.
        DB.XYZ[,] coords = _vGrid.CalculateCoordinates(true);
        DB.Level level = ElementInfoCS.GetLevel(_vgSubComponent);
        int validCoordsCount = PlacementGridUtilities.GetValidCoordinatesCount(coords);

        DB.FamilyInstance family = _vgSubComponent;
        // Group mode updates the members under the manager's group id and then writes the grid,
        // binding and extended data back onto every member.
        if (!_ediditingElementDirectly)
        {
            // The number of valid coordinates decides how many members the group should have. The
            // anchor may be replaced through the ref argument.
            VgElements = RvtGroup.UpdateGroupElementsXYAuto(InsertManager, ref family, VgElements, validCoordsCount, coords, Doc, VGridID, level, false, false, false, null, false);
            _vGrid.SetParametersForUpdatedElements(VgElements);
            RvtGroup.MakeGroupSubcomponents(VgElements, groupID, _vGrid.GridInfo, _spatialElement, binding, ExtendedInfo);
        }
        else
        {
            // In direct-editing mode the members are updated under the id of the group the binding
            // points to, or an empty id when there is no binding.
            string gID = "";
            if (Binding != null)
            {
                gID = Binding.BindsToGroup;
            }

            // This moves the members held in the field, before the member count is changed.
            PlacementGridUtilities.MoveXYElementsToPoints(vgElements, coords);
            VgElements = RvtGroup.UpdateGroupElementsXYAuto(InsertManager, ref family, VgElements, validCoordsCount, coords, Doc, gID, level, false, true, true, this, false);
            CheckBinding(Binding);
            _vGrid.SetParametersForUpdatedElements(VgElements);
        }
        // The final move places every updated member, including any new ones, at its coordinate.
        PlacementGridUtilities.MoveXYElementsToPoints(VgElements, coords);
        FlipFamilyInstacesIfNeeded(VgElements);

        // An empty member list returns null, and callers then skip reinitializing.
        if (VgElements.Count > 0)
        {
            return family;
        }
        return null;
    }

    /// <summary>
    /// Flips the work plane of members that have no host, no host face and a type without hosting
    /// behavior. Each member has its own try block, so one failure does not stop the rest.
    /// </summary>
    public void FlipFamilyInstacesIfNeeded(List<InsertedElement> insertedElements)
    {
        try
        {
            foreach (var item in insertedElements)
            {
                // Members with a null instance or type are skipped.
                try
                {
                    if (item != null && item.Fi != null)
                    {
                        if (item.Fi.Host == null && item.Fi.HostFace == null && item.Fi.Symbol != null )
                        {
                            if(ElementInfoCS.GetFamilyHostingBehavior(item.Fi.Symbol) == DB.FamilyHostingBehavior.None)
                            {
                                VirtualGridManager.FlipWorkPlane(item.Fi);
                            }
                        
                        }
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
    /// <summary>
    /// Only sets the flag to flipped and never unflips, so running it again leaves an already
    /// flipped instance as it is.
    /// </summary>
    private static void FlipWorkPlane(DB.FamilyInstance famInstance)
    {
        try
        {
            if (famInstance != null)
            {
                if (famInstance.CanFlipWorkPlane)
                {
                    if (!famInstance.IsWorkPlaneFlipped)
                    {
                        try
                        {

                            famInstance.IsWorkPlaneFlipped = true;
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
    }
    /// <summary>
    /// Checks one form value by its field name and returns false to reject it. Most rejections show
    /// a message. Names not listed reject only negative values, so 0 passes for them, while
    /// Number_X or Number_Y set to 0 is rejected.
    /// </summary>
    public bool CheckRule(string ruleName, double value)
    {
        switch (ruleName)
        {
            // Negative values are rejected. Then the new height is tested against the room or
            // space, along the wall direction for wall-based grids or as a point above the level
            // otherwise. Without a room or space, or without a location point, the value is
            // accepted.
            case "Diffuser_Elevation":
            {
                if (value < 0)
                {
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageMustBePositiveNumber"), MessageBoxIcon.Exclamation);
                    return false;
                }
                DB.XYZ p = MyGeometry.GetLocationPointPoint(_vgSubComponent);
                DB.Level r = _vGrid.GetLevelFromSpace(p);

                double z = 0;
                if (r != null)
                {
                    z = r.Elevation;
                }

                if (_spatialElement != null && p != null)
                {
                    // The form value is converted from display units into internal length units
                    // before any geometry test.
                    var ss = MyUnit.CovertToAPI(value, _doc, DB.UnitType.UT_Length);

                    // Wall-based grids test the value along the vector from the wall into the
                    // space.
                    if (GridInfo.WallBased)
                    {
                        if(VGrid.IsPointInSpaceInStartMidlleOrEnd(VGrid.GetVectorFromWallToSpatialElement(),ss))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        p = new DB.XYZ(p.X, p.Y, ss+z);
                        if (SpatialElementUtilities.IsPointInSpatialElement(_spatialElement, p, false))
                        {
                            return true;
                        }
                    }
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageElementOffsetIsOutOfSpace"), MessageBoxIcon.Exclamation);
                    return false;
                }
                return true;
            }
            // A zero or negative value is rejected here without showing a message.
            case "Distances_Round_To_True":
                if (value <= 0)
                {
                    return false;
                }
                return true;
            case "Distances_Round_To":
                if (value <= 0)
                {
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageFactorOfDistanceGtZero"), MessageBoxIcon.Exclamation);
                    return false;
                }
                return true;
            case "Number_X":
                if (value <= 0)
                {
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageMustBePositiveNumber"), MessageBoxIcon.Exclamation);
                    return false;
                }
                return true;
            case "Number_Y":
                if (value <= 0)
                {
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageMustBePositiveNumber"), MessageBoxIcon.Exclamation);
                    return false;
                }
                return true;
        }

        // Names not listed above land here.
        if (value < 0)
        {
            MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageMustBePositiveNumber"), MessageBoxIcon.Exclamation);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Passes this manager to the binding controller and returns the members it reports. It returns
    /// null when there is no controller, when the grid is locked, or when the controller throws; a
    /// thrown error is written to the debug output.
    /// </summary>
    public List<InsertedElement> CheckBinding(Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding.GroupToGroupBinding groupToGroupBinding)
    {
        try
        {
            if (bindingManager != null)
            {
                if (!IsLocked)
                {
                    return bindingManager.CheckBinding(this);
                }
            }

        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine("public void CheckBinding(GroupToGroupBinding groupToGroupBinding)", ex);
        }
        return null;
    }

    /// <summary>
    /// Derives a new diffuser elevation from point p. The difference between p's height and the
    /// stored elevation above the level is added when the space confirms that height. Wall-based
    /// grids then override the result: 0 when the elevation cannot change, otherwise p's distance
    /// from the grid plane.
    /// </summary>
    public void RecalculateDiffuserElevation(DB.XYZ p)
    {
        DB.Level level = _vGrid.GetLevelFromSpace(p);

        // For example, with the level at 10, an elevation of 3 and p.Z of 14, the difference is 1.
        double roomLevel = level.Elevation + GridInfo.Diffuser_Elevation;
        double dif = p.Z - roomLevel;

        DB.XYZ l = new DB.XYZ(0, 0, level.Elevation + GridInfo.Diffuser_Elevation + dif);
        DB.XYZ ss = SpecialGrid.GetElevationInSpace(_spatialElement, l);
        // The test point has p's height. If the space returns a height within 0.01 of it, the
        // difference is added, so the example gives an elevation of 4.
        if (Math.Abs(l.Z - ss.Z) <= 0.01)
        {
            if (dif > 0)
            {
                GridInfo.Diffuser_Elevation += dif;
            }
            else
            {
                GridInfo.Diffuser_Elevation += dif;
            }
        }


        // The wall-based override replaces any elevation set above.
        if (GridInfo.WallBased)
        {
            if (!CanChangeElementElevation)
            {

                GridInfo.Diffuser_Elevation = 0;
            }
            else
            {
                // The plane passes through Origin with its normal equal to XVec crossed with YVec.
                // p's distance to its projection onto that plane becomes the elevation.
                var origin = MyGeometry.PointProjectionOnPlane(GridInfo.XVec.CrossProduct(GridInfo.YVec), GridInfo.Origin, p);
                if (origin != null)
                {
                    GridInfo.Diffuser_Elevation = origin.DistanceTo(p);
                }
            }
        }


    }
}
}
