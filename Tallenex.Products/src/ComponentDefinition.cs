/*
 * Holds the shared identity of a component as XML attributes: its Id, Name and major version;
 * Component instances refer to one, and ComponentDefinitions finds one by Id.
 */
using System.Xml.Serialization;

namespace Tallenex.Products
{
    public class ComponentDefinition
    {
        [XmlAttribute]
        public string Id;
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public int VersionMajor;

        [System.ObsoleteAttribute("This contructor used for Xml deserialization only.")]
        public ComponentDefinition()
        {
        }

        /// <summary>
        /// The title argument is stored in Name, which Component.DisplayName falls back to.
        /// </summary>
        public ComponentDefinition(string id, string title, int versionMajor)
        {
            this.Id = id;
            this.Name = title;
            this.VersionMajor = versionMajor;
        }
        public override string ToString()
        {
            return GetType().Name + "(Id = '" + this.Id + "', Name = '" + this.Name + "', VersionMajor = '" + this.VersionMajor + "')";
        }
    }
    
}
