/*
 * Names one family type and lists its parameters for the catalogue XML, with a modify-form status
 * element and a comparison result kept only in memory.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LoadFamily.XMLDataClases
{
    public class oType
    {
        string typeName = string.Empty;

        [XmlElement(ElementName = "Name")]
        public string TypeName { get { return typeName; } set { typeName = value; } }


        List<ParameterData> parameters;

        /// <summary>
        /// XmlElement on a list writes each item as its own Parameters element directly inside the
        /// type, with no wrapping element. The list is null on a new instance.
        /// </summary>
        [XmlElement(ElementName = "Parameters")]
        public List<ParameterData> Parameters { get { return parameters; } set { parameters = value; } }

        // The modify form's state of the type and the comparison with the library's copy.
        [XmlElement(ElementName = "TypeStatus")]
        public Tallenex.Revit.SmartBrowser.ModifyManager.FamilyAndTypeInfo TypeStatus;

        [XmlIgnore]
        public FamilyComparisionResult comparisionResult;

    }


}
