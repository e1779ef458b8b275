/*
 * Rebuilds and updates a grid of family instances placed inside a Revit space or room, using state
 * stored in extensible-storage entities on one member instance. Initalize, or
 * InintAndUpdateRefreshBeforeModifying, reads that instance's VGridSchema entity, or its
 * GroupingSchema entity when the first is absent. From it they restore the grid info, binding,
 * lock info and group ID, collect the group's members with their X/Y indices, and build a
 * VirtualGrid plus the insert manager's wall settings. Update, UpdateVirtualGridProxy and
 * ShowChangeParametersForm then recalculate coordinates through UpdateVirtualGrid inside a
 * GlobalTransaction and call Initalize again on the instance it returns. The manager's fields hold
 * the state these methods share, so one of the two loaders must run first; most later members
 * dereference _vGrid and _gridInfo without a check.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Tallenex.Gui.TaskDialogHelper;
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.InsertElements.Grouping;
using Tallenex.Revit.LorroZo.InsertElements.HiddenGroup;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Binding;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Schemas;
using Tallenex.Revit.LorroZo.MEP.Utilities;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.UnitUtilitiesLD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.InsertElements.VirtualGrid
{
    /// <summary>
    /// Holds the state of one grid, identified by its group ID, and the currently chosen member
    /// instance that carries the stored grid data.
    /// </summary>
    public class VirtualGridManager : IVirtualGridManager
    {
        /// <summary>
        /// Starts as an empty instance so IsLocked can be read before any stored data is loaded.
        /// Initalize replaces it with the stored ExtendInfo when that deserializes. IsLocked reads
        /// GroupLocked through this object, so it has to be non-null whenever IsLocked is read.
        /// </summary>
        private LockedGroupExtendInfo _extendedInfo  = new LockedGroupExtendInfo();
        public LockedGroupExtendInfo ExtendedInfo
        {
            get { return _extendedInfo; }
            set { _extendedInfo = value; }
        }

        /// <summary>
        /// Assigned only by the main constructor, and only when the insert manager is a
        /// DiffuserInsertManager; otherwise it stays null.
        /// </summary>
        public Func<List<FamilyInstance>, bool, Tuple<string, double>> GetThrowNameAndValue = null;
        private IElementInsertion insertManager;

        #region Private fields

        private FamilySymbol _fs;
        /// <summary>
        /// Chooses which branch UpdateVirtualGrid takes. Initalize and
        /// InintAndUpdateRefreshBeforeModifying set it to true on the GroupingSchema path, and
        /// nothing in this class sets it back to false.
        /// </summary>
        private bool _ediditingElementDirectly = false;
        /// <summary>
        /// Set to true by Initalize when the first grid member is a duct terminal. Initalize never
        /// resets it, so it stays true after later reloads.
        /// </summary>
        public bool Diffusers = false;
        private FamilyInstance _vgSubComponent;
        private Document _doc;
        private SpatialElement _spatialElement;
        /// <summary>
        /// Cleared only when Initalize finds no spatial element for the member instance.
        /// </summary>
        private bool isValid = true; 
        private Schema _schema;
        /// <summary>
        /// Stays null until a loader finds grid info. Members such as RealSubComponentCount and
        /// GetCoords dereference it directly.
        /// </summary>
        private List<InsertedElement> vgElements = null;
        private XYZ[,] _coords;
        private VirtualGridInfo _gridInfo;
        private VirtualGrid _vGrid;
        private string _vGridID;
        private GroupToGroupBinding _binding;

        /// <summary>
        /// The default controller is used for grids stored under VGridSchema. Both loaders swap in
        /// an InversedBindingController when they fall back to the GroupingSchema path.
        /// </summary>
        private IVirtualGridBindingController bindingManager = new DefaultBindingController();
        #endregion

        #region Public properties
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
        /// If grid is not set by rule from wall and is based on space, we still need to be able to hide space configuration buttons until its valid.
        /// </summary>
        public bool EdiditingElementDirectlySpaceConfiguration
        {
            // Returns true whenever elements are edited directly. Otherwise it returns true only
            // while no binding is set, so a binding matters only outside direct editing.
            get
            {
                if (EdiditingElementDirectly)
                {
                    return EdiditingElementDirectly;
                }
                else
                {
                    if (Binding == null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            // Writes the same backing field as EdiditingElementDirectly, so setting either
            // property changes both.
            set
            {

                _ediditingElementDirectly = value;

            }
        }
        /// <summary>
        /// Proxies ExtendedInfo.GroupLocked, so assigning a new ExtendedInfo also changes the lock
        /// state. Update, UpdateVirtualGridProxy, CheckBinding and ShowChangeParametersForm each
        /// check this flag before rebuilding.
        /// </summary>
        public bool IsLocked
        {
            get { return _extendedInfo.GroupLocked; }
            set { _extendedInfo.GroupLocked = value; }
        }

        public FamilySymbol GridFs
        {
            get { return _fs; }
            set { _fs = value; }
        }
        public FamilyInstance VgSubComponent
        {
            get { return _vgSubComponent; }
            set { _vgSubComponent = value; }
        }
        public Document Doc
        {
            get { return _doc; }
            set { _doc = value; }
        }

        public SpatialElement Space
        {
            get { return _spatialElement; }
            set { _spatialElement = value; }
        }
        public List<InsertedElement> VgElements { get { return vgElements; } set { vgElements = value; } }
        public VirtualGrid VGrid
        {
            get { return _vGrid; }
            set { _vGrid = value; }
        }
        public string VGridID
        {
            get
            {
                return _vGridID;
            }
            set
            {
                // The value passes through SetVgridID before the field is stored.
                SetVgridID(value);
                _vGridID = value;
            }
        }
        public VirtualGridInfo GridInfo { get { return _gridInfo; } }
        /// <summary>
        /// These read the true counts straight from _gridInfo, so they need a loaded grid info.
        /// </summary>
        public int XItemCount { get { return _gridInfo.X_Number_True; } }
        public int YItemCount { get { return _gridInfo.Y_Number_True; } }
        public int RealSubComponentCount { get { return vgElements.Count; } }
        public GroupToGroupBinding Binding { get { return _binding; } set { _binding = value; } }
        public bool IsValid
        {
            get
            {
                return isValid;
            }

            set
            {
                isValid = value;
            }
        }
        /// <summary>
        /// The result depends only on whether GridFs has hosting behavior None; the direct-editing
        /// branch reaches the same test. Any exception thrown during the check makes the property
        /// return false.
        /// </summary>
        public bool CanChangeElementElevation
        {
            get
            {
                try
                {
                    if (_ediditingElementDirectly && vgElements != null && vgElements.Count > 0)
                    {
                        if (ElementInfoCS.GetFamilyHostingBehavior(GridFs) == FamilyHostingBehavior.None)
                        {
                            return true;
                        }
                    }
                    if (ElementInfoCS.GetFamilyHostingBehavior(GridFs) == FamilyHostingBehavior.None)
                    {
                        return true;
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
                return this.insertManager;
            }

            set
            {
                this.insertManager = value;
            }
        }
        #endregion

        /// <summary>
        /// Creates a manager without loading anything: every field keeps its default, and the
        /// argument is not read.
        /// </summary>
        public VirtualGridManager(bool temp)
        {

        }
        /// <summary>
        /// The order matters. Initalize must run first because ReadParametersFromVgSubComponent
        /// writes into the _gridInfo and _vGrid that Initalize creates.
        /// </summary>
        public VirtualGridManager(FamilyInstance vgSubComponent, IElementInsertion insertManager,
            SpatialElement spatialElement = null, bool readParametersFromVGElement = true)
        {
            this.insertManager = insertManager;
            // The throw-name delegate is copied only from a diffuser insert manager; other insert
            // managers leave GetThrowNameAndValue null.
            if (insertManager != null && insertManager is DiffuserInsertManager)
            {
                DiffuserInsertManager diffuserInsertManager = insertManager as DiffuserInsertManager;
                if (diffuserInsertManager != null)
                {
                    GetThrowNameAndValue = diffuserInsertManager.GetThrowNameAndValue;
                }
            }
            Initalize(vgSubComponent, spatialElement);
            if (readParametersFromVGElement)
            {
                ReadParametersFromVgSubComponent(vgSubComponent);
            }

        }

        /// <summary>
        /// Copies instance-level values (air speed, elevation, calculation elevation, throw or
        /// spacing) from the member instance into _gridInfo, then pushes the result into _vGrid.
        /// Each read sits in its own try, so a missing parameter skips only that value. Nothing is
        /// copied unless the family symbol is marked as a grid sub-component.
        /// </summary>
        private void ReadParametersFromVgSubComponent(FamilyInstance vgSubComponent)
        {
            if (GridFs != null && vgSubComponent != null)
            {
                XYZ point = MyGeometry.GetLocationPointPoint(vgSubComponent);
                bool isVgSubcomponent = false;
                try
                {
                    // The symbol counts as a sub-component when its marker parameter equals either
                    // of two accepted values. A missing parameter throws, which is caught and
                    // leaves the flag false.
                    isVgSubcomponent = GridFs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString()
         == GlobalParametersVG.VirtualGridSubComponentParameterValue;

                    if (!isVgSubcomponent)
                    {
                        isVgSubcomponent = GridFs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString()
                            == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler;
                    }
                }
                catch { }
                
                if (isVgSubcomponent)
                {
                    try
                    {
                        _gridInfo.Air_Speed_in_Space = vgSubComponent.get_Parameter("Air_Speed_in_Space").AsDouble();
                    }
                    catch { }
                   
                    double el;
                    try
                    {
                        // A changed elevation is accepted only if the instance's X/Y at that
                        // height lies inside the space. For example, level elevation 10 and
                        // parameter value 8.5 test a point at Z 18.5; if it falls outside, the old
                        // Diffuser_Elevation is kept.
                        el = vgSubComponent.get_Parameter("Diffuser_Elevation").AsDouble();
                        if (_gridInfo.Diffuser_Elevation != el)
                        {
                            
                            // When the level can't be read, the test height is the parameter value
                            // alone, because levelElev stays 0.
                            double levelElev = 0;
                            try
                            {
                                levelElev = ElementInfoCS.GetLevel(_spatialElement).Elevation;
                            }
                            catch { }
                            point = new XYZ(point.X, point.Y, levelElev + el);
                            if (SpatialElementUtilities.IsPointInSpatialElement(_spatialElement, point, false))
                            {
                                _gridInfo.Diffuser_Elevation = el;
                            }
                        }
                    }
                    catch { }
                    try
                    {
                        _gridInfo.Calculation_Elevation = vgSubComponent.get_Parameter("Calculation_Elevation").AsDouble();
                    }
                    catch { }

                    #region //Haide VirtualGrid Throw or Spacing
                    // The grid type comes from the symbol. It is stored on GridInfo and decides
                    // whether the value read next goes to Throw or to Spacing.
                    VirtualGridType gridType = VirtualGridTypeUtilities.GetGridType(GridFs);
                    try
                    {
                        GridInfo.GridType = gridType;
                    }
                    catch { }

                    try
                    {
                        // The instance parameter to read is named by the symbol's
                        // VirtualGridThrowParameter string. Diffuser grids store it as Throw,
                        // other non-sprinkler grids store it as Spacing, and sprinkler grids store
                        // neither.
                        if (gridType == VirtualGridType.Diffuser)
                        {
                            _gridInfo.Throw
                                = vgSubComponent.get_Parameter(GridFs.get_Parameter(GlobalParametersVG
                            .VirtualGridThrowParameter).AsString()).AsDouble();
                        }
                        else if (gridType != VirtualGridType.Sprinkler)
                        {
                            _gridInfo.Spacing
                            = vgSubComponent.get_Parameter(GridFs.get_Parameter(GlobalParametersVG
                            .VirtualGridThrowParameter).AsString()).AsDouble();
                        }
                    }
                    catch { }
                    #endregion


                    _vGrid.SetInfo(_gridInfo);
                }
            }
        }
        /// <summary>
        /// Loads grid state from the member instance. If the instance has a valid VGridSchema
        /// entity, members are found in the space by group ID and reconciled with project-info
        /// persistence. Otherwise the GroupingSchema entity is read and direct editing is enabled.
        /// If no spatial element is found, the manager is only marked invalid.
        /// </summary>
        public void Initalize(FamilyInstance vgSubComponent, SpatialElement spatialElement = null)
        {
            _vgSubComponent = vgSubComponent;
            _doc = vgSubComponent.Document;
            // An explicit spatial element takes priority; otherwise the space is looked up from
            // the member instance.
            if (spatialElement != null)
            {
                _spatialElement = spatialElement;
            }
            else
            {
                _spatialElement = ElementInfoCS.GetSpatialElement(_vgSubComponent, false);
            }
            if (_spatialElement != null)
            {
                _fs = _vgSubComponent.Symbol;

                Wall host = null;

                _schema = VGridSchema.GetSchema();
                Entity entity = null;
                if (_schema != null)
                {
                    entity = _vgSubComponent.GetEntity(_schema);
                }

                if (entity != null && entity.IsValid())
                {
                    // The group ID key links this instance to the other members and to the ID list
                    // kept in project-info persistence.
                    _vGridID = entity.Get<string>("GroupID");
                    string gridInfo = entity.Get<string>(_schema.GetField("GridInfo"));
                    _gridInfo = Serializer.DeserializeXml(gridInfo, typeof(VirtualGridInfo)) as VirtualGridInfo;
                    if (_gridInfo != null)
                    {
                        // Both loading paths set this flag on every load, before the grid info
                        // reaches VirtualGrid.
                        _gridInfo.Use_Predefined_Number = true;
                        // The wall is searched in every document returned by
                        // DocumentManager.GetAllDocuments. If the ID does not resolve to a Wall,
                        // host stays null and the grid is built without a host.
                        Element el = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                        if (el != null && el is Wall)
                        {
                            host = el as Wall;
                        }

                        string mepSchemaString = entity.Get<string>("ElementInfo");
                        // Collects members found in the space by group ID, then removes any that
                        // the persisted ID list does not confirm (see
                        // SynchronizeGroupElementsFromProjectInfo). That step can delete elements
                        // and change _vgSubComponent.
                        List<FamilyInstance> elements = InsertElements.Grouping.RvtGroup.GetGroupElementsVG(_spatialElement, _vGridID);
                        GroupProjectInfoPersistence projectInfoPersistence = GroupProjectInfoPersistence.Init(_doc, true);
                        List<int> groupIds = projectInfoPersistence.GetGroupIds(_vGridID);

                        bool allElementsDeleted = false;
                        elements = SynchronizeGroupElementsFromProjectInfo(elements, groupIds, out allElementsDeleted);
                        // When reconciliation deletes every found member, the user is warned and
                        // loading stops with _gridInfo null. _vGrid and vgElements keep their
                        // earlier values.
                        if (allElementsDeleted)
                        {
                            MessageBoxUtilities.ShowMessage1("Can't perform operation, because virtual group information is duplicate. \nProbablly virtual group elements were copied form other space/room.", MessageBoxIcon.Exclamation);
                            _gridInfo = null;
                            return;
                        }

                        // Members whose stored X/Y indices are missing or -1 are dropped here, so
                        // vgElements can be shorter than the member list.
                        vgElements = GetGroupElementsXY(elements);

                        if (vgElements.Count > 0)
                        {
                            if (vgElements[0].Fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal)
                            {
                                this.Diffusers = true;
                            }
                        }

                        // A new grid object is built on every load, so settings made on the
                        // previous _vGrid are lost unless stored in _gridInfo.
                        _vGrid = new VirtualGrid(_doc, _spatialElement, host, _vgSubComponent.Symbol);

                        #region-----------------Wall based check-----------
                        _vGrid.WallBased = GridInfo.WallBased;
                        _vGrid.wallEnd = GridInfo.WallEnd;
                        // This path dereferences insertManager, so it needs a non-null insert
                        // manager even though the constructor accepts null.
                        insertManager.WallBased = GridInfo.WallBased;
                        insertManager.Host = host;
                        #endregion

                        // The vector is assigned only when non-null, so an earlier value on the
                        // insert manager survives a null result.
                        XYZ vectorToSpace = _vGrid.GetVectorFromWallToSpatialElement();
                        if (vectorToSpace != null)
                        {
                            insertManager.VectorToSpace = vectorToSpace;
                        }
                        #region-----------Reference Plane-------
                        // A stored reference plane is restored only for wall-based grids whose
                        // insert manager has none yet; an ID of -1 means no plane was stored.
                        if (GridInfo.WallBased && insertManager.RPlane == null)
                        {
                            if (GridInfo.ReferencePlaneId != -1)
                            {
                                Element refPlane = ElementInfoCS.GetElement(_doc, GridInfo.ReferencePlaneId);
                                if (refPlane is ReferencePlane)
                                {
                                    insertManager.RPlane = refPlane as ReferencePlane;
                                }
                            }
                        }
                        #endregion
                        _vGrid.SetInfo(_gridInfo);

                        // The binding comes from the ElementInfo XML. It is copied to the grid
                        // together with the group ID so that binding checks can find the bound
                        // group.
                        MepSchemaSubclass elementSchema = Serializer.DeserializeXml(mepSchemaString,
                            typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                        if (elementSchema != null)
                        {
                            Binding = elementSchema.binding;
                            _vGrid.Binding = Binding;
                            _vGrid.GroupID = VGridID;
                        }

                        // ExtendInfo is optional. An empty value or XML that fails to deserialize
                        // keeps the current ExtendedInfo, and with it the current lock state.
                        string extendedInfoString = entity.Get<string>("ExtendInfo");
                        if(!String.IsNullOrWhiteSpace(extendedInfoString))
                        {
                            try
                            {
                                LockedGroupExtendInfo extendedInfo = Serializer.DeserializeXml(extendedInfoString,
                               typeof(LockedGroupExtendInfo)) as LockedGroupExtendInfo;
                                if(extendedInfo!=null)
                                {
                                    ExtendedInfo = extendedInfo;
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
                    // With no VGridSchema entity, the instance is treated as part of a group
                    // edited directly, and bindings are checked in the inverse direction.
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
                        string elementSchemaString = entity.Get<string>("TypeName");
                        MepSchemaSubclass elementSchema = Serializer.DeserializeXml(elementSchemaString, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                        // Binding, grid info and extend info are taken only when both stored
                        // indices are set. Otherwise _gridInfo keeps its previous value, and if
                        // that is null the rest of this path is skipped.
                        if (elementSchema != null && elementSchema.XIndex != -1 && elementSchema.YIndex != -1)
                        {
                            Binding = elementSchema.binding;
                            _gridInfo = elementSchema.GridInfo;
                            ExtendedInfo = elementSchema.ExtendInfo;
                        }
                        if (_gridInfo != null)
                        {
                            _gridInfo.Use_Predefined_Number = true;
                            Element el = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                            if (el != null && el is Wall)
                            {
                                host = el as Wall;
                            }

                            // This path finds members with RvtGroup.GetGroupElements, not the VG
                            // variant used above, and then reconciles them in the same way.
                            List<FamilyInstance> elements = InsertElements.Grouping.RvtGroup.GetGroupElements(_spatialElement, _vGridID);
                            GroupProjectInfoPersistence projectInfoPersistence = GroupProjectInfoPersistence.Init(_doc, true);
                            List<int> groupIds = projectInfoPersistence.GetGroupIds(_vGridID);

                            bool allElementsDeleted = false;
                            elements = SynchronizeGroupElementsFromProjectInfo(elements, groupIds, out allElementsDeleted);
                            if (allElementsDeleted)
                            {
                                MessageBoxUtilities.ShowMessage1("Can't perform operation, because virtual group information is duplicate. \nProbablly virtual group elements were copied form other space/room.", MessageBoxIcon.Exclamation);
                                _gridInfo = null;
                                return;
                            }

                            // Uses the static RvtGroup helper rather than this class's
                            // GetGroupElementsXY, and does not set the Diffusers flag.
                            vgElements = InsertElements.Grouping.RvtGroup.GetGroupElementsXY(elements);
                            _vGrid = new VirtualGrid(_doc, _spatialElement, host, _vgSubComponent.Symbol);

                            #region-----------------Wall based check-----------
                            _vGrid.WallBased = GridInfo.WallBased;
                            _vGrid.wallEnd = GridInfo.WallEnd;
                            insertManager.WallBased = GridInfo.WallBased;
                            insertManager.Host = host;
                            #endregion

                            XYZ vectorToSpace = _vGrid.GetVectorFromWallToSpatialElement();
                            if (vectorToSpace != null)
                            {
                                insertManager.VectorToSpace = vectorToSpace;
                            }
                            #region-----------Reference Plane-------
                            if (GridInfo.WallBased && insertManager.RPlane == null)
                            {
                                if (GridInfo.ReferencePlaneId != -1)
                                {
                                    Element refPlane = ElementInfoCS.GetElement(_doc, GridInfo.ReferencePlaneId);
                                    if (refPlane is ReferencePlane)
                                    {
                                        insertManager.RPlane = refPlane as ReferencePlane;
                                    }
                                }
                            }
                            #endregion
                            _vGrid.SetInfo(_gridInfo);

                            if (elementSchema != null)
                            {
                                Binding = elementSchema.binding;
                                _vGrid.Binding = Binding;
                                _vGrid.GroupID = VGridID;
                            }

                        }
                    }

                }

            }
            else
            {
                // Only this case clears isValid; every other field keeps whatever it held before.
                isValid = false;
            }
        }
        /// <summary>
        /// Reloads grid state from a given instance before it is modified. Members are fetched by
        /// the persisted IDs instead of by space, and the space is found through the stored
        /// original-space UID. Unlike Initalize, the members are not reconciled, and the
        /// VGridSchema path replaces the insert manager with a new DiffuserInsertManager.
        /// </summary>
        public void InintAndUpdateRefreshBeforeModifying(Document doc, FamilyInstance fi)
        {
            if (fi != null)
            {
                _vgSubComponent = fi;
                _doc = doc;
                #region-------Inint-----------

                _schema = VGridSchema.GetSchema();



                Wall host = null;
                Entity entity = fi.GetEntity(_schema);

                if (entity.IsValid())
                {
                    // In this branch the group ID is kept in a local variable and _vGridID is not
                    // assigned.
                    string groupID = entity.Get<string>("GroupID");
                    string gridInfo = entity.Get<string>(_schema.GetField("GridInfo"));
                    _gridInfo = Serializer.DeserializeXml(gridInfo, typeof(VirtualGridInfo)) as VirtualGridInfo;
                    if (_gridInfo != null)
                    {
                        _gridInfo.Use_Predefined_Number = true;
                        Element el = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                        if (el != null && el is Wall)
                        {
                            host = el as Wall;
                        }

                        string mepSchemaString = entity.Get<string>("ElementInfo");

                        GroupProjectInfoPersistence projectInfoPersistence = GroupProjectInfoPersistence.Init(_doc, true);
                        List<int> groupIds = projectInfoPersistence.GetGroupIds(groupID);

                        List<FamilyInstance> elements = InsertElements.HiddenGroup.InsertMehods.GetGroupElements(_doc,
                            groupIds);
                        if (elements != null && elements.Count > 0)
                        {
                            vgElements = GetGroupElementsXYSt(elements);

                            // If the original space no longer resolves to a spatial element, the
                            // method returns. _gridInfo and vgElements are already updated, but
                            // _vGrid and the insert manager are not.
                            string origninalSpaceUID = InsertMehods.GetOriginalSpaceUID(fi);
                            Element originalSpace = ElementInfoCS.GetElement(_doc, origninalSpaceUID);
                            if (originalSpace != null && originalSpace is SpatialElement)
                            {
                                _spatialElement = originalSpace as SpatialElement;
                            }
                            else
                            {
                                return;
                            }

                            _vGrid = new VirtualGrid(_doc, _spatialElement, host, fi.Symbol);

                            #region-----------------Wall based check-----------
                            _vGrid.WallBased = _gridInfo.WallBased;
                            _vGrid.wallEnd = _gridInfo.WallEnd;

                            // A fresh diffuser insert manager replaces any existing one, so a
                            // reference plane on the old manager is not carried over.
                            insertManager = new DiffuserInsertManager();
                            insertManager.WallBased = _gridInfo.WallBased;
                            insertManager.Host = host;
                            #endregion
                            XYZ vectorToSpace = _vGrid.GetVectorFromWallToSpatialElement();
                            if (vectorToSpace != null)
                            {
                                insertManager.VectorToSpace = vectorToSpace;
                            }
                            #region-----------Reference Plane-------
                            if (_gridInfo.WallBased && insertManager.RPlane == null)
                            {
                                if (_gridInfo.ReferencePlaneId != -1)
                                {
                                    Element refPlane = ElementInfoCS.GetElement(_doc, _gridInfo.ReferencePlaneId);
                                    if (refPlane is ReferencePlane)
                                    {
                                        insertManager.RPlane = refPlane as ReferencePlane;
                                    }
                                }
                            }
                            #endregion
                            _vGrid.SetInfo(_gridInfo);

                            MepSchemaSubclass elementSchema = Serializer.DeserializeXml(mepSchemaString, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                            if (elementSchema != null)
                            {
                                GroupToGroupBinding elementSchemaBinding = elementSchema.binding;
                                _vGrid.Binding = elementSchemaBinding;
                                _vGrid.GroupID = groupID;
                            }

                            string extendedInfoString = entity.Get<string>("ExtendInfo");
                            if (!String.IsNullOrWhiteSpace(extendedInfoString))
                            {
                                try
                                {
                                    LockedGroupExtendInfo extendedInfo = Serializer.DeserializeXml(extendedInfoString,
                                   typeof(LockedGroupExtendInfo)) as LockedGroupExtendInfo;
                                    if (extendedInfo != null)
                                    {
                                        ExtendedInfo = extendedInfo;
                                    }
                                }
                                catch
                                {
                                }

                            }

                        }
                        else
                        {
                            // When the persisted IDs resolve to no elements, the stored reference
                            // plane of a wall-based grid is deleted. A null element list leaves it
                            // alone, and any failure is swallowed.
                            if (elements != null && elements.Count == 0)
                            {


                                try
                                {
                                    if (_gridInfo.WallBased && insertManager.RPlane == null)
                                    {
                                        if (_gridInfo.ReferencePlaneId != -1)
                                        {
                                            Element refPlane = ElementInfoCS.GetElement(_doc, _gridInfo.ReferencePlaneId);
                                            if (refPlane is ReferencePlane)
                                            {
                                                ElementInfoCS.DeleteElement(refPlane);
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
                }
                else//not local group
                {
                    // Mirrors the GroupingSchema path of Initalize, except that members come from
                    // persisted IDs without reconciliation and the grid is built only if the
                    // original space is found.
                    bindingManager = new InversedBindingController();

                    _ediditingElementDirectly = true;

                    _schema = GroupingSchema.GetSchema();
                    entity = _vgSubComponent.GetEntity(_schema);

                    if (entity.IsValid())
                    {
                        _vGridID = entity.Get<string>("GroupName");
                        string elementSchemaString = entity.Get<string>("TypeName");
                        MepSchemaSubclass elementSchema = Serializer.DeserializeXml(elementSchemaString, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                        if (elementSchema != null && elementSchema.XIndex != -1 && elementSchema.YIndex != -1)
                        {
                            Binding = elementSchema.binding;
                            _gridInfo = elementSchema.GridInfo;
                            ExtendedInfo = elementSchema.ExtendInfo;
                        }
                        if (_gridInfo != null)
                        {
                            _gridInfo.Use_Predefined_Number = true;
                            Element el = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                            if (el != null && el is Wall)
                            {
                                host = el as Wall;
                            }

                            GroupProjectInfoPersistence projectInfoPersistence = GroupProjectInfoPersistence.Init(_doc, true);
                            List<int> groupIds = projectInfoPersistence.GetGroupIds(_vGridID);

                            List<FamilyInstance> elements = InsertElements.HiddenGroup.InsertMehods.GetGroupElements(_doc,
                                groupIds);
                            vgElements = InsertElements.Grouping.RvtGroup.GetGroupElementsXY(elements);

                            string origninalSpaceUID = InsertMehods.GetOriginalSpaceUID(fi);
                            Element originalSpace = ElementInfoCS.GetElement(_doc, origninalSpaceUID);
                            if (originalSpace != null && originalSpace is SpatialElement)
                            {
                                _spatialElement = originalSpace as SpatialElement;
                                _vGrid = new VirtualGrid(_doc, _spatialElement, host, _vgSubComponent.Symbol);

                                #region-----------------Wall based check-----------
                                _vGrid.WallBased = GridInfo.WallBased;
                                _vGrid.wallEnd = GridInfo.WallEnd;
                                insertManager.WallBased = GridInfo.WallBased;
                                insertManager.Host = host;
                                #endregion

                                XYZ vectorToSpace = _vGrid.GetVectorFromWallToSpatialElement();
                                if (vectorToSpace != null)
                                {
                                    insertManager.VectorToSpace = vectorToSpace;
                                }

                                #region-----------Reference Plane-------
                                if (GridInfo.WallBased && insertManager.RPlane == null)
                                {
                                    if (GridInfo.ReferencePlaneId != -1)
                                    {
                                        Element refPlane = ElementInfoCS.GetElement(_doc, GridInfo.ReferencePlaneId);
                                        if (refPlane is ReferencePlane)
                                        {
                                            insertManager.RPlane = refPlane as ReferencePlane;
                                        }
                                    }
                                }
                                #endregion


                                _vGrid.SetInfo(_gridInfo);

                                if (elementSchema != null)
                                {
                                    Binding = elementSchema.binding;
                                    _vGrid.Binding = Binding;
                                    _vGrid.GroupID = VGridID;
                                }
                            }


                        }
                    }
                }


                #endregion
            }
        }

        /// <summary>
        /// Reconciles members found in the document with the persisted ID list. Found members
        /// missing from the list are deleted. Listed IDs with no found member are deleted by ID and
        /// removed from groupIds, which changes the caller's list. If the instance about to be
        /// deleted is _vgSubComponent, another member replaces it first. A null groupIds returns
        /// the input unchanged.
        /// </summary>
        private List<FamilyInstance> SynchronizeGroupElementsFromProjectInfo(List<FamilyInstance> vgGroupElements, List<int> groupIds, out bool allElementsDeleted)
        {
            allElementsDeleted = false;
            if (groupIds != null)
            {
                List<FamilyInstance> updatedList = new List<FamilyInstance>();
                int count = 0;
                // Walks backwards, so kept members end up in reverse order. With found IDs [5,6,7]
                // and persisted [5,7,9], updatedList becomes [7,5] and 6 is deleted.
                for (int i = vgGroupElements.Count - 1; i >= 0; i--)
                {
                    FamilyInstance fi = vgGroupElements[i];
                    if (fi != null && groupIds.Any(x => x == fi.Id.IntegerValue))
                    {
                        updatedList.Add(fi);
                    }
                    else
                    {
                        if (fi.Id != _vgSubComponent.Id)
                        {
                            ElementInfoCS.DeleteElement(fi.Document, fi);
                            fi = null;
                            count++;
                        }
                        else
                        {
                            // Picks the replacement before deleting the current instance: the
                            // first member unless that is the current one, else the last member.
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
                                ElementInfoCS.DeleteElement(fi.Document, fi);
                                fi = null;
                                count++;
                            }
                            catch
                            {
                            }
                        }

                    }
                }
                // The flag is set only when every found member was deleted. An empty input list
                // also sets it, since the count 0 equals the length 0.
                if (count == vgGroupElements.Count)
                {
                    allElementsDeleted = true;
                    return updatedList;
                }

                // Walks backwards so that RemoveAt does not shift IDs still to be visited. In the
                // example above, ID 9 is deleted and groupIds becomes [5,7].
                for (int i = groupIds.Count - 1; i >= 0; i--)
                {
                    if (!vgGroupElements.Any(x => x != null && x.Id.IntegerValue == groupIds[i]))


                    {
                        ElementId id = new ElementId(groupIds[i]);
                        // An ID of -1 is skipped.
                        if (id.IntegerValue != -1)
                        {
                            // Before a listed element is deleted, the current instance is switched
                            // away from it, using the same first-or-last choice as above.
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
                            ElementInfoCS.DeleteElement(Doc, id);
                            groupIds.RemoveAt(i);
                        }

                    }

                }

                return updatedList;

            }
            return vgGroupElements;
        }

        /// <summary>
        /// Builds an X-by-Y array of the members' current positions. The size comes from the true
        /// counts, or from Number_X/Number_Y when both true counts are 0. If grouping the locations
        /// along YVec gives exactly one group per X column, positions are copied group by group.
        /// Otherwise each member goes to the slot given by its stored 1-based indices. Slots
        /// nothing is placed in stay null.
        /// </summary>
        public XYZ[,] GetCoords()
        {
            List<List<XYZ>> coordsSort = PlacementGridUtilities.GroupByCoords
                (InsertedElement.ToFamilyInstances(vgElements), _gridInfo.Origin, _gridInfo.YVec);
            int xItemCount = _gridInfo.X_Number_True;
            int yItemCount = _gridInfo.Y_Number_True;

            if (yItemCount == 0 && xItemCount == 0)
            {
                xItemCount = _gridInfo.Number_X;
                yItemCount = _gridInfo.Number_Y;
            }

            XYZ[,] svgCoords = new XYZ[xItemCount, yItemCount];
            if (coordsSort.Count == svgCoords.GetLength(0))
            {
                for (int i = 0; i < svgCoords.GetLength(0); i++)
                {
                    for (int j = 0; j < svgCoords.GetLength(1); j++)
                    {
                        // Columns shorter than the Y count leave their trailing slots null.
                        if (j <= coordsSort[i].Count - 1)
                        {
                            svgCoords[i, j] = coordsSort[i][j];
                        }
                    }
                }
            }
            else
            {
                bool[,] addedElementsCheck = new bool[xItemCount, yItemCount];
                List<InsertedElement> removeElements = new List<InsertedElement>();

                foreach (InsertedElement ie in vgElements)
                {
                    if (ie != null)
                    {
                        XYZ p = MyGeometry.GetLocationPointPoint(ie.Fi);
                        // The stored indices are 1-based; for example, XIndex 2 and YIndex 3 fill
                        // slot [1,2].
                        int i = ie.XIndex - 1;
                        int j = ie.YIndex - 1;
                        // Members whose indices exceed the array, and any later member claiming a
                        // slot already filled, get no position.
                        if (i <= xItemCount - 1 && j <= yItemCount - 1)
                        {
                            if (!addedElementsCheck[i, j])
                            {
                                svgCoords[i, j] = p;
                                addedElementsCheck[i, j] = true;
                            }
                            else
                            {
                                removeElements.Add(ie);
                            }
                        }
                        else
                        {
                            removeElements.Add(ie);
                        }
                    }
                }
            }

            return svgCoords;
        }

        /// <summary>
        /// Moves members back to their computed positions inside one GlobalTransaction. Any error
        /// is swallowed and the transaction is committed anyway.
        /// </summary>
        public void UpdateMoveToPoints()
        {
            GlobalTransaction.StartTransaction();
            try
            {

                XYZ[,] svgCoords = GetCoords();
                PlacementGridUtilities.MoveXYElementsToPoints(this.vgElements, svgCoords);


            }
            catch
            {

            }
            GlobalTransaction.CommitTransaction();

        }

        /// <summary>
        /// Static counterpart of GetGroupElementsXY with the same behavior. Members without both
        /// stored indices are left out, and the stored location point is captured with each entry.
        /// </summary>
        public static List<InsertedElement> GetGroupElementsXYSt(List<FamilyInstance> groupElements)
        {
            List<InsertedElement> result = new List<InsertedElement>();
            int x;

            int y = -1;
            foreach (FamilyInstance groupFi in groupElements)
            {
                if (GetXYIndex(groupFi, out x, out y))
                {
                    result.Add(new InsertedElement(groupFi, MyGeometry.GetLocationPointPoint(groupFi), x, y));
                }
            }

            return result;
        }
        /// <summary>
        /// Turns family instances into indexed entries; an instance is included only when
        /// GetXYIndex succeeds for it.
        /// </summary>
        public List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements)
        {
            List<InsertedElement> result = new List<InsertedElement>();
            int x;

            int y = -1;
            foreach (FamilyInstance groupFi in groupElements)
            {
                if (GetXYIndex(groupFi, out x, out y))
                {
                    result.Add(new InsertedElement(groupFi, MyGeometry.GetLocationPointPoint(groupFi), x, y));
                }
            }

            return result;
        }
        /// <summary>
        /// Reads the X/Y indices from the instance's VGridSchema ElementInfo XML. Returns true only
        /// when both are set, that is not -1. A missing entity, failed deserialization or any
        /// exception returns false with both outputs -1.
        /// </summary>
        private static bool GetXYIndex(FamilyInstance groupFi, out int x, out int y)
        {
            x = -1;
            y = -1;

            try
            {
                var schema = VGridSchema.GetSchema();
                if (schema != null)
                {
                    var entity = groupFi.GetEntity(schema);
                    if (entity != null && entity.IsValid())
                    {


                        string mepSchemaString = entity.Get<string>("ElementInfo");
                        MepSchemaSubclass mep = Serializer.DeserializeXml(mepSchemaString, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                        if (mep != null && mep.XIndex != -1 && mep.YIndex != -1)
                        {
                            x = mep.XIndex;
                            y = mep.YIndex;
                            return true;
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
        /// Does nothing for a locked grid or one that was never loaded. Otherwise it rebuilds the
        /// grid, reloads from the returned instance, which may differ from the current one,
        /// commits, and refreshes the active view.
        /// </summary>
        public void Update()
        {
            if (_vGrid != null && !IsLocked)
            {
                GlobalTransaction.StartTransaction();
                try
                {
                    FamilyInstance fi = UpdateVirtualGrid(this.VgElements, _gridInfo, VGridID, _vGrid.Binding);
                    if (fi != null)
                    {
                        Initalize(fi);
                    }
                }
                catch {}
                GlobalTransaction.CommitTransaction();
                var uIDocument = new UIDocument(_doc);
                uIDocument.RefreshActiveView();
            }
        }
        private void SetVgridID(string groupID)
        {

        }
        /// <summary>
        /// Applies only when elements are not edited directly. It writes a placeholder-to-object
        /// binding for the named group into the members' stored data and sets it on the grid
        /// object; the manager's own Binding property is left unchanged.
        /// </summary>
        public void BindToGroup(string groupName)
        {
            if (!EdiditingElementDirectly)
            {
                GroupToGroupBinding groupToGroupBinding = new GroupToGroupBinding(GroupToGroupBindingType.PlaceHolderToObject, groupName);
                InsertElements.Grouping.RvtGroup.MakeGroupSubcomponents(VgElements, VGridID, _gridInfo, _spatialElement, groupToGroupBinding, ExtendedInfo);
                _vGrid.Binding = groupToGroupBinding;
            }
        }
        
        /// <summary>
        /// Refreshes the grid against the current space first, then shows the parameter form. If
        /// the user accepts and the grid is unlocked, it rebuilds from VGrid.GridInfo, reloads,
        /// rechecks the binding and saves defaults. A locked grid only rewrites the members' stored
        /// data. Cancelling returns Cancelled before the temporary floor is deleted; other outcomes
        /// delete it and return Succeeded.
        /// </summary>
        public Result ShowChangeParametersForm(string formCaption="")
        {
            RefreshVGridIfSpaceChanged(_doc, this);
            bool isCanceled = false;
            if (GridInfo.PromptUserToUpdateParameters(_doc, this, out isCanceled, formCaption))//show form
            {
                //Update virtual grid
                if (!IsLocked)
                {
                    // The form writes its edits into VGrid.GridInfo, so that object is taken as
                    // the new grid info before rebuilding.
                    _gridInfo = VGrid.GridInfo;
                    FamilyInstance newFi = UpdateVirtualGrid(VgElements, GridInfo, VGridID, _vGrid.Binding);
                    if (newFi != null)
                    {
                        Initalize(newFi);
                    }
                    CheckBinding(_vGrid.Binding);
                    GridInfo.SaveVirtualGridDefaults();
                }
                else
                {
                    InsertElements.Grouping.RvtGroup.MakeGroupSubcomponents(VgElements, VGridID, _vGrid.GridInfo, _spatialElement, _vGrid.Binding, ExtendedInfo);
                }
            }
            else
            {
                if (isCanceled)
                {
                    return Result.Cancelled;
                }
                GridInfo.SaveVirtualGridDefaults();
            }

            #region-------Delete temporary floor
            if (insertManager.TmpFloor != null)
            {
                ElementInfoCS.DeleteElement(insertManager.TmpFloor);
            }
            #endregion

            return Result.Succeeded;
        }
        /// <summary>
        /// Grid values come from vgManager. The level elevation, wall lookup, reference plane and
        /// vector use this instance's fields; ShowChangeParametersForm passes this, so both are the
        /// same object there. Returns the member instance as it stands after the rebuild, which may
        /// have been replaced.
        /// </summary>
        public FamilyInstance RefreshVGridIfSpaceChanged(Document doc, VirtualGridManager vgManager, bool checkBinding=true)
        {
            vgManager.VGrid.SetInfo(vgManager.GridInfo);
            vgManager.VGrid.PreTrigger(doc);
            double levelElev = 0;
            try
            {
                levelElev = ElementInfoCS.GetLevel(_spatialElement).Elevation;
            }
            catch { }
            // For a grid without a wall, the origin is lifted to level plus elevation; for
            // example, level 3.0 and Diffuser_Elevation 2.7 give Z 5.7. A wall-based grid keeps
            // its origin and copies the grid's vectors into GridInfo instead.
            if (!vgManager.VGrid.WallBased)
            {

                vgManager.VGrid.origin = new XYZ(vgManager.VGrid.origin.X, vgManager.VGrid.origin.Y,
                levelElev + vgManager.VGrid.Diffuser_Elevation);
            }else
            {
                
                vgManager.VGrid.GridInfo.XVec = vgManager.VGrid.xVec;
                vgManager.VGrid.GridInfo.YVec = vgManager.VGrid.yVec;
            }
            
            // Origin, length and width recalculated by PreTrigger are copied into GridInfo before
            // the rebuild reads them.
            vgManager.VGrid.GridInfo.Origin = vgManager.VGrid.origin;
            vgManager.VGrid.GridInfo.Length = vgManager.VGrid.Length;
            vgManager.VGrid.GridInfo.Width = vgManager.VGrid.Width;
            #region---Update reference Plane----
            try
            {
                if (GridInfo.WallBased)
                {
                    Wall host = null;
                    Element el = ElementInfoCS.GetElement(DocumentManager.GetAllDocuments(_doc), _gridInfo.WallId);
                    if (el != null && el is Wall)
                    {
                        host = el as Wall;
                    }
                    if (host != null && insertManager != null)
                    {
                        // The reference plane ends are moved only when the wall lives in another
                        // document. For example, origin (0,0,0), XVec (1,0,0) and Length 12 put
                        // the bubble end at (12,0,0) and the free end at the origin.
                        if (_doc.PathName != host.Document.PathName)
                        {
                            insertManager.RPlane.BubbleEnd = GridInfo.Origin
                                + GridInfo.XVec * GridInfo.Length;
                            insertManager.RPlane.FreeEnd = GridInfo.Origin;
                        }
                    }
                }
            }
            catch { }

            #endregion
            #region
            try
            {
                insertManager.VectorToSpace = vgManager.VGrid.GetVectorFromWallToSpatialElement();
            }
            catch { }
            
            #endregion
            // The rebuild runs only if the grid is unlocked, since UpdateVirtualGridProxy checks
            // IsLocked.
            vgManager.UpdateVirtualGridProxy(vgManager.VGrid.GridInfo,
                vgManager.VGridID, vgManager.Binding, true);
            if (checkBinding)
            {
                vgManager.CheckBinding(vgManager.Binding);
            }
           
            return vgManager._vgSubComponent;
        }
        /// <summary>
        /// Stores the given grid info and rebuilds inside one transaction, then refreshes the
        /// active view. The rebuild uses VGridID and _vGrid.Binding rather than the groupID and
        /// binding arguments, and overideWidthLength is not read.
        /// </summary>
        public void UpdateVirtualGridProxy(VirtualGridInfo gridInfo, string groupID = "", GroupToGroupBinding binding = null, bool overideWidthLength = true)
        {
            if (!IsLocked)
            {
                _gridInfo = gridInfo;
                GlobalTransaction.StartTransaction();
                try
                {
                    FamilyInstance fi = UpdateVirtualGrid(VgElements, _gridInfo, VGridID, _vGrid.Binding);
                    if (fi != null)
                    {
                        Initalize(fi);
                    }
                }
                catch { }
                GlobalTransaction.CommitTransaction();
                var uIDocument = new UIDocument(_doc);
                uIDocument.RefreshActiveView();
            }
            
        }
        /// <summary>
        /// Recalculates coordinates from gridInfo, adds, removes or reuses members to match the
        /// number of valid coordinates, moves them, and flips free-standing ones. Reassigning the
        /// VgElements parameter does not change the vgElements field, so callers run Initalize on
        /// the returned instance to reload the list. Returns null when no members remain.
        /// </summary>
        public FamilyInstance UpdateVirtualGrid(List<InsertedElement> VgElements, VirtualGridInfo gridInfo, string groupID = "", GroupToGroupBinding binding = null)
        {

            _vGrid.gridType = gridInfo.GridType;
            _vGrid.PreTrigger(_doc);
            _vGrid.SetInfo(gridInfo);
            XYZ[,] p = _vGrid.CalculateCoordinates(true);
            Level level = ElementInfoCS.GetLevel(_vgSubComponent);
            // Only non-null coordinates count, so the member count follows the cells that are
            // actually placed.
            int svgSize = PlacementGridUtilities.GetValidCoordinatesCount(p);
            FamilyInstance updatedfi = _vgSubComponent;
            if (!_ediditingElementDirectly)
            {

                // Outside direct editing, members are updated under the grid's own group ID. Their
                // grid data is then rewritten with the groupID argument and the given binding.
                VgElements = InsertElements.Grouping.RvtGroup.UpdateGroupElementsXYAuto(InsertManager, ref updatedfi, VgElements, svgSize, p, Doc, VGridID, level,false);              
                _vGrid.SetParametersForUpdatedElements(VgElements);
                InsertElements.Grouping.RvtGroup.MakeGroupSubcomponents(VgElements, groupID, _vGrid.GridInfo, _spatialElement, binding, ExtendedInfo);
            }
            else
            {
                // In direct editing, the bound group's name, or an empty string when there is no
                // binding, is passed where the group ID would go. The existing members are moved
                // before the update, and the binding is checked afterwards.
                string bindsToGroup = "";
                if (this.Binding != null)
                {
                    bindsToGroup = this.Binding.BindsToGroup;
                }
                PlacementGridUtilities.MoveXYElementsToPoints(this.vgElements, p);

                VgElements = InsertElements.Grouping.RvtGroup.UpdateGroupElementsXYAuto(InsertManager, ref updatedfi, VgElements, svgSize, p, Doc, bindsToGroup, level,
                    false, true, true, this);
                CheckBinding(this.Binding);
                
                
                _vGrid.SetParametersForUpdatedElements(VgElements);
                
            }
            // A final move places every member, including newly created ones, on its computed
            // point.
            PlacementGridUtilities.MoveXYElementsToPoints(VgElements, p);
            FlipFamilyInstacesIfNeeded(VgElements);
            if (VgElements.Count > 0)
            {

                return updatedfi;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// Only instances that have no host, no host face and a family with hosting behavior None
        /// are flipped. Each instance has its own try, so one failure does not stop the rest.
        /// </summary>
        public void FlipFamilyInstacesIfNeeded(List<InsertedElement> insertedElements)
        {
            try
            {
                foreach (var item in insertedElements)
                {
                    try
                    {
                        if (item != null && item.Fi!=null && item.Fi.Host == null && item.Fi.HostFace == null && item.Fi.Symbol!=null
                            && ElementInfoCS.GetFamilyHostingBehavior(item.Fi.Symbol) == FamilyHostingBehavior.None)
                        {

                            FlipWorkPlane(item.Fi);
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
        /// Flips only when flipping is allowed and the plane is not already flipped, so repeated
        /// calls never flip it back.
        /// </summary>
        private static void FlipWorkPlane(FamilyInstance famInstance)
        {
            try
            {
                if (famInstance != null && famInstance.CanFlipWorkPlane && !famInstance.IsWorkPlaneFlipped)
                {
                    try
                    {
                        famInstance.IsWorkPlaneFlipped = true;
                    }
                    catch { }

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Validates a value typed into the parameter form, chosen by its parameter name, and shows
        /// a message for most rejections. Distances_Round_To_True rejects values of 0 or less
        /// without a message. Unknown names accept 0 but reject negatives.
        /// </summary>
        public bool CheckRule(string ruleName, double value)//is value valid?
        {
            switch (ruleName)
            {
                case "Diffuser_Elevation":
                    if (value < 0)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageMustBePositiveNumber"), MessageBoxIcon.Exclamation);
                        return false;
                    }
                    XYZ p = MyGeometry.GetLocationPointPoint(_vgSubComponent);
                    // The level is taken from the space at the instance's point; with no level,
                    // the base elevation stays 0.
                    Level _el = _vGrid.GetLevelFromSpace(p);
                    double _elev = 0;
                    if (_el != null)
                    {
                        _elev = _el.Elevation;
                    }

                    if (_spatialElement != null && p != null)
                    {
                        // The entered value is converted from display units to API length units
                        // before the space test.
                        double elevSvg = MyUnit.CovertToAPI(value, _doc, UnitType.UT_Length);
                        if (GridInfo.WallBased)
                        {
                            // Wall-based grids test the elevation along the vector from wall to
                            // space. Other grids test the instance's X/Y at level plus elevation
                            // against the space.
                            if (VGrid.IsPointInSpaceInStartMidlleOrEnd(VGrid.GetVectorFromWallToSpatialElement(),
                                elevSvg))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            p = new XYZ(p.X, p.Y, elevSvg + _elev);
                            if (SpatialElementUtilities.IsPointInSpatialElement(_spatialElement, p))
                            {
                                return true;
                            }
                        }
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageElementOffsetIsOutOfSpace"), MessageBoxIcon.Exclamation);
                        return false;
                    }
                    // If the space or the point is missing, no space test is made and the value is
                    // accepted.
                    break;
                case "Distances_Round_To_True":

                    if (value <= 0)
                    {
                        return false;
                    }
                    break;
                case "Distances_Round_To":

                    if (value <= 0)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageFactorOfDistanceGtZero"), MessageBoxIcon.Exclamation);
                        return false;
                    }
                    break;
                case "Number_X":
                    if (value <= 0)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageMustBePositiveNumber"), MessageBoxIcon.Exclamation);
                        return false;
                    }
                    break;
                case "Number_Y":
                    if (value <= 0)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageMustBePositiveNumber"), MessageBoxIcon.Exclamation);
                        return false;
                    }
                    break;


                default:
                    if (value < 0)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageMustBePositiveNumber"), MessageBoxIcon.Exclamation);
                        return false;
                    }
                    break;
            }


            return true;
        }
        /// <summary>
        /// Returns null when there is no binding controller, the grid is locked, or the check
        /// throws; the exception is logged. The argument is not used, because the controller reads
        /// the binding from this manager.
        /// </summary>
        public List<InsertedElement> CheckBinding(GroupToGroupBinding groupToGroupBinding)
        {
            try
            {
                if (bindingManager != null && !IsLocked)
                {
                    return bindingManager.CheckBinding(this);
                }
            }
            catch(Exception ex) {
                DebugUtilities.WriteLine("public void CheckBinding(GroupToGroupBinding groupToGroupBinding)", ex);
            }

            return null;
        }
        /// <summary>
        /// Adjusts Diffuser_Elevation so the grid follows a point p. maxChange is p.Z minus (level
        /// + current elevation), so the test point's Z always equals p.Z. For example, level 0,
        /// elevation 8 and p.Z 9 give maxChange 1. If the space-based elevation check returns a Z
        /// within 0.01 of 9, the elevation becomes 9. A null level from the space throws.
        /// </summary>
        public void RecalculateDiffuserElevation(XYZ p)
        {
            Level _el = _vGrid.GetLevelFromSpace(p);
            double _elev = _el.Elevation + GridInfo.Diffuser_Elevation;
            double maxChange = (p.Z - _elev);
            XYZ allignWithSprinkler = new XYZ(0, 0, _el.Elevation + GridInfo.Diffuser_Elevation + maxChange);
            //Get Elevation With Sprinklers taken into consideration
            XYZ p1 = SpecialGrid.GetElevationInSpace(_spatialElement, allignWithSprinkler);

            if (Math.Abs(allignWithSprinkler.Z - p1.Z) <= 0.01)
            {

                // Both branches add maxChange, so a negative change lowers the elevation by the
                // same amount.
                if (maxChange > 0)
                {
                    GridInfo.Diffuser_Elevation += (maxChange);
                }
                else
                {
                    GridInfo.Diffuser_Elevation += (maxChange);
                }
            }

            // For wall-based grids the elevation is replaced afterwards: by 0 when elevation
            // changes are not allowed, otherwise by p's distance to the working plane, whose
            // normal is XVec × YVec through Origin.
            if (GridInfo.WallBased)
            {
                if (!CanChangeElementElevation)
                {
                    GridInfo.Diffuser_Elevation = 0;
                }
                else
                {
                    XYZ pOnWorkingPlane = MyGeometry.PointProjectionOnPlane(GridInfo.XVec.CrossProduct(
                         GridInfo.YVec), GridInfo.Origin, p);
                    if (pOnWorkingPlane != null)
                    {
                        GridInfo.Diffuser_Elevation = pOnWorkingPlane.DistanceTo(p);
                    }
                }
            }

        }
    
    }
}
