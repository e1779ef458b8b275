/*
 * XML-serializable root. Its KeyData items are written as flat Elements entries, and the list
 * starts empty rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.KeyNotes
{
    public class KeyDataFile
    {
        [XmlElement]
        public List<KeyData> Elements;
        public KeyDataFile()
        {
            Elements = new List<KeyData>();
        }
    }
}
