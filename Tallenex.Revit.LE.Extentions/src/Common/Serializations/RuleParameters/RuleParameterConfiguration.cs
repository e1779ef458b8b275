/*
 * Holds a rule parameter configuration read from XML: field definitions, a DataSet of data and a
 * version number, plus a data-source set kept out of the XML.
 */
using System;
using System.Data;
using System.ServiceModel;

using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters
{
    public class RuleParameterConfiguration
    {
        public RuleParameterConfigurationFields Fields;

        public DataSet Data;

        public int Version = 0;

        [XmlIgnore]
        public DataSet FieldDataSources = null;



  

        public static RuleParameterConfiguration InitFromApplicationData(string fileName)
        {
            try
            {
                // The stored name carries a leading underscore; any error is logged and gives
                // null.
                RuleParameterConfiguration config = Utilities.ApplicationData.DeserializeXml(typeof(RuleParameterConfiguration), "_" + fileName) as RuleParameterConfiguration;

                
                return config;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

    }
}
