/*
 * Holds an image reference stored as the text content of an XML element.
 */
using System.Xml.Serialization;

namespace LoadFamily.XMLDataSellClases
{
    public class Image
    {
        private string image = string.Empty;

        [XmlText]
        public string oImage 
        { 
            get
            {
                return this.image;
            }
            set
            {
                // Null or empty values are ignored, so the getter keeps the last non-empty value
                // or string.Empty and never returns null.
                if (!string.IsNullOrEmpty(value))
                {
                    this.image = value;
                }
            }
        }
    }
}
