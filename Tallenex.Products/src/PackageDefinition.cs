/*
 * Defines a package's identity, owner and solution, plus the comma-separated ids of its
 * components. ComponentIds is the serialized form. Components, which XmlSerializer skips, is
 * filled on demand: InitializeComponentsFromComponentIds resolves the ids against a
 * ComponentDefinitions catalogue, and InitializeSoftwaresFromSoftwares rebuilds both fields from a
 * Components list.
 */
using System.Collections.Generic;

using System.Xml.Serialization;

namespace Tallenex.Products
{
    public class PackageDefinition
    {
        [XmlAttribute]
        public string Id;
        [XmlAttribute]
        public string Owner;
        [XmlAttribute]
        public string Solution;
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public int VersionMajor;

        [XmlAttribute]
        public string ComponentIds = null;

        [XmlIgnore]
        public ComponentDefinitions Components = null; // List of softwares.

        [System.ObsoleteAttribute("This contructor used for Xml deserialization only.")]
        public PackageDefinition()
        {
        }

        /// <summary>
        /// The reseller argument is stored in Owner.
        /// </summary>
        public PackageDefinition(string id, string reseller, string solution, string name, int versionMajor) 
        {
            this.Id = id;
            this.Owner = reseller;
            this.Solution = solution;
            this.Name = name;
            this.VersionMajor = versionMajor;
        }

        public PackageDefinition(string id, string reseller, string solution, string name, int versionMajor, string componentIds)
        {
            this.Id = id;
            this.Owner = reseller;
            this.Solution = solution;
            this.Name = name;
            this.VersionMajor = versionMajor;

            this.ComponentIds = componentIds;
        }

        public void InitializeComponentsFromComponentIds(ComponentDefinitions componentDefinitions)
        {
            this.Components = new ComponentDefinitions();
            // ComponentIds must not be null. Split does no trimming, so "A, B" looks up "A" and "
            // B". Ids with no match are dropped silently, and a repeated id adds its definition
            // twice. Example: "A,B,X" with a catalogue holding A and B gives Components [A, B].
            string[] ptsids = this.ComponentIds.Split(',');
            foreach (string ptsid in ptsids)
            {
                ComponentDefinition ptsd = componentDefinitions.GetComponentDefinition(ptsid);
                if (ptsd != null)
                {
                    this.Components.Add(ptsd);
                }
            }

        }

        public void InitializeSoftwaresFromSoftwares(Components components)
        {
            // Both fields are replaced, not merged. Components with ids A and B give "A,B" and
            // those two Definition objects themselves, in list order; each component must have a
            // Definition.
            this.ComponentIds = "";
            this.Components = new ComponentDefinitions();
            foreach (Component s in components)
            {
                if (this.ComponentIds != "")
                {
                    this.ComponentIds += ",";
                }
                this.ComponentIds += s.Definition.Id;

                this.Components.Add(s.Definition);
            }
        }

        public string DisplayName
        {
            get
            {
                // Unlike Package.DisplayName, Title plays no part, so Name "Suite" with
                // VersionMajor 22 always gives "Suite 2022".
                return this.Name + " 20" + this.VersionMajor.ToString();
            }
        }

        public override string ToString()
        {
            // The labels SoftwareIds and Softwares print ComponentIds and Components.
            return GetType().Name + "(Id = '" + this.Id + "', Owner = '" + this.Owner + "', Solution = '" + this.Solution + "', Name = '" + this.Name + "', VersionMajor = '" + this.VersionMajor + "', SoftwareIds = '" + this.ComponentIds + "', Softwares = '" + this.Components + "')";
        }
    }
}
