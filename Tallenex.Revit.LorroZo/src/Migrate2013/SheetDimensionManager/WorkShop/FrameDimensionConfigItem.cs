/*
 * Holds one frame-dimensioning setting: the dimensioning kind, where the dimension sits, its
 * distance from the frame and which Revit dimension type to use. The type is kept as an integer id
 * plus its unique id and name, so after XML serialization it can be found again by id or, failing
 * that, by name in a list supplied through SetDimensionTypes. Callers store a document with
 * InitProjectUnits before editing and copy the edited distance back with OnSaveProjectUnits; the
 * DimensionTypeId setter and SetDimensionTypes resolve against that stored document.
 * GetDimensionDistanceFromFrame turns the stored distance into a model distance for a given view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Dimensions;
using System.ComponentModel;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop
{
    public class FrameDimensionConfigItem
    {
        bool _readOnly;
        
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        public FrameDimensionType FrameDimensioningType { get; set; }

        [DisplayName("Dimensioning")]
        public string FrameDimensioningTypeName
        {
            // Read-only display text derived from FrameDimensioningType through the GetDescription
            // extension; having no setter, it is not restored from stored XML.
            get { return FrameDimensioningType.GetDescription(); }
        }

        FrameDimensionPositionType _positionType;

        [DisplayName("Position")]
        public FrameDimensionPositionType PositionType
        {
            get { return _positionType; }
            set { _positionType = value; }
        }

        double _distanceFromFrame;

        [DisplayName("Distance from Frame")]
        public double DistanceFromFrame
        {
            get { return _distanceFromFrame; }
            set { _distanceFromFrame = value; }
        }

        /// <summary>
        /// Editable copy of DistanceFromFrame that is excluded from XML; InitProjectUnits fills it
        /// and OnSaveProjectUnits copies it back, so edits made here are lost unless
        /// OnSaveProjectUnits runs.
        /// </summary>
        double _distanceFromFrameProjectUnits;

        [XmlIgnore]
        [DisplayName("Distance from Frame")]
        public double DistanceFromFrameProjectUnits
        {
            get { return _distanceFromFrameProjectUnits; }
            set { _distanceFromFrameProjectUnits = value; }
        }

        Document _doc;

        string _dimensionTypeUID = "";

        public string DimensionTypeUID
        {
            get { return _dimensionTypeUID; }
            set { _dimensionTypeUID = value; }
        }

        /// <summary>
        /// Stays -1 until a type is assigned; DimensionTypeId wraps this value, and
        /// SetDimensionTypes may overwrite it with the invalid-element integer.
        /// </summary>
        int _dimensionTypeID = -1;

        public int DimensionTypeID
        {
            get { return _dimensionTypeID; }
            set { _dimensionTypeID = value; }
        }

        [XmlIgnore]
        public ElementId DimensionTypeId
        {
            get { return new ElementId(DimensionTypeID); }
            set
            {
                // Null is ignored; otherwise the integer id is stored and UpdateTypeInfo refreshes
                // UID and name from the document last stored in _doc.
                if (value != null)
                {
                    DimensionTypeID = value.IntegerValue;
                    UpdateTypeInfo(_doc);
                }
            }
        }

        string _dimensionTypeName = "";

        public string DimensionTypeName
        {
            get { return _dimensionTypeName; }
            set { _dimensionTypeName = value; }
        }

        public FrameDimensionConfigItem()
        { 
        }

        public FrameDimensionConfigItem(FrameDimensionType dimType
            , ElementId dimensionTypeId
            , FrameDimensionPositionType position
            , double distanceFromFrame
            , bool readOnly)
        {
            FrameDimensioningType = dimType;
            // Assigned through the property rather than the field, so UpdateTypeInfo runs here
            // before InitProjectUnits or OnSaveProjectUnits has stored any document.
            DimensionTypeId = dimensionTypeId;
            PositionType = position;
            DistanceFromFrame = distanceFromFrame;

            _readOnly = readOnly;
        }

        public void InitProjectUnits(Document doc)
        {
            _doc = doc;
            // Copies the saved distance into the editable value; calling this again discards
            // unsaved edits.
            _distanceFromFrameProjectUnits = _distanceFromFrame;
        }

        public void OnSaveProjectUnits(Document doc)
        {
            _doc = doc;
            _distanceFromFrame = _distanceFromFrameProjectUnits;
        }

        public void UpdateTypeInfo(Document doc)
        {
            try
            {
                DimensionType dt = ElementInfoCS.GetElement(doc, DimensionTypeId) as DimensionType;
                // UID and name are overwritten only when the id resolves to a DimensionType; if
                // lookup fails or throws, both keep their previous values.
                if (dt != null)
                {
                    DimensionTypeUID = dt.UniqueId;
                    DimensionTypeName = dt.Name;
                }
            }
            catch { }
        }

        List<ElementIdAndName> _allDimensionTypes;

        [XmlIgnore]
        public List<ElementIdAndName> AllDimensionTypes
        {
            get { return _allDimensionTypes; }
            set { _allDimensionTypes = value; }
        }

        public void SetDimensionTypes(List<ElementIdAndName> dimTypes)
        {
            // The list has to be stored before GetDimensionType runs, because its name fallback
            // searches this list.
            _allDimensionTypes = dimTypes;
            try
            {
                DimensionType dt = GetDimensionType(_doc);
                if (dt != null)
                {
                    // Only the integer id is rewritten, so a type found by name replaces a stale
                    // id; UID and name are not refreshed here.
                    _dimensionTypeID = dt.Id.IntegerValue;
                }
                else
                {
                    // When neither the id nor the name resolves, the id becomes the
                    // invalid-element integer.
                    _dimensionTypeID = ElementId.InvalidElementId.IntegerValue;
                }
            }
            catch { }
        }

        internal DimensionType GetDimensionType(Document doc)
        {
            try
            {
                DimensionType rv = ElementInfoCS.GetElement(doc, DimensionTypeId) as DimensionType;
                if (rv != null)
                {
                    return rv;
                }
                else
                {
                    // Name fallback: if AllDimensionTypes is null or has no entry named
                    // DimensionTypeName, Find yields null, the dereference throws, and the catch
                    // below turns that into a null result.
                    return ElementInfoCS.GetElement(doc, AllDimensionTypes.Find(x => x.Name == DimensionTypeName).ElementID)
                        as DimensionType;
                }
            }
            catch
            { }
            return null;
        }

        public double GetDimensionDistanceFromFrame(Document doc
            , DimensionType dtSimple
            , View view
            , Line dimLine
            , ReferenceArray ra)
        {
            try
            {
                // With no type supplied, a temporary dimension is created on the given line and
                // references only to read the type the document assigns it; creating it changes
                // the document, so a Revit transaction must be open.
                if (dtSimple == null)
                {
                    Dimension d = null;
                    try
                    {
                        d = doc.Create.NewDimension(view, dimLine, ra);
                        if (d != null)
                        {
                            dtSimple = d.DimensionType;
                        }
                    }
                    catch { }
                    // Deletion sits outside the inner try, so the temporary dimension is removed
                    // even when reading its type failed.
                    if (d != null)
                    {
                        ElementInfoCS.DeleteElement(d);
                    }
                }
                if(dtSimple != null)
                {
                    // Scales the stored value by the type's snap distance and the view scale: snap
                    // distance 0.02, view scale 50 and DistanceFromFrame 2 give 0.02 × 50 × 2 = 2.
                    return DimensionsUtilities.GetDimensionSnapDistance(dtSimple)
                            * view.Scale
                            * DistanceFromFrame;
                }
            }
            catch { }
            // Reached when no dimension type was found or anything threw; DistanceFromFrame is
            // returned unscaled.
            return DistanceFromFrame;
        }
    }
}
