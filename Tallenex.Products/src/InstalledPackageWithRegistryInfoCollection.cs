/*
 * Holds installed packages that carry registry information and finds one by package Id;
 * InstalledPackageAnalizer uses this lookup before it builds an entry from a Package.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32;
using System.Xml.Serialization;

namespace Tallenex.Products
{
    public class InstalledPackageWithRegistryInfoCollection : List<InstalledPackageWithRegistryInfo>
    {
        public InstalledPackageWithRegistryInfoCollection() : base()
        {
        }

        public InstalledPackageWithRegistryInfo GetInstalledPackage(string pid)
        {
            // Returns the first entry whose Id equals pid, or null, which sends
            // InstalledPackageAnalizer to its fallback.
            IEnumerable<InstalledPackageWithRegistryInfo> matchingSoftwares = from p in this where p.Id == pid select p;
            return matchingSoftwares.FirstOrDefault();
        }



        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name + "{");
            bool first = true;
            foreach (InstalledPackageBase s in this)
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
