/*
 * Manages a rule grid in a Revit command dialog. It loads a versioned XML rule configuration from
 * application data, falling back to a file in the library folder or a default. It builds one grid
 * column per configured field and writes the edited rows back as XML. Init must run first, since
 * every later call reads RulesConfiguration and RulesControl. Derived classes fill in the virtual
 * hooks for data sources, defaults, grid data and deserializing stored values.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.IO;
using System.Data;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.RulesConfiguration
{
    /// <summary>
    /// Holds the loaded configuration and the grid control between Init and the later event
    /// handlers, Serialize and GetFieldValue.
    /// </summary>
    public class RuleParameterConfigurationController
    {
        /// <summary>
        /// Base name of the configuration file. Saved copies use this name with a leading
        /// underscore.
        /// </summary>
        public string RulesConfigurationFileName = "RuleParameterConfiguration.xml";
        public RuleParameterConfiguration RulesConfiguration = null;
        protected ConfigureRulesControl RulesControl;

        protected ExternalCommandData _commandData;
        protected Document _document;

        /// <summary>
        /// Expected configuration version. A loaded file whose Version differs from it is not used.
        /// </summary>
        protected int Version;
        protected string _libraryLocation;

        /// <summary>
        /// Returns true only when a configuration was obtained, its field data sources exist and
        /// the columns were built. Any exception, such as a missing library file during the copy,
        /// is logged and gives false.
        /// </summary>
        public bool Init(ExternalCommandData commandData, ConfigureRulesControl ucConfigureRules, string libraryLocation)
        {
            try
            {
                RulesControl = ucConfigureRules;
                // Links the control back to this controller before the grid is cleared and
                // rebuilt.
                RulesControl.Controller = this;
                SetRulesControlExternalCellValidating();
                RulesControl.dgData.Rows.Clear();
                RulesControl.dgData.Columns.Clear();
                _commandData = commandData;
                _document = commandData.Application.ActiveUIDocument.Document;
                _libraryLocation = libraryLocation;


                // Runs at most twice. The first pass reads the stored file. If that file is
                // missing or has the wrong version, the library copy replaces the
                // underscore-prefixed file and the second pass reloads, then exits whatever it
                // found.
                bool defaultLoaded = false;
                while (true)
                {
                    RulesConfiguration = RuleParameterConfiguration.InitFromApplicationData(RulesConfigurationFileName);
                    // Example: stored Version 2 with expected 3 copies the library file. If the
                    // reload still reports 2, the check after the loop discards it.
                    if (defaultLoaded || (RulesConfiguration != null && Version == RulesConfiguration.Version))
                        break;
                    defaultLoaded = true;
                    string destFileName = ApplicationData.GetFileName("_" + RulesConfigurationFileName, ApplicationData.FileExistsAction.Delete);
                    string sourceFileName = System.IO.Path.Combine(_libraryLocation, RulesConfigurationFileName);
                    System.IO.File.Copy(sourceFileName, destFileName);
                    //it will loop only one more time
                }
                if (RulesConfiguration != null && Version != RulesConfiguration.Version)
                    RulesConfiguration = null;

                if (RulesConfiguration == null)
                    RulesConfiguration = SetDefaultConfiguration();
                if (RulesConfiguration == null)
                    return false;



                // Must precede SetFields, because combo columns read their tables from
                // FieldDataSources by field name.
                SetFieldDataSources();
                if (RulesConfiguration.FieldDataSources == null)
                    return false;

                SetFields();
                SetFieldsData();

                RulesControl.ruleParameterSetControlMain.Visible = false;

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return false;
        }

        public virtual void SetFieldsData()
        {
        }

        public virtual void SetRulesControlExternalCellValidating()
        {
        }
        /// <summary>
        /// Adds columns in the order of the configured fields. A field type not listed in the
        /// switch gets no column. A hidden field still gets a column, so its value is still saved,
        /// but it is not shown.
        /// </summary>
        public virtual void SetFields()
        {
            foreach (var field in RulesConfiguration.Fields.Fields)
            {
                DataGridViewColumn col = null;
                switch (field.FieldType)
                {
                    case RuleParameterConfigurationFieldType.String:
                        col = AddTextBoxColumn(field);
                        break;
                    case RuleParameterConfigurationFieldType.DataSource:
                        col = AddComboBoxColumn(field, true);
                        break;
                    case RuleParameterConfigurationFieldType.Boolean:
                        col = AddBooleanColumn(field);
                        break;
                    case RuleParameterConfigurationFieldType.Elements:
                        col = AddComboBoxColumn(field, false);
                        break;
                    default:
                        break;
                }
                if (field.Hidden && col != null)
                    col.Visible = false;
            }
        }

        private DataGridViewColumn AddTextBoxColumn(RuleParameterConfigurationField f)
        {
            var dgData = RulesControl.dgData;

            DataGridViewTextBoxColumn dgvTextBoxColumn = new DataGridViewTextBoxColumn();
            dgvTextBoxColumn.Name = f.Name;
            dgvTextBoxColumn.HeaderText = f.Caption;
            dgvTextBoxColumn.ValueType = typeof(string);
            dgData.Columns.Add(dgvTextBoxColumn);
            return dgvTextBoxColumn;

        }
        private DataGridViewColumn AddBooleanColumn(RuleParameterConfigurationField f)
        {
            var dgData = RulesControl.dgData;

            DataGridViewCheckBoxColumn dgvCheckBoxColumn = new DataGridViewCheckBoxColumn();
            dgvCheckBoxColumn.Name = f.Name;
            dgvCheckBoxColumn.HeaderText = f.Caption;
            dgvCheckBoxColumn.ValueType = typeof(bool);
            dgData.Columns.Add(dgvCheckBoxColumn);
            return dgvCheckBoxColumn;
        }

        /// <summary>
        /// The cell value type is taken from the table's Id column, so stored values are Ids while
        /// Name is displayed. If no table carries the field's name, dt is null and the exception
        /// ends Init with false. With initData false, as for Elements fields, the column is left
        /// without a data source.
        /// </summary>
        private DataGridViewColumn AddComboBoxColumn(RuleParameterConfigurationField f, bool initData)
        {
            var dgData = RulesControl.dgData;
            DataGridViewComboBoxColumn dgvComboBoxColumn = new DataGridViewComboBoxColumn();
            dgvComboBoxColumn.Name = f.Name;
            dgvComboBoxColumn.HeaderText = f.Caption;
            var dt = RulesConfiguration.FieldDataSources.Tables[f.Name];
            dgvComboBoxColumn.ValueType = dt.Columns["Id"].DataType;
            if (initData)
            {
                dgvComboBoxColumn.DataSource = dt.DefaultView;
                dgvComboBoxColumn.ValueMember = "Id";
                dgvComboBoxColumn.DisplayMember = "Name";
            }
            dgData.Columns.Add(dgvComboBoxColumn);
            return dgvComboBoxColumn;
        }

        public virtual void SetFieldDataSources()
        {
            RulesConfiguration.FieldDataSources = new DataSet();
        }
        /// <summary>
        /// Builds an empty lookup table shaped the way AddComboBoxColumn expects: an int Id column
        /// and a string Name column.
        /// </summary>
        public DataTable GetDataTableStructureInt(string tableName)
        {
            System.Data.DataTable dt = new DataTable(tableName);
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Name");
            return dt;
        }


        public virtual RuleParameterConfiguration SetDefaultConfiguration()
        {
            return null;

        }

        /// <summary>
        /// Any change of selection hides the main parameter-set control. Errors are only logged.
        /// </summary>
        public virtual void SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                RulesControl.ruleParameterSetControlMain.Visible = false;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        public virtual void CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {

        }
        /// <summary>
        /// Writes the grid to fileName, or to the underscore-prefixed file in application data when
        /// fileName is null. A grid holding only the new-row placeholder writes nothing and leaves
        /// the previous file as it was.
        /// </summary>
        public virtual void Serialize(DataGridView dgData, string fileName = null)
        {
            try
            {
                if (dgData.Rows.Count == 1 && dgData.Rows[0].IsNewRow)
                    return;

                RuleParameterConfiguration conf = new RuleParameterConfiguration();
                // The saved file carries the current Version, so Init accepts it on the next load.
                conf.Version = Version;
                conf.Fields = RulesConfiguration.Fields;
                conf.Data = new DataSet(Data_FieldName);
                DataTable dt = new DataTable(Data_FieldName);
                conf.Data.Tables.Add(dt);

                SetDataFields(ref dt, dgData);



                bool allOK = true;
                // Rows are taken in display order and stop at the new-row placeholder. One failed
                // row aborts the whole save, so no partial file is written.
                for (int i = 0; i <= dgData.Rows.Count - 1; i++)
                {
                    DataGridViewRow row = dgData.Rows[i];
                    if (row.IsNewRow) break;
                    if (!AddRow(row, dt))
                    {
                        allOK = false;
                        break;
                    }
                }
                if (allOK)
                {
                    if (fileName == null)
                        ApplicationData.SerializeXml(conf, "_" + RulesConfigurationFileName);
                    else
                        Serializer.SerializeXml(conf, fileName);
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }
        /// <summary>
        /// Copies one grid row into dt. An empty or DBNull cell fails the row and becomes the only
        /// selected cell, which points the user to the value that is missing.
        /// </summary>
        public virtual bool AddRow(DataGridViewRow row, DataTable dt)
        {
            try
            {
                DataRow r = dt.NewRow();
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (cell.Value == null || cell.Value is DBNull)
                    {
                        foreach (DataGridViewCell c in cell.DataGridView.SelectedCells)
                        {
                            c.Selected = false;
                        }
                        cell.Selected = true;
                        return false;
                    }
                    // Looks up the field by column name, so a column must carry the name of a
                    // configured field.
                    var field = RulesConfiguration.Fields.GetField(cell.OwningColumn.Name);
                    if (field.Serialize)
                    {

                        // A serializing field is stored as an XML string in the column named with
                        // the postfix. For example, field Types is stored in column Types_S.
                        var xml = Serializer.SerializeXml(cell.Value);
                        r[cell.OwningColumn.Name + Serialize_Postfix] = xml;
                    }
                    else
                    {
                        r[cell.OwningColumn.Name] = cell.Value;
                    }
                }
                dt.Rows.Add(r);
                return true;
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" aaaa  ", ex); }
            return false;
        }

        /// <summary>
        /// Used as the name of both the DataSet and its single table.
        /// </summary>
        protected string Data_FieldName = "Data";
        protected string Serialize_Postfix = "_S";
        /// <summary>
        /// Builds the columns of the data table to match AddRow. Serialized fields get an untyped
        /// postfixed column. Other fields take the ValueType of the grid column with the same name.
        /// A field whose column cannot be added is skipped, and AddRow then fails on any row that
        /// holds a value for it.
        /// </summary>
        public virtual void SetDataFields(ref DataTable dt, DataGridView dgData)
        {
            try
            {
                foreach (var field in RulesConfiguration.Fields.Fields)
                {
                    try
                    {
                        if (field.Serialize)
                        {
                            dt.Columns.Add(field.Name + Serialize_Postfix);
                        }
                        else
                        {
                            dt.Columns.Add(field.Name, dgData.Columns[field.Name].ValueType);
                        }
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" aaaa  ", ex); }
        }

        public virtual void RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
        }

        /// <summary>
        /// Reloads the stored file with no version check and no fallback, so RulesConfiguration may
        /// become null.
        /// </summary>
        public virtual void InitRuleParameterConfiguration()
        {
            RulesConfiguration = RuleParameterConfiguration.InitFromApplicationData(RulesConfigurationFileName);
        }

        /// <summary>
        /// Returns the value of fieldName in the first data row whose key column, compared as text,
        /// equals key. For example, key "5" matches a stored int 5. Returns null when no row
        /// matches or when an error is logged.
        /// </summary>
        public object GetFieldValue(string key, string fieldName)
        {
            try
            {
                RuleParameterConfigurationField field = RulesConfiguration.Fields.GetField(fieldName);

                foreach (DataRow row in RulesConfiguration.Data.Tables[0].Rows)
                {
                    var id = row[RulesConfiguration.Fields.KeyFieldName].ToString();
                    if (id == key)
                    {
                        if (field.Serialize)
                        {
                            var xml = row[fieldName + Serialize_Postfix].ToString();
                            // Serialized values are turned back into objects by DeserializeValue.
                            // The base version returns null for these.
                            return DeserializeValue(fieldName, xml);
                        }
                        else
                        {
                            return row[fieldName];
                        }
                    }
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(" aaaa  ", ex); }
            return null;
        }

        /// <summary>
        /// Hook for rebuilding objects from the XML written by AddRow. It receives the field name
        /// so an override can pick the target type.
        /// </summary>
        public virtual object DeserializeValue(string fieldName, string val)
        {
            return null;
        }


    }
}
