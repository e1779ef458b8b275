/*
 * XML-serializable record of one tree-view filter field: its name, an MlCode string and whether it
 * is selected. All three are written as XML attributes rather than elements.
 */
using System.Xml.Serialization;

namespace Tallenex.Revit.SmartBrowser.XMLDataClases
{
    public class TreeViewConfigurationData
    {

        [XmlAttribute]
        public string FilterFieldName = string.Empty;
        [XmlAttribute]
        public string MlCode = string.Empty;
        [XmlAttribute]
        public bool FilterFieldSelected;

        public TreeViewConfigurationData(string fieldName, string mlcode, bool selected)
        {


            FilterFieldName = fieldName;
            MlCode = mlcode;
            FilterFieldSelected = selected;
        }
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances when
        /// reading.
        /// </summary>
        public TreeViewConfigurationData()
        {

        }
    }
}
