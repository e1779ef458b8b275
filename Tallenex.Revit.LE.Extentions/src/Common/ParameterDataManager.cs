/*
 * Keeps column tooltips, keyed by name and category, in an XML-serialized DataSet held as a string
 * in an extensible storage entity on the document's Project Information. Init builds a manager and
 * calls SetData, which reads that string and falls back to a new empty table, written back to
 * storage, when the field is missing, unreadable or has the wrong columns. UpdateParameterToolTip
 * edits the table in memory only, and Serialize must be called afterwards to store it. SetToolTips
 * and GetToolTip read tooltips back, and only a single matching row counts as a hit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common
{
  public class ParameterDataManager
  {
    private DataSet _dataSet;
    private DataTable _toolTipsData;
    /// <summary>
    /// Stays INVALID unless Init is given exactly one category; while INVALID, SetToolTips does
    /// nothing.
    /// </summary>
    public BuiltInCategory Category = BuiltInCategory.INVALID;
    private Schema _schema;
    private ExternalCommandData _commandData;
    private Document _document;

    public static void ShowToolTips(ExternalCommandData commandData)
    {
      var parameterDataManager = Init(commandData);
      parameterDataManager.ShowToolTips();
    }

    /// <summary>
    /// Shows the tooltip table's default view in a modal dialog; when Init failed to load a table,
    /// _toolTipsData is null and nothing is shown.
    /// </summary>
    public void ShowToolTips()
    {
      if (_toolTipsData == null)
        return;
      new FormShowData(_toolTipsData.DefaultView, "Tool Tips", DataGridViewSelectionMode.FullRowSelect, new[]
      {
        true,
        true
      }, new[]
      {
        100,
        300
      }, null).ShowDialog();
    }

    public static ParameterDataManager Init(ExternalCommandData commandData, Dictionary<int, Category> categories)
    {
      var manager = Init(commandData);
      // With zero or several categories Category is left INVALID; the single key is an int cast to
      // BuiltInCategory.
      if (categories.Count == 1)
        manager.Category = (BuiltInCategory)categories.FirstOrDefault().Key;
      return manager;
    }

    public static ParameterDataManager Init(ExternalCommandData commandData)
    {
      var manager = new ParameterDataManager()
      {
        _commandData = commandData,
        _document = commandData.Application.ActiveUIDocument.Document
      };
      // Any failure while loading is logged and swallowed, so the caller still gets a manager,
      // possibly without a table.
      try
      {
        manager.SetData();
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" Init(ExternalCommandData commandData)  ", ex);
      }
      return manager;
    }

    private void SetData()
    {
      ProjectInfo projectInformation = this._document.ProjectInformation;
      // The schema field named SchemaName, read below as a string, holds the whole DataSet as XML.
      this._schema = MySchema.GetOrCreateSchema(MySchema.ParameterDataManagerSchemaData.SchemaName, new Element[1]
      {
        projectInformation
      }, UnitType.UT_Number, MySchema.ParameterDataManagerSchemaData.SchemaName, "ParameterDataManager schema", typeof (string));
      Utilities.Utilities.RegenerateDocument(this._document);
      string xml = null;
      
      Entity entity = projectInformation.GetEntity(this._schema);
      try
      {
        xml = entity.Get<string>(this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
      }
      catch (Exception ex1)
      {
        // Reading failed: store an entity with an empty string, regenerate, and read it back so
        // xml comes from a valid entity.
        DebugUtilities.WriteLine(" SetData()  1", ex1);
        Entity entity2 = new Entity(_schema);
        Field field = _schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
        entity2.Set<string>(field, "");
        projectInformation.SetEntity(entity2);
        Utilities.Utilities.RegenerateDocument(_document);
        entity = projectInformation.GetEntity(_schema);
        xml = entity.Get<string>(_schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
      }
      try
      {
        // If the result is not a DataSet, the null makes the next line throw, so the catch below
        // rebuilds the data.
        this._dataSet = Serializer.DeserializeXml(xml, typeof (DataSet)) as DataSet;
        DataTable dataTable = this._dataSet.Tables["ToolTipsData"];
        // When CheckDataTableStructure reports a mismatch against a fresh table, the stored data
        // is replaced with an empty table.
        bool flag = DataSetUtilities.CheckDataTableStructure(dataTable, this.InitToolTipsDataTable());
        if (!flag)
          this.InitNew(projectInformation, entity, xml);
        this._toolTipsData = this._dataSet.Tables["ToolTipsData"];
      }
      catch (Exception ep)
      {
        DebugUtilities.WriteLine(" SetData()  2", ep);
        InitNew(projectInformation, entity, xml);
      }
    }

    /// <summary>
    /// Replaces the stored data with an empty ToolTipsData table, then reads it back from the
    /// entity and deserializes it so the in-memory set matches storage; the entity and string
    /// parameters are only overwritten locally.
    /// </summary>
    private void InitNew(
      ProjectInfo pi,
      Entity retrievedEntity,
      string retrievedData)
    {
      this.InitToolTipsDataSet();
      string xml = Serializer.SerializeXml(this._dataSet);
      Entity entity = new Entity(this._schema);
      Field field = this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
      entity.Set<string>(field, xml);
      pi.SetEntity(entity);
      Utilities.Utilities.RegenerateDocument(this._document);
      retrievedEntity = pi.GetEntity(this._schema);
      retrievedData = retrievedEntity.Get<string>(this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
      this._dataSet = Serializer.DeserializeXml(retrievedData, typeof (DataSet)) as DataSet;
      this._toolTipsData = this._dataSet.Tables["ToolTipsData"];
    }

    private void InitToolTipsDataSet()
    {
      this._dataSet = new DataSet("Data");
      this._toolTipsData = this.InitToolTipsDataTable();
      this._dataSet.Tables.Add(this._toolTipsData);
    }

    private DataTable InitToolTipsDataTable()
    {
      // CaseSensitive makes row filtering on this table distinguish case, so names differing only
      // in case are separate rows.
      DataTable dataTable = new DataTable("ToolTipsData")
      {
        Columns =
        {
          "Name",
          "ToolTip",
          "Category"
        },
        CaseSensitive = true
      };
      return dataTable;
    }

    public void UpdateParameterToolTip(
      DataGridViewColumn column,
      BuiltInCategory category)
    {
      try
      {
        // category.ToString() gives the enum name, the same key form SetToolTips builds from
        // Category.
        this.UpdateParameterToolTip(column.Name, column.ToolTipText, category.ToString());
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" UpdateParameterToolTip(DataGridViewColumn column, BuiltInCategory category)  ", ex);
      }
    }

    public void UpdateParameterToolTip(string name, string columnToolTipText, string category)
    {
      try
      {
        // Rows are matched on name and category together; no match adds a row, one match is
        // updated in place, and more matches are deleted instead of updated.
        DataView dataView = this.GetDataView(name, category);
        if (dataView == null || dataView.Count == 0)
        {
          DataRow row = this._toolTipsData.NewRow();
          row["Name"] = name;
          row["ToolTip"] = columnToolTipText;
          row["Category"] = category;
          this._toolTipsData.Rows.Add(row);
        }
        else if (dataView.Count == 1)
        {
          string str1 = dataView[0]["ToolTip"].ToString();
          if (str1 != columnToolTipText)
            dataView[0]["ToolTip"] = columnToolTipText;
          string str2 = dataView[0]["Category"].ToString();
          if (str2 != category)
            dataView[0]["Category"] = category;
        }
        else
        {
          if (dataView.Count <= 1)
            return;
          // Rows are deleted from the front of the view, with each failure ignored; the tooltip
          // passed in is not stored in this branch.
          for (int index = 0; index < dataView.Count; ++index)
          {
            try
            {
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
        DebugUtilities.WriteLine(" UpdateParameterToolTip(DataGridViewColumn column)  ", ex);
      }
    }

    /// <summary>
    /// Overwrites the storage entity with the whole current DataSet; until this runs, tooltip edits
    /// live only in memory. SetEntity changes the document, which Revit permits only inside an open
    /// transaction.
    /// </summary>
    public void Serialize()
    {
      try
      {
        ProjectInfo projectInformation = this._document.ProjectInformation;
        string xml = Serializer.SerializeXml(this._dataSet);
        Entity entity = new Entity(this._schema);
        Field field = this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
        entity.Set<string>(field, xml);
        projectInformation.SetEntity(entity);
        Utilities.Utilities.RegenerateDocument(this._document);
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" Serialize()  ", ex);
      }
    }

    public void SetToolTips(ref DataGridView dataGridView)
    {
      try
      {
        // Without a single known category there is no key to look tooltips up by.
        if (this.Category == BuiltInCategory.INVALID)
          return;
        foreach (DataGridViewColumn dataGridViewColumn in dataGridView.Columns)
        {
          DataView dataView = this.GetDataView(dataGridViewColumn.Name, this.Category.ToString());
          // Columns with no match or with duplicate matches keep their current tooltip.
          if (dataView != null && dataView.Count == 1)
            dataGridViewColumn.ToolTipText = dataView[0]["ToolTip"].ToString();
        }
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" SetToolTips(ref DataGridView dataGridView)  ", ex);
      }
    }

    public string GetToolTip(string parameterName, string category)
    {
      try
      {
        DataView dataView = this.GetDataView(parameterName, category);
        if (dataView != null && dataView.Count == 1)
          return dataView[0]["ToolTip"].ToString();
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" GetToolTip(string parameterName, string category)  ", ex);
      }
      // Null means no row, duplicate rows, or a logged failure.
      return null;
    }

    /// <summary>
    /// Passes the Name and Category column pairs to DataSetUtilities.GetDataView; callers treat a
    /// null and an empty view the same.
    /// </summary>
    private DataView GetDataView(string name, string category)
    {
      return DataSetUtilities.GetDataView(this._toolTipsData, new[]
      {
        "Name",
        "Category"
      }, new[]
      {
        name,
        category
      });
    }
  }
}
