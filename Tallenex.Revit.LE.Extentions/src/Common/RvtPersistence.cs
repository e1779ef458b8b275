/*
 * Stores a DataSet of key/value tables as one XML string in an extensible-storage field on the
 * project information element. Init, in either form, loads that string through SetData and must
 * run first, because GetValue and SetValue work on the loaded _dataSet and _schema. Each SetValue
 * changes one row and then rewrites the whole dataset into the entity. The table used is the one
 * named after the PersistenceTypes value.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Controls;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public class RvtPersistence
    {
        private DataSet _dataSet;
        private ExternalCommandData _commandData;
        private Document _document;
        private Schema _schema;

        /// <summary>
        /// Failures while loading are only logged, so the returned object may have no dataset.
        /// GetValue then gives null and SetValue gives false, since both catch their exceptions.
        /// </summary>
        public static RvtPersistence Init(ExternalCommandData commandData)
        {
            RvtPersistence rvtPersistence = new RvtPersistence();
            rvtPersistence._commandData = commandData;
            rvtPersistence._document = commandData.Application.ActiveUIDocument.Document;
            try
            {
                rvtPersistence.SetData();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" Init(ExternalCommandData commandData)  ", e);
            }
            return rvtPersistence;
        }

        public void Init(Document doc, bool useProjectUnit = false)
        {
            _document = doc;
            try
            {
                SetData();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" Init(Document doc)  ", e);
            }
        }

        /// <summary>
        /// Gets or creates a schema with one string field named after the schema, reads that field,
        /// and deserializes it into _dataSet.
        /// </summary>
        private void SetData()
        {
            Element projInfo = _document.ProjectInformation;
            _schema = MySchema.GetOrCreateSchema(
                MySchema.RvtPersistenceSchemaData.SchemaName, new Element[] { projInfo }, UnitType.UT_Number,
                MySchema.RvtPersistenceSchemaData.SchemaName, "RvtPersistenceSchemaData schema", typeof(string));
            Utilities.Utilities.RegenerateDocument(_document);

            string value = null;
            Entity entity = projInfo.GetEntity(_schema);
            try
            {
                value = entity.Get<string>(_schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName));
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetData()  1", e);
                // When reading fails, an entity holding an empty string is written and read back
                // so the field exists. This writes to the document, so a Revit transaction must be
                // open.
                Entity ent = new Entity(_schema);
                Field f = _schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName);
                ent.Set<string>(f, "");

                projInfo.SetEntity(ent);

                Utilities.Utilities.RegenerateDocument(_document);
                entity = projInfo.GetEntity(_schema);
                value = entity.Get<string>(_schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName));
            }

            try
            {
                _dataSet = Utilities.Serializer.DeserializeXml(value, typeof(DataSet)) as DataSet;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetData()  2", e);
                // If the stored text cannot be deserialized, a new dataset is created and saved at
                // once.
                InitNewDataSet();
            }
        }

        /// <summary>
        /// Creates a dataset named Data with a single KeyValue table and writes it to the document
        /// immediately.
        /// </summary>
        private void InitNewDataSet()
        {
            _dataSet = new DataSet("Data");
            _dataSet.Tables.Add(InitNewKeyValue());

            Serialize();
        }

        /// <summary>
        /// Key uses the default string column type and Value holds any object. CaseSensitive makes
        /// keys such as "Width" and "width" distinct when filtering.
        /// </summary>
        private DataTable InitNewKeyValue()
        {
            DataTable dt = new DataTable("KeyValue");

            dt.Columns.Add("Key");
            dt.Columns.Add("Value", typeof(object));
            dt.CaseSensitive = true;

            return dt;
        }

        /// <summary>
        /// Replaces the whole entity with the XML of the entire dataset each time. Errors are
        /// logged and rethrown, so SetValue can report false.
        /// </summary>
        private void Serialize()
        {
            try
            {
                Element projInfo = _document.ProjectInformation;
                string value = Utilities.Serializer.SerializeXml(_dataSet);
                Entity entity = new Entity(_schema);
                Field f = _schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName);

                entity.Set<string>(f, value);
                projInfo.SetEntity(entity);


                Utilities.Utilities.RegenerateDocument(_document);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" Serialize()  ", e);
                throw;
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when the key is missing or the stored value is not a DateTime,
        /// because the failing cast is caught.
        /// </summary>
        public DateTime GetValueDateTime(string key, PersistenceTypes persistenceTypes)
        {
            try
            {
                object obj = GetValue(key, persistenceTypes);
                if (obj != null)
                    return (DateTime)obj;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetValueDateTime(string key, PersistenceTypes persistenceTypes)  ", e);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Only a single matching row gives a value; no match, or duplicate keys, give null.
        /// </summary>
        public object GetValue(string key, PersistenceTypes persistenceTypes)
        {
            try
            {
                DataView dataView = GetDataView(key, persistenceTypes);
                if (dataView.Count == 1)
                    return dataView[0]["Value"];
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetValue(string key, PersistenceTypes persistenceTypes)  ", e);
            }
            return null;
        }

        /// <summary>
        /// The table name is the enum's name, so KeyValue selects the table created by
        /// InitNewKeyValue.
        /// </summary>
        private DataView GetDataView(string key, PersistenceTypes persistenceTypes)
        {
            string tableName = persistenceTypes.ToString();
            return DataSetUtilities.GetDataView(_dataSet.Tables[tableName], "Key", key);
        }

        /// <summary>
        /// Updates the one matching row, or adds a row when there is none. With two or more matches
        /// nothing changes, yet the dataset is still saved and true is returned.
        /// </summary>
        public bool SetValue(string key, PersistenceTypes persistenceTypes, object value)
        {
            try
            {
                DataView dataView = GetDataView(key, persistenceTypes);
                if (dataView.Count == 1)
                    dataView[0]["Value"] = value;
                else if (dataView.Count == 0)
                {
                    DataRow dr = dataView.Table.NewRow();
                    dr["Key"] = key;
                    dr["Value"] = value;
                    dataView.Table.Rows.Add(dr);
                }

                Serialize();
                return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetValue(string key, PersistenceTypes persistenceTypes, object value)  ", e);
            }
            return false;
        }



        /// <summary>
        /// Member names also serve as DataTable names.
        /// </summary>
        public enum PersistenceTypes
        {
            KeyValue = 1,
            Undefined = 0
        };
    }

}
