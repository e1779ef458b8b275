/*
 * Holds a list of File entries, which XmlSerializer writes as repeated sibling Files elements
 * without a wrapper.
 */
using System.Collections.Generic;

using System.Xml.Serialization;

namespace LoadFamily.XMLDataSellClases
{
    public class Files
    {
        private List<File> files;

        [XmlElement(ElementName = "Files")]
        public List<File> oFiles
        {
            get { return files; }
            set { files = value; }
        }

    }
}
