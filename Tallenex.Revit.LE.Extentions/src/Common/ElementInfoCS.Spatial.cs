using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class ElementInfoCS
    {
        /// <summary>
        /// The element's room number (Item1I), its room or space (Item2) and its data (Item3).
        /// </summary>
        public class RoomNumberData
        {
            public string Item1I;
            public SpatialElement Item2;
            public ElementInfoCS Item3;
        }

        /// <summary>
        /// All the element's data.
        /// </summary>
        public ElementInfoCS(Element element) : this(element, true)
        {
        }

        /// <summary>
        /// The element's data, its room and space looked up in the linked documents too; an element
        /// of a linked model that has none there gets the room or space of the host model at its
        /// place.
        /// </summary>
        public ElementInfoCS(Element element, List<Document> linkedDocuments, bool initFull, List<LinkedDocumentInformation> linkedDocumentInformationData)
        {
            elementDocument = element?.Document;
            InitalizeFieldsByGroups(element, linkedDocuments, initFull, initFull ? AllFieldGroups : ElementFieldGroups.Common);
            LinkedDocumentInformation link = linkedDocumentInformationData?.FirstOrDefault(info => info.instance != null && info.document.Equals(element.Document));
            XYZ point = link == null || Room != null || Space != null ? null : MyGeometry.GetLocationPointPoint(element);
            if (point != null)
            {
                XYZ hostPoint = link.instance.GetTransform().OfPoint(point);
                Room = link.instance.Document.GetRoomAtPoint(hostPoint);
                Space = link.instance.Document.GetSpaceAtPoint(hostPoint);
            }
        }

        public static ElementInfoCS ParseTostruct(Element element)
        {
            return new ElementInfoCS(element, true);
        }

        /// <summary>
        /// The element's space, else its room (its room first when roomFirst is set).
        /// </summary>
        public SpatialElement GetSpatialElement(bool roomFirst = false)
        {
            return GetSpatialElement(this, roomFirst);
        }

        /// <summary>
        /// The number of the element's room or space, looked up in the documents when the element
        /// has none yet; null when it is in none.
        /// </summary>
        public RoomNumberData GetRoomNumber(List<Document> allDocuments, bool roomFirst)
        {
            if (Room == null && Space == null && _Element != null)
                InitializeGroups(allDocuments, ElementFieldGroups.Architectural | ElementFieldGroups.Mechanical);
            SpatialElement spatialElement = GetSpatialElement(roomFirst);
            return spatialElement == null ? null : new RoomNumberData { Item1I = spatialElement.Number, Item2 = spatialElement, Item3 = this };
        }

        /// <summary>
        /// The value of a number parameter that has one; null otherwise.
        /// </summary>
        public static double? GetParameterValueAsDoubleNullable(Parameter parameter)
        {
            return parameter != null && parameter.HasValue && parameter.StorageType == StorageType.Double ? parameter.AsDouble() : (double?)null;
        }

        public static double? GetParameterValueAsDoubleNullable(Element element, BuiltInParameter parameter)
        {
            return GetParameterValueAsDoubleNullable(element?.get_Parameter(parameter));
        }

        public static double GetParameterValueAsDoubleNotNullable(Element element, string parameterName)
        {
            return GetParameterValueAsDoubleNullable(GetParameter(element, parameterName)) ?? 0;
        }

        /// <summary>
        /// Whether the Yes/No parameter of the element (or of its type) is set.
        /// </summary>
        public static bool GetParameterValueAsBooleanNotNullable(Element element, string parameterName)
        {
            bool isType = false;
            Parameter parameter = GetParameter_InstanceOrType(element, parameterName, ref isType);
            return parameter != null && parameter.StorageType == StorageType.Integer && parameter.AsInteger() != 0;
        }

        /// <summary>
        /// The instance's parameter of the name, else its type's (isTypeParameter then set).
        /// </summary>
        public static Parameter GetParameter_InstanceOrType(Element element, string parameterName, ref bool isTypeParameter)
        {
            Parameter parameter = element.LookupParameter(parameterName);
            isTypeParameter = parameter == null;
            return parameter ?? GetObjectTypeAsElement(element)?.LookupParameter(parameterName);
        }

        /// <summary>
        /// Gives the target the values of the source's writable instance parameters that it has.
        /// </summary>
        public static void CopyAllInstanceParameters(Element source, Element target)
        {
            foreach (Parameter parameter in source.Parameters)
            {
                Parameter targetParameter = target.LookupParameter(parameter.Definition.Name);
                if (targetParameter != null && !targetParameter.IsReadOnly && parameter.HasValue)
                    SetParameterValue(targetParameter, GetParameterValue(parameter));
            }
        }
    }
}
