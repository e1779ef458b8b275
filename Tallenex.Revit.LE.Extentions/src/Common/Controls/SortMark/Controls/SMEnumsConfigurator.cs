/*
 * Lets the user edit a mark for each value of an enum: the list box offers enums whose parameter
 * exists, and the grid shows the selected enum's values beside their editable marks. Setting
 * Params or Enums rebuilds the list and selects its first entry, and each selection loads that
 * enum into a string DataTable bound to the grid. Each finished cell edit writes every mark in the
 * table back into the enum's Marks. _lastSelectedEnumIndex links the bound table to the list entry
 * it was built from.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controls
{
	partial class SMEnumsConfigurator {
		private SMParameters _params;
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SMParameters Params {
			get { return _params; }
			set {
				_params = value;
				RefreshEnumsList();
			}
		}
		
		private SMEnums _enums;
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SMEnums Enums {
			get { return _enums; }
			set {
				_enums = value;
				RefreshEnumsList();
			}
		}

		private int _lastSelectedEnumIndex;

        private bool _nonCompactNumbering;
        public bool NonCompactNumbering
        {
            get { return _nonCompactNumbering; }
            set { _nonCompactNumbering = value; }
        }

		
		private void SMEnumsConfigurator_Load(object sender, EventArgs e)
		{
            SetMultiLanguage();
		}
		
		private void RefreshEnumsList()
		{
            // Until both Params and Enums are set, the list is left unchanged and only the grid is
            // refreshed from the current selection, which clears it when nothing is selected.
            if (_enums == null | _params == null) {
                LoadEnum();
                return;
            }
			
			ListBoxEnums.Items.Clear();

            MyListBoxItems items = new MyListBoxItems();

            foreach (var kvp in _enums)
            {
                // The enum's key names its parameter, and only parameters that are found and exist
                // get a list entry, labelled with their DisplayName.
                SMParameter parameter = _params.GetItem(kvp.Key);

                if (parameter != null)
                    if (parameter.Exists)
                        items.Add(kvp.Value, parameter.DisplayName);
            }
			
			items.ToListBoxItems(ListBoxEnums.Items);
			
			// Selecting index 0 already loads through SelectedIndexChanged; the explicit call
			// below also clears the grid when the list is empty.
			if (ListBoxEnums.Items.Count > 0) ListBoxEnums.SelectedIndex = 0;
			LoadEnum();
		}
		
		private void LoadEnum()
		{
			if (ListBoxEnums.SelectedItem == null) {
				DataGridViewEnumMarks.DataSource = null;
				return;
			}
            MyListBoxItem item = (MyListBoxItem) ListBoxEnums.SelectedItem;
			
			SMEnum enum1 = (SMEnum) item.Key;
			
			// Remembered so that SaveEnum writes edits into the enum this table was built from.
			_lastSelectedEnumIndex = ListBoxEnums.SelectedIndex;
			
			DataTable table = new DataTable("table");
			table.Columns.Add("EnumValue", typeof(System.String));
			table.Columns.Add("EnumName", typeof(System.String));
			table.Columns.Add("EnumMark", typeof(System.String));
			
			// One row per value: the hidden EnumValue column keeps the key so that saving can find
			// the mark again.
			foreach (var item0 in enum1.Names) {
				DataRow row = table.NewRow();
				row["EnumValue"] = item0.Key;
				row["EnumName"] = item0.Value;
				row["EnumMark"] = enum1.Marks[item0.Key];
				table.Rows.Add(row);
			}
			
			DataGridViewEnumMarks.AutoGenerateColumns = false;
			DataGridViewEnumMarks.DataSource = table;
            // The read-only name column takes the grid's normal colours when selected, so only the
            // Mark cells appear highlighted.
            DataGridViewEnumMarks.Columns[DataGridViewTextBoxColumnEnumName.Name].DefaultCellStyle.SelectionBackColor = DataGridViewEnumMarks.BackgroundColor;
            DataGridViewEnumMarks.Columns[DataGridViewTextBoxColumnEnumName.Name].DefaultCellStyle.SelectionForeColor = DataGridViewEnumMarks.ForeColor;
		}
		
		private void SaveEnum()
		{
			// Stays -1 from the constructor until an enum has been loaded, so no save happens
			// before a table is bound.
			if (_lastSelectedEnumIndex < 0) return;

            MyListBoxItem item = (MyListBoxItem) ListBoxEnums.Items[_lastSelectedEnumIndex];
			SMEnum enum1 = (SMEnum) item.Key;
			
			DataTable table = (DataTable) DataGridViewEnumMarks.DataSource;
			foreach (DataRow row in table.Rows) {
				// Columns hold strings, so the key is parsed back, for example "3" to 3.
				int val = int.Parse(row["EnumValue"].ToString());
				// A blank cell holding DBNull becomes an empty string before trimming.
				string mark = Convert.ToString(row["EnumMark"]);
				enum1.Marks[val] = mark.Trim();
			}
		}
		
		private void ListBoxEnums_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadEnum();
		}

        /// <summary>
        /// Every row of the table is saved, not only the edited cell.
        /// </summary>
        private void DataGridViewEnumMarks_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            SaveEnum();
        }
        /// <summary>
        /// Runs on Load and replaces the designer's English texts with localized ones.
        /// </summary>
        private void SetMultiLanguage()
        {
            LabelEnums.Text = Tallenex.Mui.Localization.GetString("SMEnumsConfigurator_LabelEnums");
            LabelEnumMarks.Text = Tallenex.Mui.Localization.GetString("SMEnumsConfigurator_LabelEnumMarks");
            DataGridViewTextBoxColumnEnumName.HeaderText = Tallenex.Mui.Localization.GetString("SMEnumsConfigurator_DataGridViewTextBoxColumnEnumName");
        }
	}
}
