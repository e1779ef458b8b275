/*
 * Holds two strings, Manufacturer and HostType, read from XML elements of those names. Each setter
 * ignores null or empty input, so a property starts as an empty string and keeps its last
 * non-empty value.
 */
using System.Xml.Serialization;

namespace LoadFamily.XMLDataSellClases
{
    public class Params
    {
        private string manufacturer = string.Empty;
        private string hostType = string.Empty;

        [XmlElement(ElementName = "Manufacturer")]
        public string Manufacturer
        {
            get { return manufacturer; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    manufacturer = value;
                }
            }
        }

        [XmlElement(ElementName = "HostType")]
        public string HostType
        {
            get { return hostType; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    hostType = value;
                }
            }
        }
    }
}
