/*
 * Wraps a list of Image items, each written as a repeated Images element with no list wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LoadFamily.XMLDataSellClases
{
    public class Images
    {
        List<Image> image;

        [XmlElement(ElementName = "Images")]
        public List<Image> oImages { get { return image; } set { image = value; } }
    }
}
