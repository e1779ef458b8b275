/*
 * Runs a grid-based rule editor whose columns and saved rows come from a versioned XML
 * configuration. Init binds the control, loads the configuration from application data and checks
 * its Version. On a mismatch or a missing file, it copies the library file once and reloads, and
 * after that it falls back to SetDefaultConfiguration. Next it builds data sources, then one grid
 * column per field, then fills data. Serialize does the reverse: it turns grid rows into a single
 * DataTable inside a new configuration, writing serialized fields into suffixed string columns.
 * Most steps are virtual hooks that return nothing or null in this class, so a subclass supplies
 * data sources, defaults and value deserialization.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;
using Tallenex.Revit.LorroZo.Utilities;
using System.IO;

namespace Tallenex.Revit.LorroZo.Common.RulesConfiguration
{
    public class RuleParameterConfigurationController
    {
        /// <summary>
        /// Name used for both the saved DataSet and its single table.
        /// </summary>
        protected string Data_FieldName = "Data";
        /// <summary>
        /// Suffix for the column that holds a field's value as an XML string. A serialized field
        /// "Type" is stored in column "Type_S".
        /// </summary>
        protected string Serialize_Postfix = "_S";
        public RuleParameterConfiguration RulesConfiguration;
        public string RulesConfigurationFileName = "RuleParameterConfiguration.xml";
        protected ConfigureRulesControl RulesControl;
        protected ExternalCommandData _commandData;
        protected Document _document;
        /// <summary>
        /// Read here but assigned nowhere in this class, so it stays 0 unless a subclass sets it.
        /// Saved configurations carry it, and Init compares against it.
        /// </summary>
        protected int Version;
        protected string _libraryLocation;

        public bool Init(ExternalCommandData commandData, ConfigureRulesControl ucConfigureRules, string libraryLocation)
        {
            try
            {
                RulesControl = ucConfigureRules;
                RulesControl.Controller = this;
                SetRulesControlExternalCellValidating();
                RulesControl.dgData.Rows.Clear();
                RulesControl.dgData.Columns.Clear();
                _commandData = commandData;
                _document = commandData.Application.ActiveUIDocument.Document;
                _libraryLocation = libraryLocation;
                var copyNew = false;
                // First pass: a loaded configuration with a matching version breaks out at once.
                // Otherwise copyNew is set, the library file is copied to the path returned for
                // the "_"-prefixed name, and the loop runs again. The second pass always breaks
                // because copyNew is true, so the copy happens at most once.
                while (true)
                {
                    RulesConfiguration =
                        RuleParameterConfiguration.InitFromApplicationData(RulesConfigurationFileName);

                    if (copyNew || RulesConfiguration != null && Version == RulesConfiguration.Version)
                        break;

                    copyNew = true;
                    var newFileName = ApplicationData.GetFileName("_" + RulesConfigurationFileName,
                        ApplicationData.FileExistsAction.Delete
                        );
                    var libFileName = Path.Combine(_libraryLocation, RulesConfigurationFileName);
                    File.Copy(libFileName, newFileName);
                }

                // A configuration that still has the wrong version after the copy is discarded, so
                // the default is used instead.
                if (RulesConfiguration != null && Version != RulesConfiguration.Version)
                    RulesConfiguration = null;

                if (RulesConfiguration == null)
                    RulesConfiguration = SetDefaultConfiguration();

                // The base SetDefaultConfiguration returns null, so without a subclass override a
                // missing or outdated file makes Init return false.
                if (RulesConfiguration == null) return false;

                // Must run before SetFields, because combo-box columns look up their table in
                // FieldDataSources by field name.
                SetFieldDataSources();

                if (RulesConfiguration.FieldDataSources == null) return false;

                SetFields();
                SetFieldsData();
                RulesControl.ruleParameterSetControlMain.Visible = false;
                return true;
            }
            catch (Exception exp)
            {
                // Any failure in the steps above ends here and Init returns false, including a
                // File.Copy that cannot find the library file.
                DebugUtilities.WriteLine(" aaaa  ", exp);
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
        /// Adds columns in the order the fields are listed. A field type not handled below creates
        /// no column, and Hidden is applied only when a column exists.
        /// </summary>
        public virtual void SetFields()
        {
            foreach (RuleParameterConfigurationField f in RulesConfiguration.Fields.Fields)
            {
                DataGridViewColumn col = null;
                switch (f.FieldType)
                {
                    case RuleParameterConfigurationFieldType.TextBox:
                        col = AddTextBoxColumn(f);
                        break;
                    case RuleParameterConfigurationFieldType.ComboBox:
                        col = AddComboBoxColumn(f, true);
                        break;
                    case RuleParameterConfigurationFieldType.Boolean:
                        col = AddBooleanColumn(f);
                        break;
                    case RuleParameterConfigurationFieldType.ComboBoxWithoutInitData:
                        col = AddComboBoxColumn(f, false);
                        break;
                }

                if (f.Hidden && col != null) col.Visible = false;
            }
        }

        private DataGridViewColumn AddTextBoxColumn(RuleParameterConfigurationField f)
        {
            var dgData = RulesControl.dgData;
            var col = new DataGridViewTextBoxColumn();
            col.Name = f.Name;
            col.HeaderText = f.Caption;
            col.ValueType = typeof (string);
            dgData.Columns.Add(col);
            return col;
        }

        private DataGridViewColumn AddBooleanColumn(RuleParameterConfigurationField f)
        {
            var dgData = RulesControl.dgData;
            var col = new DataGridViewCheckBoxColumn();
            col.Name = f.Name;
            col.HeaderText = f.Caption;
            col.ValueType = typeof (bool);
            dgData.Columns.Add(col);
            return col;
        }

        /// <summary>
        /// The data-source table named after the field must exist even when initData is false,
        /// because its Id column's type is read. The column's ValueType then matches the table
        /// keys. Without initData the column gets no data source, so its items must be supplied
        /// elsewhere.
        /// </summary>
        private DataGridViewColumn AddComboBoxColumn(RuleParameterConfigurationField f, bool initData)
        {
            var dgData = RulesControl.dgData;
            var col = new DataGridViewComboBoxColumn();
            col.Name = f.Name;
            col.HeaderText = f.Caption;
            
            var dt = RulesConfiguration.FieldDataSources.Tables[f.Name];
            col.ValueType = dt.Columns["Id"].DataType;
            if (initData)
            {
                col.DataSource = dt.DefaultView;
                col.ValueMember = "Id";
                col.DisplayMember = "Name";
            }
            dgData.Columns.Add(col);
            return col;
        }

        /// <summary>
        ///     must be overriden to set actual data sources
        /// </summary>
        public virtual void SetFieldDataSources()
        {
            // An empty DataSet, so a combo-box field here would find no table and column creation
            // would fail.
            RulesConfiguration.FieldDataSources = new DataSet();
        }

        /// <summary>
        ///     just a utility - gets the structure currently for an integer value - may be extended in the future
        /// </summary>
        public DataTable GetDataTableStructureInt(string tableName)
        {
            // GetDataTableStructureInt("Types") yields a table with an int "Id" column and a
            // string "Name" column, since Columns.Add with only a name uses string. These names
            // match the ValueMember and DisplayMember used for combo columns.
            var dt = new DataTable(tableName);
            dt.Columns.Add("Id", typeof (int));
            dt.Columns.Add("Name");
            return dt;
        }

        public virtual RuleParameterConfiguration SetDefaultConfiguration()
        {
            return null;
        }

        /// <summary>
        /// Any grid selection change hides the rule parameter set control.
        /// </summary>
        public virtual void SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                RulesControl.ruleParameterSetControlMain.Visible = false;
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
        }

        public virtual void CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        ///     serializes the rules from the ruleset control into the application data folder
        /// </summary>
        public virtual void Serialize(DataGridView dgData, string fileName = null /* if null then will used default file */)
        {
            try
            {
                // A grid holding only the new-row placeholder writes nothing, so any earlier file
                // stays as it was.
                if (dgData.Rows.Count == 1 && dgData.Rows[0].IsNewRow)
                    return;

                var cfg = new RuleParameterConfiguration();
                cfg.Version = Version;
                // The field definitions are shared by reference with the loaded configuration, not
                // copied.
                cfg.Fields = RulesConfiguration.Fields; // as separate structure with all the fields as well - is the one to initialize the Fields collection
                cfg.Data = new DataSet(Data_FieldName);
                var dt = new DataTable(Data_FieldName);
                cfg.Data.Tables.Add(dt);

                SetDataFields(ref dt, dgData);

                var Ok = true;
                // Rows are added until the placeholder new row. The first row that AddRow rejects
                // stops the loop, and then nothing is written at all.
                for (var r = 0; r <= dgData.Rows.Count - 1; r++)
                {
                    var row = dgData.Rows[r];
                    if (row.IsNewRow) break;
                    if (!AddRow(row, dt))
                    {
                        Ok = false;
                        break;
                    }
                }

                if (Ok)
                {
                    // With no file name the default "_"-prefixed name in application data is used;
                    // otherwise the given path is written directly.
                    if (fileName == null)
                        ApplicationData.SerializeXml(cfg, "_" + RulesConfigurationFileName);
                    else Serializer.SerializeXml(cfg, fileName);
                }
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
        }

        /// <summary>
        /// The DataRow is added to the table only after every cell has passed.
        /// </summary>
        public virtual bool AddRow(DataGridViewRow row, DataTable dt)
        {
            try
            {
                var drDataRow = dt.NewRow();
                foreach (DataGridViewCell cell in row.Cells)
                {
                    // An empty or DBNull cell becomes the grid's only selected cell, which marks
                    // it for the user, and the row is rejected.
                    if (cell.Value == null || cell.Value is DBNull)
                    {
                        foreach (DataGridViewCell cellSelected in cell.DataGridView.SelectedCells)
                            cellSelected.Selected = false;

                        cell.Selected = true;
                        return false;
                    }

                    var field = RulesConfiguration.Fields.GetField(cell.OwningColumn.Name);
                    if (field.Serialize)
                    {
                        // may be even passed an object that wants to serialize
                        var sVal = Serializer.SerializeXml(cell.Value);
                        drDataRow[cell.OwningColumn.Name + Serialize_Postfix] = sVal;
                    }
                    else
                        drDataRow[cell.OwningColumn.Name] = cell.Value;
                }

                dt.Rows.Add(drDataRow);
                return true;
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
            // Also reached when a column name has no matching field or no matching table column.
            return false;
        }

        /// <summary>
        /// Serialized fields get an untyped string column with the suffix. Other fields get a
        /// column of their grid column's ValueType. The inner catch skips a field that fails, such
        /// as a duplicate name, which makes DataColumnCollection throw, so the remaining fields are
        /// still added.
        /// </summary>
        public virtual void SetDataFields(ref DataTable dt, DataGridView dgData)
        {
            try
            {
                foreach (RuleParameterConfigurationField f in RulesConfiguration.Fields.Fields)
                    try
                    {
                        if (f.Serialize)
                        {
                            // may be even passed an object that wants to serialize
                            dt.Columns.Add(f.Name + Serialize_Postfix);
                        }
                        else dt.Columns.Add(f.Name, dgData.Columns[f.Name].ValueType);
                    }
                    catch
                    {
                    }
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
        }

        public virtual void RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
        }

        /// <summary>
        /// Reloads the configuration without the version check or fallbacks that Init applies.
        /// </summary>
        public virtual void InitRuleParameterConfiguration()
        {
            RulesConfiguration = RuleParameterConfiguration.InitFromApplicationData(RulesConfigurationFileName);
        }

        /// <summary>
        /// Scans the first data table for the first row whose key field, as a string, equals key. A
        /// serialized field is returned through DeserializeValue applied to its stored string. No
        /// match, or any error, returns null.
        /// </summary>
        public object GetFieldValue(string key, string fieldName)
        {
            try
            {
                var field = RulesConfiguration.Fields.GetField(fieldName);

                foreach (DataRow dr in RulesConfiguration.Data.Tables[0].Rows)
                {
                    var k = dr[RulesConfiguration.Fields.KeyFieldName].ToString();
                    if (k == key)
                    {
                        if (field.Serialize)
                        {
                            var ret = dr[fieldName + Serialize_Postfix].ToString();
                            return DeserializeValue(fieldName, ret);
                        }
                        return dr[fieldName];
                    }
                }
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
            return null;
        }

        /// <summary>
        /// The base returns null, so serialized fields read as null unless a subclass overrides
        /// this.
        /// </summary>
        public virtual object DeserializeValue(string fieldName, string val)
        {
            return null;
        }
    }
}
