/*
 * Describes one component entry of a package: a ComponentDefinition plus its own minor and build
 * numbers, an optional Title and a Parameters list. XmlSerializer reads and writes the scalars as
 * attributes and Definition and Parameters as child elements. DisplayName and DisplayVersion build
 * the strings that Package.SaveToRegistry and InstalledPackageAnalizer store.
 */
using System.Xml.Serialization;
using Self = Tallenex.Products.Component;


namespace Tallenex.Products
{
    public class Component 
    {
        [XmlAttribute]
        public string Title;
        [XmlAttribute]
        public int VersionMinor;
        [XmlAttribute]
        public int VersionBuild;

        /// <summary>
        /// Both display properties dereference Definition, so it must be set before either is read.
        /// </summary>
        public ComponentDefinition Definition = null;

        public Parameters Parameters = new Parameters();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; other code should use the
        /// constructors below.
        /// </summary>
        [System.ObsoleteAttribute("This contructor used for Xml serialization only.")]
        public Component()
        {
        }

        public Component(ComponentDefinition definition, int versionMinor, int versionBuild)
        { 
            this.Definition = definition;
            this.VersionMinor = versionMinor;
            this.VersionBuild = versionBuild;
        }

        public Component(ComponentDefinition definition, string title, int versionMinor, int versionBuild)
        {
            this.Definition = definition;
            this.Title = title;
            this.VersionMinor = versionMinor;
            this.VersionBuild = versionBuild;
        }

        public string DisplayName
        {
            get
            {
                // A Title that is null, empty or only whitespace falls back to the definition's
                // Name; unlike Package.DisplayName, no version is appended.
                if (this.Title != null && this.Title.Trim() != "")
                {
                    return this.Title;
                }
                return this.Definition.Name;
            }
        }
        public string DisplayVersion
        {
            get
            {
                // Example: VersionMajor 22, VersionMinor 3 and VersionBuild 42 give "2022.3
                // (Build: 20100042)"; longer builds are not cut, so 123456 gives "201123456".
                return "20" + this.Definition.VersionMajor.ToString() + "." + this.VersionMinor.ToString() + " (Build: 201" + this.VersionBuild.ToString().PadLeft(5, '0') + ")";
            }
        }

        public override string ToString()
        {
            // Null members show as empty text between the quotes, because string concatenation
            // treats null as empty.
            return GetType().Name + "(Definition = '" + this.Definition + "', Title = '" + this.Title + "', VersionMinor = '" + this.VersionMinor + "', VersionBuild = '" + this.VersionBuild + "', Parameters = '" + this.Parameters + "')";
        }
    }
}
