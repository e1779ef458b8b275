/*
 * Keeps the catalogue of component definitions as a list that XmlSerializer reads from
 * Components.xml beside the calling assembly, under a ComponentDefinitions root element.
 * PackageDefinition.InitializeComponentsFromComponentIds resolves its comma-separated ids through
 * GetComponentDefinition.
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
    [XmlRoot(ElementName = "ComponentDefinitions")]
    public class ComponentDefinitions : List<ComponentDefinition>
    {
        public ComponentDefinitions() : base()
        {
        }



        /// <summary>
        /// Returns the first definition whose Id equals cid by ordinal string comparison, or null
        /// when none matches; later duplicates are never reached.
        /// </summary>
        public ComponentDefinition GetComponentDefinition(string cid)
        {
            IEnumerable<ComponentDefinition> matchingSoftwares = from c in this where c.Id == cid select c;
            return matchingSoftwares.FirstOrDefault();
        }

        public static string FileName
        {
            get
            {
                return "Components.xml";
            }
        }

        public static ComponentDefinitions Load()
        {
            // GetCallingAssembly gives the assembly whose code called Load, so the file is looked
            // for beside that caller rather than beside this library.
            String currentAssemblyLocation = Assembly.GetCallingAssembly().Location;
            String currentAssemblyDir = Path.GetDirectoryName(currentAssemblyLocation);
            String fileName = Path.Combine(currentAssemblyDir, ComponentDefinitions.FileName);


            // Stays null unless deserialization succeeds, so null means the file was missing,
            // unreadable or not a valid document; the reason goes only to CommonMemLog.
            ComponentDefinitions s = null;
            try
            {
                XmlSerializer x = new XmlSerializer(typeof(ComponentDefinitions));
                FileStream fs;
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                try
                {
                    s = x.Deserialize(fs) as ComponentDefinitions;
                }
                catch (System.Exception ex)
                {
                    Tallenex.Logging.CommonMemLog.WriteLine(typeof(ComponentDefinitions).ToString() + ".Load() error deserializing file.");
                    Tallenex.Logging.CommonMemLog.WriteLine(ex.ToString());
                }
                // Reached after both a successful and a failed Deserialize, since the inner catch
                // swallows the error.
                fs.Close();
            }
            catch (System.Exception ex)
            {
                Tallenex.Logging.CommonMemLog.WriteLine(typeof(ComponentDefinitions).ToString() + ".Load() error opening file.");
                Tallenex.Logging.CommonMemLog.WriteLine(ex.ToString());
            }
            return s;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Example: two definitions give "ComponentDefinitions{ComponentDefinition(...),
            // ComponentDefinition(...)}", and an empty list gives "ComponentDefinitions{}".
            sb.Append(this.GetType().Name + "{");
            bool first = true;
            foreach (ComponentDefinition s in this)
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
