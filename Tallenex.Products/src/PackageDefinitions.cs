/*
 * Keeps the catalogue of package definitions, read by XmlSerializer from Packages.xml beside the
 * calling assembly under a PackageDefinitions root. ComponentIds is the only serialized link to
 * components. A loaded catalogue therefore needs InitializeComponentsFromComponentIds, with a
 * ComponentDefinitions catalogue, before any definition's Components is used.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;

using System.Xml.Serialization;

using Tallenex.Logging;

namespace Tallenex.Products
{
    [XmlRoot(ElementName = "PackageDefinitions")]
    public class PackageDefinitions : List<PackageDefinition>
    {
        public PackageDefinitions() : base()
        {
        }

        /// <summary>
        /// Calls each definition in list order. A definition with null ComponentIds throws, which
        /// leaves the earlier ones initialized and the rest still null.
        /// </summary>
        public void InitializeComponentsFromComponentIds(ComponentDefinitions componentDefinitions)
        {
            foreach (PackageDefinition p in this)
            {
                p.InitializeComponentsFromComponentIds(componentDefinitions);
            }
        }

        public PackageDefinition GetPackageDefinition(string pid)
        {
            // Returns the first definition whose Id equals pid by ordinal comparison, or null when
            // none matches.
            IEnumerable<PackageDefinition> matchingProductDefinition = from p in this where p.Id == pid select p;
            return matchingProductDefinition.FirstOrDefault();
        }

        public static string FileName
        {
            get
            {
                return "Packages.xml";
            }
        }

        public static PackageDefinitions Load()
        {
            // The assembly that called Load decides the folder, not this library.
            String currentAssemblyLocation = Assembly.GetCallingAssembly().Location;
            String currentAssemblyDir = Path.GetDirectoryName(currentAssemblyLocation);
            String fileName = Path.Combine(currentAssemblyDir, PackageDefinitions.FileName);


            // Null is returned when the file cannot be opened or deserialized; the cause is
            // written only to CommonMemLog.
            PackageDefinitions s = null;
            try
            {
                XmlSerializer x = new XmlSerializer(typeof(PackageDefinitions));
                FileStream fs;
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                try
                {
                    s = x.Deserialize(fs) as PackageDefinitions;
                }
                catch (System.Exception ex)
                {
                    Tallenex.Logging.CommonMemLog.WriteLine(typeof(PackageDefinitions).ToString() + ".Load() error deserializing file.");
                    Tallenex.Logging.CommonMemLog.WriteLine(ex.ToString());
                }
                // Runs after the inner catch as well, so the stream is closed even when
                // deserialization fails.
                fs.Close();
            }
            catch (System.Exception ex)
            {
                Tallenex.Logging.CommonMemLog.WriteLine(typeof(PackageDefinitions).ToString() + ".Load() error opening file.");
                Tallenex.Logging.CommonMemLog.WriteLine(ex.ToString());
            }
            return s;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // An empty catalogue prints "PackageDefinitions{}"; entries are joined with ", ".
            sb.Append(this.GetType().Name + "{");
            bool first = true;
            foreach (PackageDefinition s in this)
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
