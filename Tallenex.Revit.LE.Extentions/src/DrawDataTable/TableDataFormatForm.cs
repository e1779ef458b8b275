/*
 * Dialog that turns the grid's visible columns, in display order, and its non-placeholder rows
 * into the text of a drawn table. Pressing OK runs Draw through the task executor, then closes
 * with OK. Draw builds a header row, one row per grid row and a footer row of totals. It sizes
 * columns and rows from that text and hands everything to InitializeTable.DrawDataTable, with the
 * rows-per-table count chosen by the user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.DrawDataTable
{
    /// <summary>
    /// Draws a grid's visible columns and rows as a table of lines and texts in the active view:
    /// the header row, the rows, and a footer row with the totals of the columns chosen for them.
    /// The user chooses the columns to total and how many rows each table (side by side) takes.
    /// </summary>
    public class TableDataFormatForm : Form
    {
        /// <summary>
        /// Passed straight to DrawDataTable; set it before OK is pressed, because Draw reads it
        /// then.
        /// </summary>
        public bool initTransaction4Modless;

        public CheckedListBox listTotals;
        public NumericUpDown numericRowsPerTable;
        public Button buttonOK;
        public Button buttonCancel;

        /// <summary>
        /// Text sizes and paddings of the drawn table, in feet on paper (2.5 mm text).
        /// </summary>
        private const double TextSize = 2.5 / 304.8, Padding = 1.0 / 304.8, RowHeightFactor = 1.5;

        private readonly DataGridView _dataGridView;
        private readonly ExternalCommandData _commandData;
        private readonly Action<Action> _taskExecutor;
        private readonly string _caption;
        private readonly List<DataGridViewColumn> _columns;

        public TableDataFormatForm(DataGridView dgData, ExternalCommandData commandData, Action<Action> taskExecutor)
            : this(dgData, commandData, "", taskExecutor)
        {
        }

        public TableDataFormatForm(DataGridView dgData, ExternalCommandData commandData)
            : this(dgData, commandData, "", null)
        {
        }

        /// <summary>
        /// The caption (when not empty) names the drawn table's group and view.
        /// </summary>
        public TableDataFormatForm(DataGridView dgData, ExternalCommandData commandData, string caption, Action<Action> taskExecutor)
        {
            _dataGridView = dgData;
            _commandData = commandData;
            _caption = caption ?? "";
            // With no executor given, Draw runs at once inside the OK click.
            _taskExecutor = taskExecutor ?? (a => a());
            // Fixes one column order for the whole dialog: listTotals items, formatting entries
            // and row cells share the index, so the third checkbox totals the third visible column
            // by display index.
            _columns = dgData.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            InitializeComponent();
        }

        /// <summary>
        /// Rows per table starts at the count of real rows plus one, the grid's new-row placeholder
        /// not counted.
        /// </summary>
        private void InitializeComponent()
        {
            listTotals = new CheckedListBox { Name = "listTotals", Location = new Point(12, 12), Size = new Size(260, 160), CheckOnClick = true };
            listTotals.Items.AddRange(_columns.Select(c => (object)c.HeaderText).ToArray());
            numericRowsPerTable = new NumericUpDown { Name = "numericRowsPerTable", Location = new Point(12, 180), Minimum = 1, Maximum = 100000, Value = _dataGridView.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow) + 1 };
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), Location = new Point(116, 210) };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(197, 210) };
            buttonOK.Click += (s, e) =>
            {
                _taskExecutor(Draw);
                DialogResult = DialogResult.OK;
                Close();
            };
            Text = string.IsNullOrEmpty(_caption) ? Localization.GetString("buttonDrawTable") : _caption;
            Name = "TableDataFormatForm";
            ClientSize = new Size(284, 245);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { listTotals, numericRowsPerTable, buttonOK, buttonCancel });
        }

        /// <summary>
        /// The table in the active view.
        /// </summary>
        private void Draw()
        {
            // The document is read at draw time, so the table goes into whatever view is active
            // when OK is pressed.
            Document document = _commandData.Application.ActiveUIDocument.Document;
            // One formatting entry per visible column; its total flag comes from the checkbox at
            // the same index.
            List<DataFormattingSettings> formatting = _columns.Select((c, i) => new DataFormattingSettings(false, false, c.HeaderText, "", "", "",
                listTotals.GetItemChecked(i), false, true, 2)).ToList();
            // Cells become text in the current culture, and a null value becomes an empty string.
            List<List<string>> rows = _dataGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => _columns.Select(c => Convert.ToString(r.Cells[c.Index].Value, CultureInfo.CurrentCulture)).ToList()).ToList();

            List<List<string>> data = new List<List<string>> { TextAndHeaderDataWrapProcessing.PopulateHeaderData(formatting) };
            for (int i = 0; i < rows.Count; i++)
                data.Add(TextAndHeaderDataWrapProcessing.PopulateTextData(rows, i, formatting));
            // The footer holds a total only under checked columns and empty text under the rest.
            data.Add(formatting.Select((f, j) => f.calculateTotal ? Total(rows, j).ToString(CultureInfo.CurrentCulture) : "").ToList());

            FontParameters font = new FontParameters(TextSize, TextSize, TextSize, Padding, Padding, Padding, Padding, Padding, Padding, Padding);
            // Width follows the longest text in the column, header and footer included: 10
            // characters give 10 × 2.5 mm × 0.8 = 20 mm, plus two side paddings.
            List<double> widths = Enumerable.Range(0, _columns.Count).Select(j => data.Max(r => (r[j] ?? "").Length) * TextSize * 0.8 + 2 * font.sidePadding).ToList();
            // Text wraps at the column width less its two side paddings.
            List<double> textWidths = widths.Select(w => w - 2 * font.sidePadding).ToList();
            // The header row is two text heights tall and the others 1.5, each plus top and bottom
            // Padding: 2 × 2.5 + 2 × 1 = 7 mm for the header, 1.5 × 2.5 + 2 = 5.75 mm for a row.
            List<double> heights = data.Select((r, i) => i == 0 ? 2 * TextSize + 2 * Padding : TextSize * RowHeightFactor + 2 * Padding).ToList();
            // The first text note type found is used for the header, the rows and the footer
            // alike.
            TextNoteType textType = new FilteredElementCollector(document).OfClass(typeof(TextNoteType)).FirstElement() as TextNoteType;

            InitializeTable.DrawDataTable(_commandData, false, document.ActiveView, _caption, data,
                _columns.Select(c => (int)TextAlignFlags.TEF_ALIGN_CENTER).ToList(), _columns.Select(c => (int)TextAlignFlags.TEF_ALIGN_LEFT).ToList(),
                new TableTextTypes(textType, textType, textType), false, RowHeightFactor, (int)numericRowsPerTable.Value,
                new TableDimensions(widths, textWidths, heights, font), formatting, initTransaction4Modless);
        }

        /// <summary>
        /// Adds up the column's cells that parse as numbers in the current culture and skips the
        /// others, so a column with no numbers totals 0.
        /// </summary>
        private static double Total(List<List<string>> rows, int column)
        {
            double total = 0;
            foreach (List<string> row in rows)
            {
                double value;
                if (double.TryParse(row[column], NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                    total += value;
            }
            return total;
        }
    }
}
