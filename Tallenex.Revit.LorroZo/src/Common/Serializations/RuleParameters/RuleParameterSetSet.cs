/*
 * Holds a named list of rule parameter sets that is loaded from and saved to XML. After loading,
 * it connects each set to its resource manager and each parameter to its document data and data
 * table. Deserialize with a serialization name either reads "<name>.xml" or reuses an instance
 * passed in, then walks every set and every parameter inside it. Serialize writes back under the
 * same "<name>.xml" pattern. The string overload only parses XML text and skips that wiring.
 * Failures are logged and give null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters
{
    public class RuleParameterSetSet
    {
        public List<RuleParameterSet> Items;

        public string Name;
        public string ConfigurationPrefix;

        public string Caption;

        /// <summary>
        /// Linear search that compares names exactly and returns the first match. It returns null
        /// when nothing matches, or when Items is null, in which case the exception is logged.
        /// </summary>
        public RuleParameterSet GetRuleParameterSet(string name)
        {
            try
            {
                foreach (RuleParameterSet rps in Items)
                {
                    if (rps.Name == name)
                        return rps;
                }
            }
            catch (Exception exc)
            {
                Utilities.DebugUtilities.WriteLine(" GetRuleParameterSet(string name)  ", exc, this);
            }

            return null;
        }

        /// <summary>
        /// When rps is supplied, no file is read and that instance is filled in place and returned.
        /// </summary>
        public static RuleParameterSetSet Deserialize(string serializationName, List<System.Resources.ResourceManager> listResourceManager, DataSet dataTables, Autodesk.Revit.DB.Document document, RuleParameterSetSet rps = null)
        {
            RuleParameterSetSet rpss = rps;
            try
            {
                if (rpss == null)
                    rpss = Utilities.ApplicationData.DeserializeXml(typeof(RuleParameterSetSet), serializationName + ".xml") as RuleParameterSetSet;

                if (rpss != null)
                {
                    foreach (RuleParameterSet rpsLoaded in rpss.Items)
                    {
                        // Only sets whose resource has both a value and a base name get a resource
                        // manager. If the lookup returns null, the existing Resource is left as it
                        // was.
                        if (rpsLoaded.Resource != null && !string.IsNullOrEmpty(rpsLoaded.Resource.Value) && !string.IsNullOrEmpty(rpsLoaded.Resource.BaseName))
                        {
                            System.Resources.ResourceManager rm = Utilities.ResourcesUtilities.GetResourceManager(listResourceManager, rpsLoaded.Resource.BaseName);
                            if (rm != null)
                                rpsLoaded.Resource.Resource = rm;
                        }

                        foreach (RuleParameter rp in rpsLoaded.RuleParameters)
                        {
                            // Runs for every parameter before its data source is filled, whether
                            // or not the parameter has a data source.
                            rp.SetDataFromSerialization(document);
                            if (rp.DataSource != null)
                            {
                                DataTable dt = null;
                                try
                                {
                                    // A missing table name or a failed lookup is swallowed for
                                    // this parameter alone, so one bad data source does not stop
                                    // the others from loading.
                                    dt = dataTables.Tables[rp.DataSource.DataTableName];
                                    if (dt != null)
                                        rp.DataSource.SetData(dt, RuleParameterSet.Selected_TableName);
                                }
                                catch { }
                            }
                        }
                    }


                    return rpss;
                }
            }
            catch (Exception exc)
            {
                Utilities.DebugUtilities.WriteLine("   Deserialize(string serializationName)  ", exc);
            }

            // Reached when the XML did not yield a RuleParameterSetSet or when any step threw.
            return null;
        }

        public void Serialize(string serializationName)
        {
            try
            {
                Utilities.ApplicationData.SerializeXml(this, serializationName + ".xml");
            }
            catch (Exception exc)
            {
                Utilities.DebugUtilities.WriteLine("   Serialize()  ", exc);
            }
        }

        /// <summary>
        /// Parses XML text directly, unlike the file-based overload. It does not attach resource
        /// managers, document data or data tables.
        /// </summary>
        public static RuleParameterSetSet Deserialize(string s)
        {
            try
            {
                var item = Utilities.Serializer.DeserializeXml(s, typeof(RuleParameterSetSet)) as RuleParameterSetSet;
                return item;
            }
            catch (Exception exc)
            {
                Utilities.DebugUtilities.WriteLine(" Deserialize(string s)  ", exc);
            }

            return null;
        }
    }
}
