using System.Xml.Serialization;

namespace LoadFamily
{
    /// <summary>
    /// This object used to create a new DataFile
    /// </summary>
    public class ParameterData
    {
        /// <summary>
        /// All four fields are XML attributes, so they are written on one element per parameter.
        /// </summary>
        [XmlAttribute]
        public string ParameterName = string.Empty;

        [XmlAttribute]
        public string ParameterValue = string.Empty;

        [XmlAttribute]
        public bool ParameterIsInstance = false;

        /// <summary>
        /// True when the Revit storage type is Double; ParameterValue is still a formatted string.
        /// </summary>
        [XmlAttribute]
        public bool ParameterIsDouble = false;


        public ParameterData(string ParameterName, string ParameterValue, bool ParameterIsInstance, bool ParameterIsDouble)
        {
            this.ParameterName = ParameterName;
            this.ParameterValue = ParameterValue;
            this.ParameterIsInstance = ParameterIsInstance;
            this.ParameterIsDouble = ParameterIsDouble;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild instances when it reads
        /// the XML.
        /// </summary>
        public ParameterData()
        {

        }

    }
}
