/*
 * XML-serializable wrapper that maps repeated "Images" elements onto a list of Image objects.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace LoadFamily.XMLDataSellClases
{
    public class Images
    {
        [XmlElement(ElementName = "Images")]
        public List<Image> oImages { get; set; }
        public Images()
        {}
    }
}
