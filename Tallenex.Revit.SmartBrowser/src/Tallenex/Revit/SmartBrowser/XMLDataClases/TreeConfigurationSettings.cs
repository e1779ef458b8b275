/*
 * Serializable holder for the list of tree view configuration entries.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Tallenex.Revit.SmartBrowser.XMLDataClases
{
    public class TreeConfigurationSettings
    {
	    #region Fields

        private List<TreeViewConfigurationData> treeConfigurationFields = null;

	    #endregion
        
        #region Properties

	    /// <summary>
	    /// With XmlElement on a list, XmlSerializer writes each item as its own ConfigurationFields
	    /// element with no wrapping element. The backing field starts null, so readers should
	    /// expect null until a value is assigned.
	    /// </summary>
	    [XmlElement(ElementName="ConfigurationFields")]
        public List<TreeViewConfigurationData> TreeConfigurationFields
        {
            get { return treeConfigurationFields; }
            set { treeConfigurationFields = value; }
        }
	    #endregion
    }
}
