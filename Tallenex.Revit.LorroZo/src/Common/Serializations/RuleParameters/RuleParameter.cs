/*
 * Holds one rule setting for XML storage and for display in a WinForms grid: name, caption, group,
 * display text, a numeric value with its unit type, and choices given either as key-value pairs or
 * as a DataSourceData. The SetDataSource methods replace a grid cell with a combo box, or fill it
 * as read-only text, from those choices. Numbers stay raw in ValueDouble while ValueString holds
 * the project-unit text. After loading, SetDataFromSerialization restores the unserialized
 * DataType and recomputes that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Tallenex.Revit.LorroZo.Utilities;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using System.Data;


namespace Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters {
    public class RuleParameter {
        /// <summary>
        /// Name of registered rule. 
        /// </summary>
        public String Name;
        public String Caption;
        public String Group;
        /// <summary>
        /// This string field contains formated value, and can display on grid of plugIn
        /// </summary>
        public String ValueString;
        [XmlIgnore]
        public String ToolTipDescription;
        /// <summary>
        /// Not written to XML; DataTypeString carries the type instead, and
        /// SetDataFromSerialization restores it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Type DataType;
        public string DataTypeString;
        /// <summary>
        /// Choices for SetDataSource; AddKeyValue creates the list on first use.
        /// </summary>
        public List<KeyValue> KeyValues;
        public DataSourceData DataSource;
        public String Format = "{ 0, 0 }";
        public bool ReadOnly;
        /// <summary>
        /// If Separator is True then we render this rule as a Separator. 
        /// </summary>
        public bool Separtator;
        /// <summary>
        /// Value in Revit internal units as passed to SetValueDouble.
        /// </summary>
        public double ValueDouble;
        public UnitType? UnitType;
        public bool Hidden;


        public RuleParameter() {

        }

        public void AddKeyValue(string Key, string Value) {
            if (KeyValues == null)
                KeyValues = new List<KeyValue>();
            KeyValues.Add(new KeyValue(Key, Value));
        }

        public void SetDataType(Type type) {
            DataType = type;
            // The full type name stored here is what Type.GetType reads back after
            // deserialization.
            DataTypeString = type.ToString();
        }


        /// <summary>
        /// The ref lets the caller's cell be replaced by a new combo box cell with one row per
        /// KeyValue, storing Key and showing Value.
        /// </summary>
        public void SetDataSource(ref System.Windows.Forms.DataGridViewCell cell) {
            DataTable dt = new DataTable();
            dt.Columns.Add("Key");
            dt.Columns.Add("Value");

            foreach (KeyValue kv in KeyValues)
                dt.Rows.Add(kv.Key, kv.Value);

            System.Windows.Forms.DataGridViewComboBoxCell cbCell = new System.Windows.Forms.DataGridViewComboBoxCell();
            cbCell.DataSource = dt;
            cbCell.ValueMember = "Key";
            cbCell.DisplayMember = "Value";

            cell = cbCell;
            return;

        }
        public void SetDataSource1(ref System.Windows.Forms.DataGridViewCell cell) {
            DataGridViewComboBoxCell cbCell = new System.Windows.Forms.DataGridViewComboBoxCell();
            // The sort is set on the DataTable's shared DefaultView, so other users of that view
            // see it too.
            if (DataSource.SortName != null) {
                DataSource.DataTable.DefaultView.Sort = DataSource.SortName;
            }
            cbCell.DataSource = DataSource.DataTable.DefaultView;
            cbCell.ValueMember = DataSource.ValueName;
            cbCell.DisplayMember = DataSource.DisplayName;

            cell = cbCell;
            return;

        }
        public void SetDataSource2(ref System.Windows.Forms.DataGridViewCell cell) {
            cell.Value = this.DataSource.ValueStrings_ToString();
            //Show only, without listChoices. 
            cell.ReadOnly = true;
            return;

        }

        public void SetValueDouble(Document _document, UnitType unitType, double valueDouble, bool useRevitRounding = false) {
            this.SetDataType(typeof(double));

            double converts = 0;

            // With rounding, the project's format units for this unit type are used; either way, a
            // failed conversion leaves the raw value.
            if (useRevitRounding) {
                try {
                    converts = Tallenex.Revit.UnitUtilitiesLD.MyUnit.ConvertFromApiWithRounding(valueDouble, _document.ProjectUnit.get_FormatOptions(unitType).Units, unitType, _document);
                }
                catch {
                    converts = valueDouble;
                }
            }
            else {
                try {
                    converts = Tallenex.Revit.UnitUtilitiesLD.MyUnit.CovertFromAPI(_document, unitType, valueDouble);
                }
                catch {
                    converts = valueDouble;
                }
            }

            this.ValueString = Convert.ToString(converts);
            // Keeping the unconverted input lets SetDataFromSerialization convert it again later.
            this.ValueDouble = valueDouble;
            this.UnitType = unitType;
        }

        public object GetValueObject(string fieldValue) {
            DataView dv;
            try {
                if (DataSource != null && DataSource.DataTable != null) {
                    dv = Tallenex.Revit.LorroZo.Utilities.DataSetUtilities.GetDataView(
                        DataSource.DataTable,
                        DataSource.ValueName, 
                        fieldValue);
                    // Only exactly one matching row yields its ObjectValueName column; no match or
                    // several matches give null, as does an exception, which is logged first.
                    if (dv.Count == 1)
                        return dv[0][DataSource.ObjectValueName];
                }

            }
            catch (Exception ex) {
                Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" GetValueObject()  ", ex, this); 
                return null;
            }
            return null;
        }

        public void SetDataFromSerialization(Autodesk.Revit.DB.Document document) {

            DataType = Type.GetType(DataTypeString);


            // Only values stored with a unit type are reconverted; the others keep their stored
            // ValueString.
            if (this.UnitType != null) {
                //This valuses from GUI Form, and always in current projecct values. 
                Autodesk.Revit.DB.UnitType uType = this.UnitType.Value;
                double valueDoubleConverted = this.ValueDouble;
                try {
                    valueDoubleConverted = Tallenex.Revit.UnitUtilitiesLD.MyUnit.CovertFromAPI(document,uType, valueDoubleConverted);
                }
                catch {
                }
                // A failed conversion keeps the raw value; the text is rounded to three decimals,
                // so 2.34567 becomes 2.346.
                this.ValueString = Math.Round(valueDoubleConverted, 3).ToString();
            }
        }
        public void UpdateDataSource(string caption) {
            string valueString = this.DataSource.GetValueByDisplayName();
            this.Caption = caption;
            this.SetDataType(typeof(DataSourceData));
            this.ValueString = valueString;
        }


    }
}
