/*
 * Keeps a list of installed-package records that XmlSerializer can write or read under an
 * InstalledPackages root element. It supports lookup by id and a one-line text form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Tallenex.Products
{
    [XmlRoot(ElementName = "InstalledPackages")]
    public class InstalledPackages : List<InstalledPackage>
    {
        public InstalledPackages()
        {
        }

        public InstalledPackage GetInstalledPackage(string pid)
        {
            // Matches ids by exact, case-sensitive string equality; with duplicate ids the
            // earliest entry wins, and an empty list or no match gives null.
            IEnumerable<InstalledPackage> installedPackages = this.Where(p => p.Id == pid);
            return installedPackages.FirstOrDefault();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name + "{");
            bool isFirst = true;
            foreach (InstalledPackage ip in this)
            {
                // The separator goes before every entry but the first, so two entries give
                // "InstalledPackages{a, b}" and none gives "InstalledPackages{}".
                if (!isFirst) { sb.Append(", "); }
                sb.Append(ip);
                isFirst = false;
            }
            sb.Append("}");
            return sb.ToString();
        }
    }

    public class InstalledPackage
    {
        public string Id;
        public string Owner;
        public string Solution;
        public string Name;
        public string Title;
        public int VersionMajor;
        public int VersionMinor;
        public int VersionBuild;
        public string DisplayName;
        public string DisplayVersion;
        public string Language;
        public string ProgramLocation;
        public string LibraryLocation;
        public string UninstallString;
        public string ModifyPath;
        public string InstallDate;
        /// <summary>
        /// Created with each new record, so its components list starts non-null.
        /// </summary>
        public InstalledComponents InstalledComponents = new InstalledComponents();
    }
}
