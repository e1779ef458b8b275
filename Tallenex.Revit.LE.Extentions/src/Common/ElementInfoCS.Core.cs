using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common
{
    // The core of ElementInfoCS, missing from both copies of the class (045's and 021's), written
    // from the calls the other pieces make: the wrapped element and its fields (named as the element
    // grids' columns, which GetValueString reads by name), the constructor, reading and writing
    // parameters, the element's level, room and space, and its host's data.
    public partial class ElementInfoCS : IEquatable<ElementInfoCS>, ICloneable
    {
        /// <summary>
        /// Parameters holding an element's host id and its cost data; named as the fields they fill.
        /// </summary>
        public static string HostID_ParameterName = GlobalConstantsBid.HostID;
        public static string BID_Phase_ParameterName = "BID_Phase";
        public static string BID_Keynote_ParameterName = "BID_Keynote";

        private const ElementFieldGroups AllFieldGroups = ElementFieldGroups.Common | ElementFieldGroups.Architectural
            | ElementFieldGroups.Mechanical | ElementFieldGroups.Host | ElementFieldGroups.Cost | ElementFieldGroups.Assembly;

        private Element _Element;
        private Element _HostElement;
        private Document elementDocument;
        private bool readOnly;
        private Room _room;
        private Space _space;
        private Level _levelObject;
        private List<ElementInfo.Child> childs = new List<ElementInfo.Child>();

        public int Id;
        public string Document, Category, Family, Type, Mark, TypeMark, Level, Phase, Functionality;
        public string Department, RoomName, RoomNumber, SpaceName, SpaceNumber, ZoneName, SystemType, SystemName;
        public string HostID, HostCategory, HostFamily, HostType, HostMark, HostTypeMark, HostTypeKeyNote, HostComments;
        public string AssemblyCategory, AssemblyID, AssemblyType, AssemblyMark, AssemblyFamily;
        public string BID_Phase, BID_Keynote;
        public AdditionalObjects AdditionalProperties;

        /// <summary>
        /// The element's data: its common fields, or all its field groups when initFull is set.
        /// </summary>
        public ElementInfoCS(Element element, bool initFull)
        {
            elementDocument = element?.Document;
            InitalizeFieldsByGroups(element, null, initFull, initFull ? AllFieldGroups : ElementFieldGroups.Common);
        }

        /// <summary>
        /// For a subclass (ElementInfoAnalysis): no element, no fields filled.
        /// </summary>
        protected ElementInfoCS()
        {
        }

        public Room Room
        {
            get { return _room; }
            set { _room = value; }
        }

        public Space Space
        {
            get { return _space; }
            set { _space = value; }
        }

        public bool Equals(ElementInfoCS other)
        {
            return other != null && other.Id == Id && Equals(other.elementDocument, elementDocument);
        }

        /// <summary>
        /// The element's data with its host's fields filled.
        /// </summary>
        public static ElementInfoCS GetHostData(Element element)
        {
            ElementInfoCS elementInfo = new ElementInfoCS(element, false);
            elementInfo.InitializeHostFields();
            return elementInfo;
        }

        private void InitalizeCommonFields()
        {
            Document = _Element.Document.Title;
            Category = _Element.Category?.Name;
            string familyAndType = null;
            Space space = null;
            GetFamilyAndTypeInfo(_Element, ref Family, ref Type, ref familyAndType, ref space);
            Mark = GetParameterValueString(_Element, BuiltInParameter.ALL_MODEL_MARK);
            Element type = GetObjectTypeAsElement(_Element);
            if (type != null)
                TypeMark = GetParameterValueString(type, BuiltInParameter.ALL_MODEL_TYPE_MARK);
            _levelObject = GetLevel(_Element);
            Level = _levelObject?.Name;
            Phase = GetPhase(_Element)?.Name;
        }

        private void InitializeMechanicalFields()
        {
            Space space = _space ?? GetSpace(_Element);
            if (space != null)
            {
                _space = space;
                SpaceName = GetParameterValueString(space, BuiltInParameter.ROOM_NAME);
                SpaceNumber = GetParameterValueString(space, BuiltInParameter.ROOM_NUMBER);
                ZoneName = space.Zone?.Name;
            }
            SystemType = GetParameterValueString(_Element, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
            SystemName = GetParameterValueString(_Element, BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
        }

        private void InitializeHostFields()
        {
            SetHostData();
        }

        /// <summary>
        /// The space at the room's location point.
        /// </summary>
        private void SetSpaceByRoom()
        {
            XYZ point = (Room.Location as LocationPoint)?.Point;
            Space space = point == null ? null : _Element.Document.GetSpaceAtPoint(point);
            if (space != null)
                _space = space;
        }

        /// <summary>
        /// The function (interior, exterior...) of the element, or of its type.
        /// </summary>
        private static string GetExternalValue(Element element)
        {
            return GetParameterValueString(element, BuiltInParameter.FUNCTION_PARAM)
                ?? GetParameterValueString(GetObjectTypeAsElement(element), BuiltInParameter.FUNCTION_PARAM);
        }

        public static Element GetElement(Document document, ElementId id)
        {
            try
            {
                return document.GetElement(id);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElement(Document document, ElementId id)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// The element's type; null for an element without one.
        /// </summary>
        public static Element GetObjectTypeAsElement(Element element, Document document = null)
        {
            return element == null ? null : (document ?? element.Document).GetElement(element.GetTypeId());
        }

        public static ElementType GetObjectTypeAsElementType(Element element)
        {
            return GetObjectTypeAsElement(element) as ElementType;
        }

        /// <summary>
        /// The family and type names (of the element's type, or of a type element itself; else its
        /// category and name), the two joined by " : ", and the space a family instance is in.
        /// </summary>
        public static void GetFamilyAndTypeInfo(Element element, ref string familyName, ref string typeName, ref string familyAndTypeName, ref Space space)
        {
            ElementType type = element as ElementType ?? GetObjectTypeAsElementType(element);
            familyName = type != null ? type.FamilyName : element.Category?.Name;
            typeName = type != null ? type.Name : element.Name;
            familyAndTypeName = familyName + " : " + typeName;
            if (element is FamilyInstance instance)
                space = instance.Space;
        }

        /// <summary>
        /// The element's level: the one it is on, else the one a level parameter names.
        /// </summary>
        public static Level GetLevel(Element element)
        {
            if (element.Document.GetElement(element.LevelId) is Level level)
                return level;
            foreach (BuiltInParameter parameter in new[] { BuiltInParameter.LEVEL_PARAM, BuiltInParameter.FAMILY_LEVEL_PARAM, BuiltInParameter.RBS_START_LEVEL_PARAM, BuiltInParameter.ROOM_LEVEL_ID })
            {
                if (element.Document.GetElement(GetParameterValueAsElementId(element, parameter)) is Level parameterLevel)
                    return parameterLevel;
            }
            return null;
        }

        public string GetLevelName(Element element)
        {
            return GetLevel(element)?.Name;
        }

        private static Element GetMepCurveElement(InsulationLiningBase insulation)
        {
            return GetElement(insulation.Document, insulation.HostElementId);
        }

        public static Room GetRoom(Element element)
        {
            return RoomUtilities.GetRoom(element, true);
        }

        /// <summary>
        /// The element's room, else the room at its location point in one of the linked documents.
        /// </summary>
        public static Room GetRoom(Element element, List<Document> linkedDocuments)
        {
            Room room = GetRoom(element);
            XYZ point = (element.Location as LocationPoint)?.Point;
            if (room == null && point != null && linkedDocuments != null)
            {
                foreach (Document document in linkedDocuments)
                {
                    room = document.GetRoomAtPoint(point);
                    if (room != null)
                        break;
                }
            }
            return room;
        }

        /// <summary>
        /// The space a family instance is in, else the one at the element's location point.
        /// </summary>
        public static Space GetSpace(Element element, Phase phase = null)
        {
            if (element is Space space)
                return space;
            if (element is FamilyInstance instance && instance.Space != null)
                return instance.Space;
            XYZ point = (element.Location as LocationPoint)?.Point;
            return point == null ? null : phase == null ? element.Document.GetSpaceAtPoint(point) : element.Document.GetSpaceAtPoint(point, phase);
        }

        #region Parameters

        public static Parameter GetParameter(Element element, string parameterName)
        {
            return element?.LookupParameter(parameterName);
        }

        public static Parameter GetParameter(Element element, BuiltInParameter parameter)
        {
            return element?.get_Parameter(parameter);
        }

        /// <summary>
        /// The value as stored: a double (in internal units), an int, a string or an ElementId; null
        /// when there is no parameter or it has no value.
        /// </summary>
        public static object GetParameterValue(Parameter parameter)
        {
            if (parameter == null || !parameter.HasValue)
                return null;
            switch (parameter.StorageType)
            {
                case StorageType.Double: return parameter.AsDouble();
                case StorageType.Integer: return parameter.AsInteger();
                case StorageType.String: return parameter.AsString();
                case StorageType.ElementId: return parameter.AsElementId();
            }
            return null;
        }

        public static object GetParameterValue(Element element, string parameterName)
        {
            return GetParameterValue(GetParameter(element, parameterName));
        }

        public static object GetParameterValue(Element element, BuiltInParameter parameter)
        {
            return GetParameterValue(GetParameter(element, parameter));
        }

        /// <summary>
        /// A text value as it is, another value as the host shows it; null when there is no parameter.
        /// </summary>
        public static string GetParameterValueString(Parameter parameter)
        {
            return parameter == null ? null : parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
        }

        public static string GetParameterValueString(Element element, string parameterName)
        {
            return GetParameterValueString(GetParameter(element, parameterName));
        }

        public static string GetParameterValueString(Element element, BuiltInParameter parameter)
        {
            return GetParameterValueString(GetParameter(element, parameter));
        }

        public static int GetParameterValueAsInteger(Element element, BuiltInParameter parameter, int defaultValue)
        {
            Parameter p = GetParameter(element, parameter);
            return p != null && p.StorageType == StorageType.Integer ? p.AsInteger() : defaultValue;
        }

        /// <summary>
        /// The double value; 0 when there is none.
        /// </summary>
        public static double GetParameterValueAsDoubleNotNullable(Element element, BuiltInParameter parameter)
        {
            Parameter p = GetParameter(element, parameter);
            return p != null && p.StorageType == StorageType.Double ? p.AsDouble() : 0;
        }

        public static ElementId GetParameterValueAsElementId(Element element, BuiltInParameter parameter)
        {
            Parameter p = GetParameter(element, parameter);
            return p != null && p.StorageType == StorageType.ElementId ? p.AsElementId() : ElementId.InvalidElementId;
        }

        /// <summary>
        /// The value of the element's parameter, else of its type's; parameter is the one read.
        /// </summary>
        public static object GetParameterValueInstaceOrType(Element element, string parameterName, out Parameter parameter)
        {
            parameter = GetParameter(element, parameterName) ?? GetParameter(GetObjectTypeAsElement(element), parameterName);
            return GetParameterValue(parameter);
        }

        public static object GetParameterValueInstaceOrType(Element element, string parameterName)
        {
            return GetParameterValueInstaceOrType(element, parameterName, out Parameter parameter);
        }

        /// <summary>
        /// Sets the value, converted to the parameter's storage type. False when there is no
        /// parameter, it is read-only, or the value does not convert.
        /// </summary>
        public static bool SetParameterValue(Parameter parameter, object value)
        {
            try
            {
                if (parameter == null || parameter.IsReadOnly)
                    return false;
                switch (parameter.StorageType)
                {
                    case StorageType.Double: return parameter.Set(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    case StorageType.Integer: return parameter.Set(Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    case StorageType.String: return parameter.Set(Convert.ToString(value, CultureInfo.InvariantCulture));
                    case StorageType.ElementId: return parameter.Set(value as ElementId ?? new ElementId(Convert.ToInt32(value, CultureInfo.InvariantCulture)));
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetParameterValue(Parameter parameter, object value)  ", ex);
            }
            return false;
        }

        public static bool SetParameterValue(Element element, string parameterName, object value)
        {
            return SetParameterValue(GetParameter(element, parameterName), value);
        }

        public static bool SetParameterValue(Element element, BuiltInParameter parameter, object value)
        {
            return SetParameterValue(GetParameter(element, parameter), value);
        }

        #endregion
    }
}
