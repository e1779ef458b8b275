/*
 * XML holder for the tree field list; each TreeViewConfigurationData is written as its own
 * ConfigurationFields element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Tallenex.Revit.SmartBrowser.XMLDataClases
{
    public class TreeConfigurationSettings
    {
        private List<TreeViewConfigurationData> treeConfigurationFields;

        [XmlElement(ElementName = "ConfigurationFields")]
        public List<TreeViewConfigurationData> TreeConfigurationFields { get { return treeConfigurationFields; } set { treeConfigurationFields = value; } }

    }

}
