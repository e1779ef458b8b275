/*
 * Lists installed components under an InstalledComponents XML root and finds one by its Id.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;

namespace Tallenex.Products
{
    [XmlRoot(ElementName = "InstalledComponents")]
    public class InstalledComponents : List<InstalledComponent>
    {
        public InstalledComponents() : base()
        {
        }

        public InstalledComponent GetInstalledComponent(string cid)
        {
            // Compares the copied Id field rather than a definition object, so entries built by
            // InstalledPackageAnalizer match on their component definition Id; returns the first
            // match or null.
            IEnumerable<InstalledComponent> matchingSoftwares = from c in this where c.Id == cid select c;
            return matchingSoftwares.FirstOrDefault();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // InstalledComponent does not override ToString, so each entry prints as its full type
            // name.
            sb.Append(this.GetType().Name + "{");
            bool first = true;
            foreach (InstalledComponent s in this)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                sb.Append(s);
                first = false;
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
