/*
 * A pair of strings, a name and a value, serialized as XML attributes. The parameterless
 * constructor, which XmlSerializer needs, leaves both as empty strings.
 */
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.KeyNotes
{
    public class PropertyData
    {
        [XmlAttribute]
        public string PropertyName = "";

        [XmlAttribute]
        public string PropertyValue = "";

        public PropertyData(string PropertyName, string PropertyValue)
        {
            this.PropertyName = PropertyName;
            this.PropertyValue = PropertyValue;
        }
        public PropertyData()
        {
        }
    }
}
