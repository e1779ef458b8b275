/*
 * Lists the components of a package under a Components XML element, with lookup by definition Id
 * and a bracketed text dump for logging.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;

namespace Tallenex.Products
{
    [XmlRoot(ElementName = "Components")]
    public class Components : List<Component>
    {
        public Components() : base()
        {
        }



        public Component GetComponent(string cid)
        {
            // Reads c.Definition.Id for each element until one matches, so an element with a null
            // Definition before the match throws; returns the first match or null.
            IEnumerable<Component> matchingSoftwares = from c in this where c.Definition.Id == cid select c;
            return matchingSoftwares.FirstOrDefault();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name + "{");
            bool first = true;
            foreach (Component s in this)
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
