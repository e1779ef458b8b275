/*
 * Keeps a two-column (Code, Value) DataTable inside a DataSet and stores it as one XML string in
 * an extensible-storage field on the document's ProjectInformation element. One of the two Init
 * methods must run first. It records the schema identity, gets the schema, reads the stored
 * string, and either deserializes it or builds an empty "Data" set with a "Main" table. Callers
 * then read or edit the table through GetDataTableMain, and Serialize writes the whole DataSet
 * back and regenerates the document. DeleteElement and RefreshSerialization work as a pair: the
 * first deletes elements and collects their unique ids, the second drops the rows whose Code
 * equals each id and saves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.Revit.LE.Extentions.Common.Persistence 
{
  public class ProjectInfoPersistence 
  {
    /// <summary>
    /// These names are public, static and writable; they must match the saved XML, since a stored
    /// DataSet without a table named Main_TableName leaves _dataTable unset after Init.
    /// </summary>
    public static string Code_FieldName = "Code";
    public static string Value_FieldName = "Value";
    public static string Main_TableName = "Main";
    public static string DataSet_Name = "Data";

    /// <summary>
    /// Shared state filled by the Init methods and read by every other member, so Init has to be
    /// called before anything else.
    /// </summary>
    protected Document _document;
    protected Element _schemaElement;
    protected Schema _schema;
    protected DataSet _dataSet;
    protected DataTable _dataTable;

    protected string _schemaName;
    protected Guid _schemaGuid;
    protected string _schemaFieldName;
    protected string _schemaDocumentation;

    #region Init

    /// <summary>
    /// Инициализируем таблицу.
    /// </summary>
    /// <param name="document"></param>
    /// <param name="schemaName"></param>
    /// <param name="schemaGuid"></param>
    /// <param name="schemaFieldName"></param>
    /// <param name="schemaDocumentation"></param>
    public void InitData(Document document, string schemaName,  Guid schemaGuid, string schemaFieldName, string schemaDocumentation)
    {
      // Exceptions are logged and swallowed, so a failed Init can leave the fields partly
      // assigned; for example a failed deserialization leaves _dataSet null or as before.
      try
      {
        _schemaName = schemaName;
        _schemaGuid = schemaGuid;
        _schemaFieldName = schemaFieldName;
        _schemaDocumentation = schemaDocumentation;

        _document = document;
        _schemaElement = document.ProjectInformation;
        // Creates the schema when it is missing, unlike InitDataIfExists, which only looks it up.
        _schema = ProjectInfoSchema.GetOrCreateSchema(schemaName, schemaGuid, schemaFieldName, schemaDocumentation);

        string dataTableString = MySchema.GetEntityValueString(_schema, _schemaElement, schemaFieldName);
        // An empty or missing stored string starts a new table whose Code and Value columns are
        // added by name only and so have the default string type.
        if (string.IsNullOrEmpty(dataTableString))
        {
          _dataSet = new DataSet(DataSet_Name);
          _dataTable = new DataTable(Main_TableName);
          _dataTable.Columns.Add(Code_FieldName);
          _dataTable.Columns.Add(Value_FieldName);

          _dataSet.Tables.Add(_dataTable);
        }
        else
        {
          #region Десериализуем и создаем.

          _dataSet = Serializer.DeserializeXml(dataTableString, typeof(DataSet)) as DataSet;
          // If the stored set has no "Main" table, _dataTable keeps its previous value (null on a
          // fresh object), and Serialize then writes nothing unless forced.
          if (_dataSet.Tables.Contains(Main_TableName))
          {
            _dataTable = _dataSet.Tables[Main_TableName];
          }
          #endregion Десериализуем и создаем.
        }
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine("   Init(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)  " ,ex);
      }
    }

    /// <summary>
    /// Инициализируем таблицу, если она существует.
    /// </summary>
    /// <param name="document"></param>
    /// <param name="schemaName"></param>
    /// <param name="schemaGuid"></param>
    /// <param name="schemaFieldName"></param>
    /// <param name="schemaDocumentation"></param>
    public void InitDataIfExists(Document document, string schemaName, Guid schemaGuid, 
                                 string schemaFieldName, string schemaDocumentation)
    {
      try
      {
        this._schemaName = schemaName;
        this._schemaGuid = schemaGuid;
        this._schemaFieldName = schemaFieldName;
        this._schemaDocumentation = schemaDocumentation;


        _document = document;
        _schemaElement = document.ProjectInformation;
        // Schema.Lookup returns null when no schema with this GUID is loaded; nothing is created
        // here, and with a null _schema Serialize skips its normal write.
        _schema = Schema.Lookup(schemaGuid);

        string dataTableString = MySchema.GetEntityValueString(_schema, _schemaElement, schemaFieldName);
        if (string.IsNullOrEmpty(dataTableString))
        {
            _dataSet = new DataSet(DataSet_Name);
            _dataTable = new DataTable(Main_TableName);
            _dataTable.Columns.Add(Code_FieldName);
            _dataTable.Columns.Add(Value_FieldName);

            _dataSet.Tables.Add(_dataTable);
        }
        else
        {
          _dataSet = Serializer.DeserializeXml(dataTableString, typeof(DataSet)) as DataSet;
          if (_dataSet.Tables.Contains(Main_TableName))
          {
            _dataTable = _dataSet.Tables[Main_TableName];
          }
        }
      }
      catch (Exception ex)
      {
          DebugUtilities.WriteLine("   Init(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)  ", ex);
      }
    }

    #endregion

    #region Соответствующий класс

    /// <summary>
    /// Returns a view of the current rows whose Code equals CodeId, using the filter text built by
    /// DataSetUtilities, or null when building the view throws.
    /// </summary>
    protected DataView GetDataView(string CodeId)
    {
      try
      {
        DataView dvRadiatorTable = new DataView(_dataTable,
                                                DataSetUtilities.GetString4RowFilter(Code_FieldName, CodeId),
                                                "",
                                                DataViewRowState.CurrentRows);

        return dvRadiatorTable;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" GetDataView(string CodeId)  ", ex);
      }
      return null;
    }

    #endregion Соответствующий класс

    #region Сериализация поправочных коэффициентов
    /// <summary>
    /// Writes the whole DataSet as XML into the schema field, then regenerates the document.
    /// </summary>
    public void Serialize(bool forceNullSerialization = false)
    {
      try
      {
        // The normal write needs the schema, set and table all assigned; if any is missing,
        // nothing is stored unless forceNullSerialization is true.
        if ((_schema != null) && (_dataSet != null) && (_dataTable != null))
        {
          string dataTable = Serializer.SerializeXml(_dataSet);
          MySchema.SetSchemaEntity(_schema, _schemaElement,
                                   _schemaFieldName,
                                   dataTable);
          DocumentManager.RegenerateDocument(_document);
        }
        else if (forceNullSerialization)
        {
          // Storing an empty string makes the next Init treat the data as absent and build a new
          // empty table.
          MySchema.SetSchemaEntity(_schema, _schemaElement,
                                   _schemaFieldName,
                                   "");
          DocumentManager.RegenerateDocument(_document);
        }
      }
      catch (Exception ex)
      {
          DebugUtilities.WriteLine(" Serialize()  ", ex);
      }
    }
    #endregion Сериализация поправочных коэффициентов

    #region Получить таблицу с поправочными коэффициентами

    /// <summary>
    /// Получить таблицу с поправочными коэффициентами.
    /// </summary>
    /// <returns></returns>
    public DataTable GetDataTableMain()
    {
      try
      {
        // Returns the live table, not a copy, so edits made by callers are what Serialize saves.
        return _dataTable;
      }
      catch (Exception ex)
      {
          DebugUtilities.WriteLine(" GetDataTableMain()  ", ex);
      }
      return null;
    }
    #endregion Получить таблицу с поправочными коэффициентами

    #region Удаление элеменотов

    /// <summary>
    /// The UniqueId is read before the element is deleted so it is still available afterwards; if
    /// the deletion throws, the id is not added to deletedUids.
    /// </summary>
    public void DeleteElement(Element radiator, ref List<string> deletedUids)
    {
      try
      {
        // Удаляемый радиатор.
        string radiatorUID = radiator.UniqueId;

        // Удаляем радиатор.
        ElementInfoCS.DeleteElement(radiator);

        // Добавляем в список.
        deletedUids.Add(radiatorUID);
      }
      catch (Exception ex)
      {
          DebugUtilities.WriteLine(" aaaa  ", ex);
      }
    }

    public void RefreshSerialization(List<string> deletedUids)
    {
      try
      {
        #region Внести корректировки в список.

        // For each deleted id, a row is removed only when exactly one row has that Code; zero or
        // several matches leave the table unchanged for that id.
        foreach (string radiatorUID in deletedUids)
        {
          DataView dvItems = GetDataView(radiatorUID);
          if (dvItems.Count == 1)
          {
            // Удаляем из сериализации.
            dvItems[0].Delete();
          }
        }

        // Удаление из сериализации.
        _dataTable.AcceptChanges();

        #region Сериализуем исходные данные без создания нового документа.


        // AcceptChanges above removes the rows marked Deleted for good, so Serialize saves only
        // the remaining rows.
        Serialize();

        #endregion Сериализуем исходные данные без создания нового документа.

        #endregion Внести корректировки в список.
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" aaaa  ", ex);
      }
    }

    #endregion Удаление элеменотов
  }
}
