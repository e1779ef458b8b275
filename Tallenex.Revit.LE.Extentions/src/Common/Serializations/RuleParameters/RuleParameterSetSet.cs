/*
 * Holds a named, captioned list of RuleParameterSet objects that is read from and written to XML.
 * After reading, Deserialize goes through every set. It attaches a ResourceManager found by base
 * name, lets each RuleParameter restore its state against the Revit document, then binds each
 * parameter's data source to the DataTable of the same name. The methods catch and log errors and
 * return null rather than throw. The string overload only parses XML. Its result can be passed in
 * as rps to finish the binding.
 */
using System;
using System.Collections.Generic;

using System.Data;
using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters
{
    public class RuleParameterSetSet
    {
        public List<RuleParameterSet> Items;


        /// <summary>
        /// Linear search that returns the first item whose Name equals name. It returns null when
        /// nothing matches or when the loop throws, in which case the error is logged.
        /// </summary>
        public RuleParameterSet GetRuleParameterSet(string name)
        {
            try
            {
                foreach (RuleParameterSet item in Items)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetRuleParameterSet(string name)  ", ex,this);
            }
            return null;
        }


        public string Name;
 
        public string ConfigurationPrefix;
        public string Caption;

        #region serialize/deserialize

        public RuleParameterSetSet()
        {
        }

        /// <summary>
        /// When rps is given, it is bound in place and the file is not read. The file name is
        /// serializationName plus ".xml", so "Rules" reads "Rules.xml".
        /// </summary>
        public static RuleParameterSetSet Deserialize(string serializationName, List<System.Resources.ResourceManager> listResourceManager, DataSet dataTables, Document document, RuleParameterSetSet rps = null)
        {
            try
            {
                RuleParameterSetSet ruleParameterSetSet = rps;

                if (ruleParameterSetSet==null)
                {
                   ruleParameterSetSet = ApplicationData.DeserializeXml(typeof(RuleParameterSetSet), serializationName + ".xml") as RuleParameterSetSet;
                }

                if (ruleParameterSetSet == null)
                {
                    return null;
                }

                foreach (RuleParameterSet ruleParameterSet in ruleParameterSetSet.Items)
                {
                    // A resource is bound only when both Value and BaseName are non-empty. If no
                    // matching manager is found, the existing Resource is left unchanged.
                    if (ruleParameterSet.Resource != null && !string.IsNullOrEmpty( ruleParameterSet.Resource.Value) && !string.IsNullOrEmpty( ruleParameterSet.Resource.BaseName) )
                    {
                        System.Resources.ResourceManager rm = ResourcesUtilities.GetResourceManager(listResourceManager, ruleParameterSet.Resource.BaseName);
                        if (rm != null)
                        {
                            ruleParameterSet.Resource.Resource = rm;
                        }
                    }



                    foreach (RuleParameter ruleParameter in ruleParameterSet.RuleParameters)
                    {
                        // Each parameter restores its state from the document before its data
                        // source is bound.
                        ruleParameter.SetDataFromSerialization(document);

                        if (ruleParameter.DataSource != null)
                        {
                            DataTable dataTable = null;
                            try
                            {
                                // A missing table name gives null and is skipped. Any exception
                                // from the lookup or from SetData is swallowed, so binding
                                // continues with the next parameter.
                                dataTable = dataTables.Tables[ruleParameter.DataSource.DataTableName];
                                if (dataTable != null)
                                {
                                    ruleParameter.DataSource.SetData(dataTable, RuleParameterSet.Selected_TableName);
                                }
                            }
                            catch { }
                        }
                    }
                }
                return ruleParameterSetSet;

            }
            catch (Exception e)
            {
                // A failure part way through returns null. Sets already processed, including those
                // of a passed-in rps, stay modified.
                DebugUtilities.WriteLine("   Deserialize(string serializationName)  ", e);
            }

            return null;
        }
        /// <summary>
        /// Writes this object to serializationName plus ".xml". Errors are logged and not thrown.
        /// </summary>
        public void Serialize(string serializationName)
        {
            try
            {
                ApplicationData.SerializeXml(this, serializationName + ".xml");
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine("   Serialize()  ", e);
            }
        }



        
    

                #region xml_serialization

                /// <summary>
                /// Only parses the XML string s. Resources and data tables are not attached here.
                /// </summary>
                public static RuleParameterSetSet Deserialize(string s)
                {
                    try
                    {
                        RuleParameterSetSet d_object = Serializer.DeserializeXml(s, typeof(RuleParameterSetSet)) as RuleParameterSetSet;
                        return d_object;
                    }
                    catch (Exception ex)
                    {
                        DebugUtilities.WriteLine(" Deserialize(string s)  ", ex);
                    }
                    return null;
                }

                #endregion

        #endregion
    }


}
