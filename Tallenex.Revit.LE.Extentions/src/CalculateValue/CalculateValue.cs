/*
 * Builds a DataTable with one column per variable and one row per value position, binds it to a
 * read-only grid, and evaluates the formula text as a DataTable expression column whose values
 * become SelectedCalculatedValues. Double-clicking a variable writes its bracketed name into the
 * formula box. Calculate can run any number of times. OK runs it again and closes with
 * DialogResult.OK only when it succeeds, while Cancel closes through its own DialogResult. The
 * StorageType given fixes the result column's type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.CalculateValue
{
    /// <summary>
    /// Works out a value per row from a formula over the variables given (a list of values each,
    /// a value per row). The formula is a table expression naming the variables in brackets, e.g.
    /// "[Width] * [Height] / 2"; the results, of the storage type asked, are
    /// SelectedCalculatedValues.
    /// </summary>
    public class CalculateValue : System.Windows.Forms.Form
    {
        public TextBox TextBoxParametersCalculateFormula;
        public ListBox listBoxVariables;
        public DataGridView dataGridViewResults;
        public Button buttonCalculate;
        public Button buttonOK;
        public Button buttonCancel;

        /// <summary>
        /// The results of the last calculation, one per row.
        /// </summary>
        public List<object> SelectedCalculatedValues = new List<object>();

        /// <summary>
        /// Calculate drops this column before adding it again, because the table refuses a second
        /// column with the same name.
        /// </summary>
        private const string ResultColumn = "AGACalculatedValue";
        private readonly DataTable _table = new DataTable();
        private readonly StorageType _storageType;

        public CalculateValue(IEnumerable<KeyValuePair<string, object>> variables, List<List<object>> values, StorageType storageType)
        {
            _storageType = storageType;
            List<string> names = variables.Select(v => v.Key).ToList();
            // The longest list sets the row count: lists of 3 and 5 values give 5 rows, and the
            // shorter list's last two cells stay empty.
            int rows = values.Count == 0 ? 0 : values.Max(v => v.Count);
            for (int i = 0; i < names.Count; i++)
            {
                // A name with no list gets an empty column. That column passes the numeric test
                // below, so it becomes a double column of empty cells.
                List<object> column = i < values.Count ? values[i] : new List<object>();
                // One text value makes the whole column string. Typed as double, a column lets the
                // formula do arithmetic such as [Width] * [Height].
                bool numeric = column.All(v => v == null || v is DBNull || v is double || v is int || v is float || v is long);
                _table.Columns.Add(names[i], numeric ? typeof(double) : typeof(string));
            }
            for (int r = 0; r < rows; r++)
            {
                DataRow row = _table.NewRow();
                for (int i = 0; i < names.Count && i < values.Count; i++)
                {
                    object value = r < values[i].Count ? values[i][r] : null;
                    // Text values may come quoted (as the grid passes them).
                    string text = value as string;
                    // The length check leaves a lone quote character as it is. A value wrapped in
                    // quotes loses only the outer pair.
                    if (text != null && text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\""))
                        value = text.Substring(1, text.Length - 2);
                    // Missing values, including positions past the end of a shorter list, are
                    // stored as DBNull.
                    row[i] = value ?? DBNull.Value;
                }
                _table.Rows.Add(row);
            }

            TextBoxParametersCalculateFormula = new TextBox { Name = "TextBoxParametersCalculateFormula", Dock = DockStyle.Top };
            listBoxVariables = new ListBox { Name = "listBoxVariables", Dock = DockStyle.Left, Width = 180 };
            listBoxVariables.Items.AddRange(names.ToArray());
            listBoxVariables.DoubleClick += (s, e) =>
            {
                if (listBoxVariables.SelectedItem != null)
                    TextBoxParametersCalculateFormula.SelectedText = "[" + listBoxVariables.SelectedItem + "]";
            };
            dataGridViewResults = new DataGridView { Name = "dataGridViewResults", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = _table };
            buttonCalculate = new Button { Name = "buttonCalculate", Text = Localization.GetString("menuItemCalculateValue") };
            buttonCalculate.Click += (s, e) => Calculate();
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK") };
            buttonOK.Click += (s, e) =>
            {
                // The formula is evaluated again on OK, so the results match the text in the box
                // when the form closes.
                if (Calculate())
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK, buttonCalculate });
            Text = Localization.GetString("menuItemCalculateValue");
            Name = "CalculateValue";
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = buttonCancel;
            Controls.Add(dataGridViewResults);
            Controls.Add(listBoxVariables);
            Controls.Add(TextBoxParametersCalculateFormula);
            Controls.Add(buttons);
        }

        /// <summary>
        /// Works out the formula for every row; false (with the reason shown) when it cannot be.
        /// </summary>
        public bool Calculate()
        {
            if (_table.Columns.Contains(ResultColumn))
                _table.Columns.Remove(ResultColumn);
            SelectedCalculatedValues = new List<object>();
            try
            {
                // Double maps to double, Integer to int, and every other storage type to string.
                Type type = _storageType == StorageType.Double ? typeof(double) : _storageType == StorageType.Integer ? typeof(int) : typeof(string);
                // The table's expression engine evaluates the formula for every row. A syntax
                // error or an unknown bracketed name throws, and the catch below handles it.
                _table.Columns.Add(ResultColumn, type, TextBoxParametersCalculateFormula.Text);
                foreach (DataRow row in _table.Rows)
                    SelectedCalculatedValues.Add(row[ResultColumn]);
                return true;
            }
            catch (Exception ex)
            {
                // Removing the half-made column and clearing the list leave no partial results in
                // the grid or for the caller.
                if (_table.Columns.Contains(ResultColumn))
                    _table.Columns.Remove(ResultColumn);
                SelectedCalculatedValues.Clear();
                // A hidden form shows no message, so a call made before the form is shown fails
                // quietly with false.
                if (Visible)
                    MessageBox.Show(this, ex.Message, Text);
                return false;
            }
        }
    }
}
