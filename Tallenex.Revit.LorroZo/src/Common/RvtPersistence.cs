/*
 * Keeps a key-value store in the Revit document. A DataSet is serialized to XML and held in one
 * string field of an extensible-storage entity on the project information element, or on the
 * project unit when useProjectUnit is set. Init loads the data through SetData, falling back to a
 * new DataSet with an empty KeyValue table. Every SetValue writes the whole DataSet back through
 * Serialize. GetValue looks keys up in the table named after the PersistenceTypes value.
 */
using System;
using System.Data;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

using Tallenex.Revit.LorroZo.Utilities;
using DebugUtilities = Tallenex.Revit.LorroZo.Utilities.DebugUtilities;

namespace Tallenex.Revit.LorroZo.Common
{
  public class RvtPersistence
  {
    DataSet _dataSet;
    /// <summary>
    /// Selects ProjectUnit instead of ProjectInformation as the element that carries the entity;
    /// the static Init leaves it false.
    /// </summary>
    bool useProjectUnit;
    ExternalCommandData _commandData;
    Document _document;
    Schema _schema;

    /// <summary>
    /// Binds to the active document. Failures while loading are logged and swallowed, so the
    /// returned object can lack a DataSet; its reads then return defaults and SetValue returns
    /// false.
    /// </summary>
    public static RvtPersistence Init(ExternalCommandData commandData)
    {
      RvtPersistence pers = new RvtPersistence();
      pers._commandData = commandData;
      pers._document = commandData.Application.ActiveUIDocument.Document;
      try
      {
        pers.SetData();
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" Init(ExternalCommandData commandData)  ", ex);
      }
      return pers;
    }


    /// <summary>
    /// Instance variant that can target the project unit; errors are likewise logged, not thrown.
    /// </summary>
    public void Init(Document doc, bool useProjectUnit = false)
    {
      _document = doc;
      this.useProjectUnit = useProjectUnit;
      try
      {
        SetData();
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" Init(Document doc)  ", ex);
      }
    }

    /// <summary>
    /// If the element has no readable entity yet, an entity holding an empty string is written and
    /// read back. Writing changes the document, which Revit allows only inside an open transaction.
    /// A string that does not deserialize leads to a new DataSet, which is saved at once.
    /// </summary>
    private void SetData()
    {
      Element element = _document.ProjectInformation;
      _schema = MySchema.GetOrCreateSchema(MySchema.RvtPersistenceSchemaData.SchemaName,
                                       element,
                                       UnitType.UT_Number,
                                       MySchema.RvtPersistenceSchemaData.SchemaName,
                                       "RvtPersistenceSchemaData schema",
                                       typeof(string));

      Utilities.Utilities.RegenerateDocument(_document);
      if (useProjectUnit)
        element = _document.ProjectUnit;
      string savedChain = null;

      Entity mark = element.GetEntity(_schema);
      try
      {
        savedChain = mark.Get<string>(_schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName));
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" SetData()  1", ex);
        Entity serializedDescriptionEntity = new Entity(_schema);
        Field serializedDescriptionField = _schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName);
        serializedDescriptionEntity.Set<string>(serializedDescriptionField, "");
        element.SetEntity(serializedDescriptionEntity);
        Utilities.Utilities.RegenerateDocument(_document);
        mark = element.GetEntity(_schema);

        savedChain = mark.Get<string>(_schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName));
      }

      try
      {
        _dataSet = Serializer.DeserializeXml(savedChain, typeof(DataSet)) as DataSet;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" SetData()  2", ex);
        InitNewDataSet();
      }
    }

    private void InitNewDataSet()
    {
      _dataSet = new DataSet("Data");
      _dataSet.Tables.Add(InitNewKeyValue());
      Serialize();
    }

    /// <summary>
    /// Key is a string column and Value holds any object. CaseSensitive makes keys "Mode" and
    /// "mode" distinct rows.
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
    /// The enum name is used as the table name, so KeyValue reads and writes the "KeyValue" table.
    /// Undefined has no table, and calls with it end in the default results.
    /// </summary>
    public enum PersistenceTypes
    {
      Undefined = 0,
      KeyValue
    }

    /// <summary>
    /// Replaces the element's entity with one holding the whole DataSet as XML. Failures are logged
    /// and rethrown, so SetValue reports them as false.
    /// </summary>
    private void Serialize()
    {
      try
      {
        Element element = _document.ProjectInformation;
        if (useProjectUnit)
          element = _document.ProjectUnit;
        var xmlString = Serializer.SerializeXml(_dataSet);
        Entity serializedDescriptionEntity = new Entity(_schema);
        Field serializedDescriptionField = _schema.GetField(MySchema.RvtPersistenceSchemaData.SchemaName);
        serializedDescriptionEntity.Set<string>(serializedDescriptionField, xmlString);
        element.SetEntity(serializedDescriptionEntity);
        Utilities.Utilities.RegenerateDocument(_document);
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" Serialize()  ", ex);
        throw;
      }
    }

    //========================================================================
    //===============DateTime
    //========================================================================

    public DateTime GetValueDateTime(string key, PersistenceTypes persistenceTypes)
    {
      // Returns DateTime.MinValue when the key is missing, matches several rows, or holds a value
      // that is not a DateTime.
      try
      {
        var value = GetValue(key, persistenceTypes);
        if (value != null)
          return ((DateTime)value);
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" GetValueDateTime(string key, PersistenceTypes persistenceTypes)  ", ex);
      }
      return DateTime.MinValue;
    }

    //========================================================================
    //===============Value
    //========================================================================

    public object GetValue(string key, PersistenceTypes persistenceTypes)
    {
      // Only a key matching exactly one row yields a value; zero or several matches, or any
      // exception, give null.
      try
      {
        DataView dataView = GetDataView(key, persistenceTypes);
        if (dataView.Count == 1)
          return dataView[0]["Value"];
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" GetValue(string key, PersistenceTypes persistenceTypes)  ", ex);
      }
      return null;
    }

    /// <summary>
    /// Filters the table named after persistenceTypes on the Key column through DataSetUtilities.
    /// </summary>
    private DataView GetDataView(string key, PersistenceTypes persistenceTypes)
    {
      string tableName = persistenceTypes.ToString();
      DataView dataView = DataSetUtilities.GetDataView(_dataSet.Tables[tableName], "Key", key);

      return dataView;
    }

    /// <summary>
    /// Updates the single matching row, or adds a row when none matches. With several matches no
    /// row changes, yet the DataSet is still saved and true is returned. Any exception, including
    /// one from Serialize, gives false, though the row in memory may already be changed.
    /// </summary>
    public bool SetValue(string key, PersistenceTypes persistenceTypes, object value)
    {
      try
      {
        DataView dataView = GetDataView(key, persistenceTypes);

        if (dataView.Count == 1)
        {
          dataView[0]["Value"] = value;
        }
        else if (dataView.Count == 0)
        {
          DataRow newRow = dataView.Table.NewRow();
          newRow["Key"] = key;
          newRow["Value"] = value;
          dataView.Table.Rows.Add(newRow);
        }
        Serialize();
        return true;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" SetValue(string key, PersistenceTypes persistenceTypes, object value)  ", ex);
      }
      return false;
    }
  }

}
