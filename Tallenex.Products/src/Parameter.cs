/*
 * Stores one key and value pair as XML attributes; Parameters holds these for packages and
 * components and looks them up by Key.
 */
using System.Xml.Serialization;

namespace Tallenex.Products
{
    public class Parameter
    {
        [XmlAttribute]
        public string Key;
        [XmlAttribute]
        public string Value;

        /// <summary>
        /// Used only by XmlSerializer, which needs a parameterless constructor.
        /// </summary>
        [System.ObsoleteAttribute("This contructor used for Xml deserialization only.")]
        public Parameter()
        {
        }

        public Parameter(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public override string ToString()
        {
            return GetType().Name + "(Key = '" + Key + "', Value = '" + Value + "', )";
        }
    }
}
