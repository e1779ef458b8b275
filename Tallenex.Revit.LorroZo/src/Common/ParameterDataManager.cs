/*
 * Keeps a table of tooltip texts keyed by name and category. The table is held in a DataSet that
 * is serialized to XML and stored in one string field of an extensible-storage entity on the
 * project information element. Init creates the instance and runs SetData, which reads the stored
 * string and rebuilds an empty store when reading, deserializing or the structure check fails.
 * GetToolTip and SetToolTips read tooltips and UpdateParameterToolTip edits them in memory. Edits
 * reach the document only when Serialize is called. Failures are logged through DebugUtilities
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common.Forms;
using MySchema=Tallenex.Revit.LorroZo.Common.Schemas.ParameterDataManagerSchema;
using Mu=Tallenex.Revit.LorroZo.Utilities;


namespace Tallenex.Revit.LorroZo.Common
{
    public class ParameterDataManager
    {
        /// <summary>
        /// The whole deserialized store, which Serialize writes back, so _toolTipsData must be the
        /// "ToolTipsData" table inside it.
        /// </summary>
        DataSet _dataSet;

        DataTable _toolTipsData;

        Schema _schema;

        ExternalCommandData _commandData;

        Document _document;

        /// <summary>
        /// INVALID means no single category is known, and while it holds SetToolTips changes
        /// nothing.
        /// </summary>
        public BuiltInCategory Category=BuiltInCategory.INVALID;

        public static void ShowToolTips(ExternalCommandData commandData)
        {
            ParameterDataManager parameterDataManager = Init(commandData);

            parameterDataManager.ShowToolTips();
         }


        public  void ShowToolTips()
        {
            // Both fields stay null when SetData and its InitNew fallback both failed during Init.
            if (_toolTipsData == null)
                return;
            DataView dataView = _toolTipsData.DefaultView;

            FormShowData formShowData = new FormShowData(dataView, "Tool Tips", DataGridViewSelectionMode.FullRowSelect ,
            new bool[] { true,true  }, new int[] { 100,300 }, null);

            formShowData.ShowDialog();
        }

        public static ParameterDataManager Init(ExternalCommandData commandData,
            Dictionary<int, Category> categories)
        {
            ParameterDataManager parameterDataManager = Init(commandData);

            // Only a one-entry dictionary fixes the category, by casting its key to
            // BuiltInCategory; with two or more entries Category stays INVALID.
            if (categories.Count == 1)
                parameterDataManager.Category = (BuiltInCategory)categories.FirstOrDefault().Key;

            return parameterDataManager;
        }


        public static ParameterDataManager Init(ExternalCommandData commandData)
         {
            ParameterDataManager parameterDataManager = new ParameterDataManager();
             parameterDataManager._commandData = commandData;
             parameterDataManager._document = commandData.Application.ActiveUIDocument.Document;
             // SetData failures are caught here, so Init still returns an instance, possibly with
             // null _dataSet and _toolTipsData.
             try
             {
                 parameterDataManager.SetData();
             }
             catch (Exception ex)
             {
                 Mu.DebugUtilities.WriteLine(" Init(ExternalCommandData commandData)  ", ex);
             }

             return parameterDataManager;
         }

        void SetData()
        {
            ProjectInfo projectInfo = _document.ProjectInformation;

            _schema = MySchema.GetOrCreateSchema(MySchema.ParameterDataManagerSchemaData.SchemaName,
                new Element[] { projectInfo }, UnitType.UT_Number,
                MySchema.ParameterDataManagerSchemaData.SchemaName, "ParameterDataManager schema", typeof(string));

            Mu.Utilities.RegenerateDocument(_document);


            string retrievedData = null;

            Entity retrievedEntity = projectInfo.GetEntity(_schema);
             // If reading the field throws, a new entity with the field blanked is attached to the
             // project information and read back, so the deserialization step below always has an
             // entity and a value to work with.
             try
             {
                 retrievedData = retrievedEntity.Get<string>(_schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
             }
             catch (Exception ex)
             {
                 Mu.DebugUtilities.WriteLine(" SetData()  1", ex);
                 Entity entity = new Entity(_schema);
                 Field field = _schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
                 entity.Set<string>(field, "");
                 projectInfo.SetEntity(entity);
                 Mu.Utilities.RegenerateDocument(_document);
                 retrievedEntity = projectInfo.GetEntity(_schema);
                 retrievedData = retrievedEntity.Get<string>(_schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
             }
        

           

             try
             {
             _dataSet = Mu.Serializer.DeserializeXml(retrievedData, typeof(DataSet)) as DataSet;

             // The stored ToolTipsData table is checked against a freshly built template; a false
             // result discards the stored rows and replaces them with an empty store through
             // InitNew.
             bool notToUpdate = Mu.DataSetUtilities.CheckDataTableStructure(_dataSet.Tables["ToolTipsData"],
             InitToolTipsDataTable());

             if (!notToUpdate)
                 InitNew(projectInfo, retrievedEntity, retrievedData);

             _toolTipsData = _dataSet.Tables["ToolTipsData"];
             }
             catch (Exception ex)
             {
                 // If the `as` cast yields null, the following _dataSet.Tables access throws and
                 // also lands here, so any unreadable stored value ends in a fresh empty store.
                 Mu.DebugUtilities.WriteLine(" SetData()  2", ex);
                 InitNew(projectInfo, retrievedEntity, retrievedData);
            }
        }

        /// <summary>
        /// The incoming entity and string are overwritten locally and never read, and the caller's
        /// variables are unchanged. The empty store is written, regenerated, read back and
        /// deserialized again, so the in-memory table is the copy that round-tripped through
        /// storage.
        /// </summary>
        void InitNew(ProjectInfo pi, Entity retrievedEntity, string retrievedData)
        {
            
            InitToolTipsDataSet();

            string serializedData = Mu.Serializer.SerializeXml(_dataSet);
            Entity entity = new Entity(_schema);
            Field field = _schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
            entity.Set<string>(field, serializedData);
            pi.SetEntity(entity);
            Mu.Utilities.RegenerateDocument(_document);

             retrievedEntity = pi.GetEntity(_schema);
             retrievedData = retrievedEntity.Get<string>(_schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
             _dataSet = Mu.Serializer.DeserializeXml(retrievedData, typeof(DataSet)) as DataSet;

             _toolTipsData = _dataSet.Tables["ToolTipsData"];
        }

        void InitToolTipsDataSet()
        {
            // "ToolTipsData" is the table name that SetData, InitNew and the structure check all
            // look up.
            _dataSet = new DataSet("Data");
            _toolTipsData = InitToolTipsDataTable();
            _dataSet.Tables.Add(_toolTipsData);
        }

        DataTable InitToolTipsDataTable()
        {
            DataTable dataTable = new DataTable("ToolTipsData");
            dataTable.Columns.Add("Name",typeof(string));

            dataTable.Columns.Add("ToolTip", typeof(string));

            dataTable.Columns.Add("Category", typeof(string));

            // With CaseSensitive set, string comparisons made by this table, such as row filters,
            // distinguish case, so "Width" and "width" would match different rows.
            dataTable.CaseSensitive = true;

            return dataTable;
        }

        public void UpdateParameterToolTip(DataGridViewColumn column, BuiltInCategory category)
        {
            try
            {
            // Enum ToString yields the member name, e.g. OST_Walls becomes "OST_Walls", which is
            // the same form SetToolTips uses for its Category lookup.
            UpdateParameterToolTip(column.Name, column.ToolTipText, (category).ToString());
            }
            catch (Exception ex)
            {
                Mu.DebugUtilities.WriteLine(" UpdateParameterToolTip(DataGridViewColumn column, BuiltInCategory category)  ", ex);
            }
        }

        public void UpdateParameterToolTip(string name, string columnToolTipText, string category)
        {
            try
            {
                DataView dataView = GetDataView(name, category);

                // With no matching row, a new row is added in memory only; Serialize must be
                // called to store it.
                if (dataView == null || dataView.Count == 0)
                {
                    DataRow dr = _toolTipsData.NewRow();
                    dr["Name"] = name;
                    dr["ToolTip"] = columnToolTipText;
                    dr["Category"] = category;
                    _toolTipsData.Rows.Add(dr);
                    return;
                }

                // With exactly one match, the tooltip and category are overwritten only when they
                // differ.
                if (dataView.Count == 1)
                {
                    string toolTipOrg = dataView[0]["ToolTip"].ToString();
                    if (toolTipOrg != columnToolTipText)
                        dataView[0]["ToolTip"] = columnToolTipText;
                    string oldCategory = dataView[0]["Category"].ToString();
                    if (oldCategory != category)
                        dataView[0]["Category"] = category;
                }

                // With several matches, rows are deleted from the front of the view, and the new
                // tooltip text is not written in this branch.
                if (dataView.Count > 1)
                {
                    for (int i = 0; i < dataView.Count; i++)
                    {
                        try
                        {
                            // Errors from individual deletions are ignored so that the loop
                            // continues.
                            dataView[0].Delete();
                        }
                        catch
                        {
                        }
                    }
                }
            }
               catch (Exception ex)
                 {
                    Mu.DebugUtilities.WriteLine(" UpdateParameterToolTip(DataGridViewColumn column)  ", ex);
                 }
        }

        public void Serialize()
        {
            try
            {
                ProjectInfo projectInfo = _document.ProjectInformation;
                // The whole DataSet is re-serialized and replaces the entity on the project
                // information; edits made with UpdateParameterToolTip are stored only through this
                // call.
                string serializedData = Mu.Serializer.SerializeXml(_dataSet);
                Entity entity = new Entity(_schema);
                Field field = _schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
                entity.Set<string>(field, serializedData);
                projectInfo.SetEntity(entity);
                Mu.Utilities.RegenerateDocument(_document);
            }
            catch (Exception ex)
            {
                Mu.DebugUtilities.WriteLine(" Serialize()  ", ex);
            }
        }

        public void SetToolTips(ref DataGridView dataGridView)
        {
            try
            {
            // Lookups use the single Category set by Init, so with INVALID every column keeps its
            // current tooltip.
            if (Category != BuiltInCategory.INVALID)
                foreach (DataGridViewColumn dataGridViewColumn in dataGridView.Columns)
                {
                    DataView dataView = GetDataView(dataGridViewColumn.Name, (Category).ToString());

                    // Columns with no match or with duplicate matches keep their existing tooltip
                    // text.
                    if (dataView != null && dataView.Count == 1)
                        dataGridViewColumn.ToolTipText = dataView[0]["ToolTip"].ToString();

                }
            }
               catch (Exception ex)
                 {
                 Mu.DebugUtilities.WriteLine(" SetToolTips(ref DataGridView dataGridView)  ", ex);
                 }
        }

        public string GetToolTip(string parameterName, string category)
        {
            try
            {
                DataView dataView = GetDataView(parameterName, category);

                // Null is returned when there is no row, when there are duplicates or after an
                // error, so callers must handle null.
                if (dataView != null && dataView.Count == 1)
                   return dataView[0]["ToolTip"].ToString();
            }
            catch (Exception ex)
            {
                Mu.DebugUtilities.WriteLine(" GetToolTip(string parameterName, string category)  ", ex);
                return null;

            }

            return null;
        }

        DataView GetDataView(string name, string category)
        {
            // Rows are selected on the pair of Name and Category values, so the same name under
            // two categories gives two separate entries.
            DataView dataView = Mu.DataSetUtilities.GetDataView(_toolTipsData,
             new string[] { "Name", "Category" }, new string[] { name, category });
            return dataView;
        }
    }
}
