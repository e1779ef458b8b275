/*
 * Defines an interference-check rule table and keeps it in step with its grid and side panel.
 * SetDefaultConfiguration describes the columns, and SetFieldDataSources fills the combo-box
 * lists. SetFieldsData then loads stored rows into the grid. Grid events keep each row in order: a
 * hidden column holds the row's RuleParameterSet object, and the 3D shape list and shape
 * parameters are rebuilt whenever the insert element type or shape changes. Panel edits are copied
 * back into the grid's current row. Rows are keyed by a generated Guid string, and public getters
 * such as GetShape, GetInsertFamilyType and GetRuleParameterSet read saved values by that key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums;

namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Controllers
{
    public class InterferenceCheckController : Common.RulesConfiguration.RuleParameterConfigurationController
    {
        public InterferenceCheckController()
        {
            RulesConfigurationFileName = "InterferenceCheck_RuleParameterConfiguration.xml";
            // Copied into the configuration built by SetDefaultConfiguration, so a default
            // configuration carries this number.
            Version = 4;
        }


        /// <summary>
        /// Builds the column list in display order, with the Guid column as key field. The order
        /// matters: SetFieldsData assigns cells in this order, so InsertFamilyType is filled before
        /// Shape needs it. Any exception is logged and null is returned.
        /// </summary>
        public override RuleParameterConfiguration SetDefaultConfiguration()
        {
            try
            {
                var result = new RuleParameterConfiguration();
                result.Fields = new RuleParameterConfigurationFields();
                result.Fields.KeyFieldName = InterferenceCheckConstants.Guid_FieldName;
                result.Fields.Fields = new List<RuleParameterConfigurationField>();

                RuleParameterConfigurationField field;

                // Hidden key column. RowsAdded fills it with a fresh Guid string, and the getters
                // find rows by it.
                field = new RuleParameterConfigurationField();
                field.Name = InterferenceCheckConstants.Guid_FieldName;
                field.Caption = InterferenceCheckConstants.Guid_FieldName;
                field.FieldType = RuleParameterConfigurationFieldType.Text;
                field.Hidden = true;
                result.Fields.Fields.Add(field);

                field = new RuleParameterConfigurationField();
                field.Name = InterferenceCheckConstants.RuleName_FieldName;
                field.Caption = "Rule Name";
                field.FieldType = RuleParameterConfigurationFieldType.Text;
                result.Fields.Fields.Add(field);

                field = new RuleParameterConfigurationField();
                // Its combo list is the table named RelatedCategory_FieldName that
                // SetFieldDataSources adds.
                field.Name = InterferenceCheckConstants.RelatedCategory_FieldName;
                field.Caption = "Category";
                field.FieldType = RuleParameterConfigurationFieldType.ComboBox;
                result.Fields.Fields.Add(field);

                field = new RuleParameterConfigurationField();
                field.Name = InterferenceCheckConstants.InsertFamilyType_FieldName;
                field.Caption = "Insert Element Type";
                field.FieldType = RuleParameterConfigurationFieldType.ComboBox;
                result.Fields.Fields.Add(field);

                field = new RuleParameterConfigurationField();
                field.Name = InterferenceCheckConstants.RelatedCategory1_FieldName;
                field.Caption = "Related Category";
                field.FieldType = RuleParameterConfigurationFieldType.ComboBox;
                result.Fields.Fields.Add(field);

                // ComboBoxCell rather than ComboBox, because each cell gets its own list from
                // SetShape; the allowed shapes depend on that row's insert element type.
                field = new RuleParameterConfigurationField();
                field.Name = InterferenceCheckConstants.Shape_FieldName;
                field.Caption = "3D Shape";
                field.FieldType = RuleParameterConfigurationFieldType.ComboBoxCell;
                result.Fields.Fields.Add(field);

                field = new RuleParameterConfigurationField();
                field.Name = InterferenceCheckConstants.Active_FieldName;
                field.Caption = "Active";
                field.FieldType = RuleParameterConfigurationFieldType.Boolean;
                result.Fields.Fields.Add(field);

                // Hidden, but marked Serialize. SetFieldsData reads it back as XML from the column
                // named with Serialize_Postfix appended.
                field = new RuleParameterConfigurationField();
                field.Name = InterferenceCheckConstants.RuleParameterSet_FieldName;
                field.Caption = InterferenceCheckConstants.RuleParameterSet_FieldName;
                field.FieldType = RuleParameterConfigurationFieldType.Text;
                field.Hidden = true;
                field.Serialize = true;
                result.Fields.Fields.Add(field);

                result.Version = Version;

                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Replaces the whole data-source set on each call. Each table is named after the field
        /// whose combo box it feeds.
        /// </summary>
        public override void SetFieldDataSources()
        {
            try
            {
                RulesConfiguration.FieldDataSources = new DataSet();

                DataTable dtCategories = Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.RulesConfiguration.RulesConfiguration.GetRelatedCategories();
                dtCategories.TableName = InterferenceCheckConstants.RelatedCategory_FieldName;
                RulesConfiguration.FieldDataSources.Tables.Add(dtCategories);

                // A copy, so the extra "-- All Categories" row appears only in the Related
                // Category list and not in the Category list. Its Id 0 is the value
                // GetKeyByRelatedCategory4AllCategories filters for.
                DataTable useDataSource = dtCategories.Copy();
                useDataSource.TableName = InterferenceCheckConstants.RelatedCategory1_FieldName;
                DataRow row = useDataSource.NewRow();
                row["Id"] = 0;
                row["Name"] = "-- All Categories";
                useDataSource.Rows.InsertAt(row, 0);
                RulesConfiguration.FieldDataSources.Tables.Add(useDataSource);
                
                // Left empty here; SetShape fills a per-cell table instead.
                DataTable dt = GetDataTableStructureInt(InterferenceCheckConstants.Shape_FieldName);
                RulesConfiguration.FieldDataSources.Tables.Add(dt);

                DataTable dtIFT = GetDataTableStructureInt(InterferenceCheckConstants.InsertFamilyType_FieldName);
                // These ids are what the cell stores; SetShape and GetInsertFamilyType cast them
                // to InsertFamilyType.
                dtIFT.Rows.Add(new object[] { 0, "Point Based" });
                dtIFT.Rows.Add(new object[] { 1, "Line Based" });
                RulesConfiguration.FieldDataSources.Tables.Add(dtIFT);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Hides the parameter panel first. It shows the panel again only for an existing (not new)
        /// row whose hidden set cell has a value. If the grid has no current cell, the resulting
        /// exception is logged and the panel stays hidden.
        /// </summary>
        public override void SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                DataGridView dgv = sender as DataGridView;
                if (dgv != null)
                {
                    RulesControl.ruleParameterSetControlMain.Visible = false;
                    DataGridViewRow row = dgv.CurrentCell.OwningRow;
                    if (!row.IsNewRow)
                    {
                        RuleParameterSetControl ruleParameterSetControl = RulesControl.ruleParameterSetControlMain;
                        if(row.Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value == null) {
                            ruleParameterSetControl.Visible = false;
                            return;
                        }
                        RuleParameterSet ruleParameterSet = row.Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value as RuleParameterSet;
                        ruleParameterSetControl.Visible = true;
                        // Init must run before SetData, so the panel is bound to this row's set
                        // before it shows it.
                        ruleParameterSetControl.Init(ruleParameterSet);
                        ruleParameterSetControl.SetData();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public override void CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridView dgv = sender as DataGridView;
                if (dgv != null)
                {
                    // When the insert type changes, the shape list is rebuilt first. SetShape may
                    // move the shape to the first allowed item, and UpdateShapeParameters must
                    // then read that updated shape.
                    if (dgv.Columns[e.ColumnIndex].Name == InterferenceCheckConstants.InsertFamilyType_FieldName)
                    {
                        UpdateInsertFamilyTypeParameters(dgv, e);
                        UpdateShapeParameters(dgv, e);
                    }
                    else if (dgv.Columns[e.ColumnIndex].Name == InterferenceCheckConstants.Shape_FieldName)
                    {
                        UpdateShapeParameters(dgv, e);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }


        private void UpdateInsertFamilyTypeParameters(DataGridView dgv, DataGridViewCellEventArgs e)
        {
            var row = dgv.Rows[e.RowIndex];
            SetShape(row);
        }

        /// <summary>
        /// Gives Point rows five shapes and Line rows only Cilinder; any other type gets an empty
        /// list. It then binds the list to the row's shape cell and, if the current shape is not in
        /// it, switches to the first entry. Example: a row on Prism changed to Line finds no Id
        /// match and becomes Cilinder.
        /// </summary>
        private void SetShape(DataGridViewRow row)
        {
            // Throws when the cell is empty; the exception is handled by the caller's catch.
            InsertFamilyType insertFamilyType = (InsertFamilyType)(int)row.Cells[InterferenceCheckConstants.InsertFamilyType_FieldName].Value;
            DataTable dt = GetDataTableStructureInt(InterferenceCheckConstants.Shape_FieldName);
            switch (insertFamilyType)
            {
                case InsertFamilyType.Point:
                    dt.Rows.Add(new object[] { (int)(SolidProfileShape.ElementSolid), "Element Solid" });
                    dt.Rows.Add(new object[] { (int)(SolidProfileShape.Prism), "Prism" });
                    dt.Rows.Add(new object[] { (int)(SolidProfileShape.Cilinder), "Cilinder" });
                    dt.Rows.Add(new object[] { (int)(SolidProfileShape.Sphere), "Sphere" });
                    dt.Rows.Add(new object[] { (int)(SolidProfileShape.Halfsphere), "Halfsphere" });
                    break;
                case InsertFamilyType.Line:
                    dt.Rows.Add(new object[] { (int)(SolidProfileShape.Cilinder), "Cilinder" });
                    break;
                default:
                    break;
            }

            DataGridViewComboBoxCell cell;
            cell = row.Cells[InterferenceCheckConstants.Shape_FieldName] as DataGridViewComboBoxCell;
            // ValueType is set to the Id column type before binding, so the stored int values
            // match the list's ValueMember.
            cell.ValueType = dt.Columns["Id"].DataType;
            cell.DataSource = dt.DefaultView;
            cell.ValueMember = "Id";
            cell.DisplayMember = "Name";
            // An empty shape cell (the cast fails) or an empty list (dt.Rows[0] fails) lands in
            // the empty catch, and the cell value is left unchanged.
            try
            {
                int id = (int)row.Cells[InterferenceCheckConstants.Shape_FieldName].Value;
                DataView dv = new DataView(
                    dt, DataSetUtilities.GetString4RowFilter("Id", id),
                    "",
                    DataViewRowState.CurrentRows);
                if (dv.Count == 0)
                {
                    row.Cells[InterferenceCheckConstants.Shape_FieldName].Value = dt.Rows[0]["Id"];
                }
            }
            catch
            {
            }
        }

        private void UpdateRelatedCategoryParameters(DataGridView dgv, DataGridViewCellEventArgs e)
        {
            BuiltInCategory builtInCategory = (BuiltInCategory)(int)dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.RelatedCategory_FieldName].Value;
            RuleParameterSet ruleParameterSet = dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value as RuleParameterSet;
            ruleParameterSet.DeleteGroup(InterferenceCheckConstants.RelatedCategory_FieldName);
            switch (builtInCategory)
            {
                case BuiltInCategory.OST_DuctTerminal:
                case BuiltInCategory.OST_Sprinklers:
                    RuleParameter ruleParameter = new RuleParameter();
                    ruleParameter.Name = "SprinklerAlgorithm";
                    ruleParameter.Caption = "Algorithm";
                    ruleParameter.AddKeyValue("K", "Kosto");
                    ruleParameter.AddKeyValue("1", "vz 001");
                    ruleParameter.AddKeyValue("2", "vz 002");
                    ruleParameter.ValueString = "K";
                    ruleParameter.Group = InterferenceCheckConstants.RelatedCategory_FieldName;
                    ruleParameter.SetDataType(typeof(string));
                    ruleParameterSet.RuleParameters.Add(ruleParameter);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the previous shape's parameters by deleting the Shape_FieldName group, then adds
        /// length parameters for the new shape. Prism gets Width, Height and Depth; Cilinder gets
        /// Radius, plus Height only for point-based rows; Sphere and Halfsphere get Radius; any
        /// other shape adds none. If the row has no set, the exception reaches the caller's catch.
        /// </summary>
        private void UpdateShapeParameters(DataGridView dgv, DataGridViewCellEventArgs e)
        {
            SolidProfileShape solidProfileShape = (SolidProfileShape)(int)dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.Shape_FieldName].Value;
            RuleParameterSet ruleParameterSet = dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value as RuleParameterSet;
            ruleParameterSet.DeleteGroup(InterferenceCheckConstants.Shape_FieldName);
            switch (solidProfileShape)
            {
                case SolidProfileShape.Prism:
                    ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Width_ParameterName, "Width", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                    ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Height_ParameterName, "Height", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                    ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Depth_ParameterName, "Depth", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                    break;
                case SolidProfileShape.Cilinder:
                    ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Radius_ParameterName, "Radius", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                    // Guarded so that an empty insert type cell leaves the cylinder with Radius
                    // only instead of aborting.
                    try
                    {
                        InsertFamilyType insertFamilyType = (InsertFamilyType)(int)dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.InsertFamilyType_FieldName].Value;
                        if (insertFamilyType == InsertFamilyType.Point)
                        {
                            ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Height_ParameterName, "Height", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                        }
                    }
                    catch { }
                    break;
                case SolidProfileShape.Sphere:
                case SolidProfileShape.Halfsphere:
                    ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Radius_ParameterName, "Radius", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                    break;
                default:
                    break;
            }
        }


        public override void SetRulesControlExternalCellValidating()
        {
            RuleParameterSetControl ruleParameterSetControlMain = RulesControl.ruleParameterSetControlMain;
            ruleParameterSetControlMain.ExternalCellValidating +=
                ruleParameterSetControlMain_CellValidating;
        }


        /// <summary>
        /// On each panel cell validation, reads the edited set back from the panel and stores it in
        /// the hidden column of the main grid's current row. It relies on the current row still
        /// being the one SelectionChanged loaded into the panel.
        /// </summary>
        private void ruleParameterSetControlMain_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                DataGridView dgv = sender as DataGridView;
                if (dgv != null)
                {
                    RuleParameterSet ruleParameterSet = RulesControl.ruleParameterSetControlMain.GetRuleParameterSet(_document);
                    if (ruleParameterSet != null)
                    {
                        DataGridViewCell currentCell = RulesControl.dgData.CurrentCell;
                        if (currentCell != null)
                        {
                            currentCell.OwningRow.Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value = ruleParameterSet;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Adds one grid row per stored data row and copies every configured field into it. Row
        /// indexes come from the counter, which matches grid positions only when the grid held no
        /// data rows before. Rows.Add raises RowsAdded, which writes a new Guid, Active false and
        /// an empty set; the loop then overwrites these with the stored values.
        /// </summary>
        public override void SetFieldsData()
        {
            try
            {
                if (RulesConfiguration.Data != null)
                {
                    DataSet dataSet = RulesConfiguration.Data;
                    DataTable dataTable = dataSet.Tables[Data_FieldName];
                    int dgvRowIndex = 0;
                    DataGridView dgv = RulesControl.dgData;
                    foreach (DataRow row in dataTable.Rows)
                    {
                        dgv.Rows.Add();
                        DataGridViewRow dgvRow = dgv.Rows[dgvRowIndex];
                        foreach (RuleParameterConfigurationField fieldConfig in RulesConfiguration.Fields.Fields)
                        {
                            if (fieldConfig.Name == InterferenceCheckConstants.RuleParameterSet_FieldName)
                            {
                                string xml = row[InterferenceCheckConstants.RuleParameterSet_FieldName + Serialize_Postfix].ToString();
                                // The set comes back as a new object from XML rather than from the
                                // DataRow value, so the grid cell holds a live RuleParameterSet.
                                RuleParameterSet ruleParameterSet = Serializer.DeserializeXml(xml, typeof(Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters.RuleParameterSet))
                                    as Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters.RuleParameterSet;
                                dgvRow.Cells[fieldConfig.Name].Value = ruleParameterSet;
                            }
                            else
                            {
                                dgvRow.Cells[fieldConfig.Name].Value = row[fieldConfig.Name];
                                // Shape is bound only after its value is assigned. In the default
                                // field order, InsertFamilyType is already set here, so SetShape
                                // can pick the right list.
                                if (fieldConfig.Name == InterferenceCheckConstants.Shape_FieldName)
                                {
                                    SetShape(dgvRow);
                                }
                            }
                        }
                        ++dgvRowIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Gives every newly added row a fresh Guid key, an inactive flag and an empty parameter
        /// list, covering batches of RowCount rows starting at RowIndex.
        /// </summary>
        public override void RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            try
            {
                DataGridView dgv = sender as DataGridView;
                if (dgv != null)
                {
                    for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
                    {
                    DataGridViewRow row = dgv.Rows[i];
                    DataGridViewCell guidCell = row.Cells[InterferenceCheckConstants.Guid_FieldName];
                    guidCell.Value = Guid.NewGuid().ToString();
                    row.Cells[InterferenceCheckConstants.Active_FieldName].Value = false;

                    RuleParameterSet ruleParameterSet = new RuleParameterSet();
                    ruleParameterSet.RuleParameters = new List<RuleParameter>();
                    row.Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value = ruleParameterSet;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Handles only the rule-parameter-set field; any other field name, or failed XML, returns
        /// null.
        /// </summary>
        public override object DeserializeValue(string fieldName, string value)
        {
            try
            {
                if (fieldName == InterferenceCheckConstants.RuleParameterSet_FieldName)
                {
                    return Serializer.DeserializeXml(value, typeof(RuleParameterSet)) as RuleParameterSet;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        private void vzTmpRun(object sender, EventArgs e)
        {
            try
            {
                InterferenceCheckController interferenceCheckController = new InterferenceCheckController();
                interferenceCheckController.InitRuleParameterConfiguration();
                MEPSystemElementsInterferenceCheck interferenceCkeck = new MEPSystemElementsInterferenceCheck(_commandData);
                interferenceCkeck.InterferenceController = interferenceCheckController;
                interferenceCkeck.RunInterferenceCheck1();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Finds the active rule whose Category equals categoryId and whose Related Category is 0
        /// ("-- All Categories"), searching the first data table. It returns that row's Guid; when
        /// several rows match, the first in the view wins. It returns null with no configuration,
        /// no match or an error.
        /// </summary>
        public string GetKeyByRelatedCategory4AllCategories(int categoryId)
        {
            try
            {
                if (RulesConfiguration == null) { return null; }
                DataTable dataSource = RulesConfiguration.Data.Tables[0];
                string rowFilter = DataSetUtilities.GetString4RowFilter(InterferenceCheckConstants.RelatedCategory_FieldName, categoryId) +
                    " AND " + DataSetUtilities.GetString4RowFilter(InterferenceCheckConstants.RelatedCategory1_FieldName, 0) +
                    " AND " + DataSetUtilities.GetString4RowFilter(InterferenceCheckConstants.Active_FieldName, true);
                DataView dv = new DataView(dataSource, rowFilter,
                    "", DataViewRowState.CurrentRows);
                if (dv.Count > 0)
                {
                    return dv[0][InterferenceCheckConstants.Guid_FieldName].ToString();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Falls back to ElementSolid if the lookup or the int cast fails.
        /// </summary>
        public SolidProfileShape GetShape(string key)
        {
            try
            {
                return (SolidProfileShape)(int)GetFieldValue(key, InterferenceCheckConstants.Shape_FieldName);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return SolidProfileShape.ElementSolid;
        }

        /// <summary>
        /// Falls back to Point if the lookup or the int cast fails.
        /// </summary>
        public InsertFamilyType GetInsertFamilyType(string key)
        {
            try
            {
                return (InsertFamilyType)(int)GetFieldValue(key, InterferenceCheckConstants.InsertFamilyType_FieldName);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return InsertFamilyType.Point;
        }

        public RuleParameterSet GetRuleParameterSet(string key)
        {
            try
            {
                return GetFieldValue(key, InterferenceCheckConstants.RuleParameterSet_FieldName) as RuleParameterSet;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the element's location fits the rule's insert type: a location
        /// point for Point, or a location curve that is a straight Line for Line. A curve of
        /// another kind, such as an Arc, gives false, as do other types and errors.
        /// </summary>
        public bool CheckLocation(string key, Element element)
        {
            try
            {
                InsertFamilyType insertFamilyType = GetInsertFamilyType(key);
                switch (insertFamilyType)
                {
                    case InsertFamilyType.Point:
                        XYZ point = MyGeometry.GetLocationPointPoint(element);
                        if (point != null) { return true; }
                        break;
                    case InsertFamilyType.Line:
                        Autodesk.Revit.DB.Line line = MyGeometry.GetLocationCurveCurve(element) as Autodesk.Revit.DB.Line;
                        if (line != null) { return true; }
                        break;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }
            return false;
        }
    }
}
