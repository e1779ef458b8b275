/*
 * Lists key and value pairs under a Parameters XML element and reads a value by key.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;

namespace Tallenex.Products
{
    [XmlRoot(ElementName = "Parameters")]
    public class Parameters : List<Parameter>
    {
        public Parameters() : base()
        {
        }

        public string GetValue(string key)
        {
            // Keys match ordinally and case-sensitively, and the first entry wins when a key
            // repeats. Null comes back both for a missing key and for a key whose Value is null,
            // so callers cannot tell the two apart.
            IEnumerable<string> matchingParameterValues = (from p in this where p.Key == key select p).Select(p => p.Value);
            string v = matchingParameterValues.FirstOrDefault();
            return v;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name + "{");
            bool first = true;
            foreach (Parameter p in this)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                sb.Append(p);
                first = false;
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
