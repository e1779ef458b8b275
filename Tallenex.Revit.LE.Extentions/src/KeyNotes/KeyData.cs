/*
 * XML-serialized keynote entry holding a key, a search string, a comment and property data. The
 * constructor makes Properties an empty list.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.KeyNotes
{
    public class KeyData
    {
        [XmlElement]
         public string Key = "";
        [XmlElement]
        public string SearcString = "";
        [XmlElement]
        public string Comment = "";
        public List<PropertyData> Properties;

        public KeyData()
        {
            Properties = new List<PropertyData>();
        }

 
    }
}
