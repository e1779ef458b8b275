/*
 * Builds a parameter-picking dialog entirely in code. The constructor fills a three-column
 * DataTable (Selected, Description, Common) from the given dictionaries, binds it to a grid, and
 * wires the buttons and the common-only filter. Rows list the already selected parameters first,
 * in their given order, and then the rest alphabetically. The caller reads SelectedParameters
 * after the dialog closes: the OK click rebuilds it from the ticked rows, while Cancel leaves it
 * as the empty list it starts as.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Chooses the parameters the element grid shows: every parameter of the elements is listed
    /// (those all elements have are marked common), the ones shown now are ticked; on OK the
    /// ticked ones, in the list's order, are SelectedParameters.
    /// </summary>
    public class SelectElementsForm : Form
    {
        public DataGridView dgAvailable;
        public Button buttonOK;
        public Button buttonCancel;
        /// <summary>Shows only the parameters all the elements have.</summary>
        public CheckBox CheckBoxCommonParameters;

        /// <summary>
        /// Starts empty and is written only by the OK click, so after Cancel it does not echo the
        /// selection that was passed in.
        /// </summary>
        public List<ParameterInfo> SelectedParameters = new List<ParameterInfo>();

        /// <summary>
        /// Kept so that the OK click can map each ticked row's Description (the parameter name)
        /// back to its ParameterInfo.
        /// </summary>
        private readonly Dictionary<string, ParameterInfo> _allParameters;

        public SelectElementsForm(Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, List<ParameterInfo> selectedParameters)
        {
            _allParameters = allParameters;
            DataTable table = new DataTable();
            table.Columns.Add("Selected", typeof(bool));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("Common", typeof(bool));
            // A null selection counts as empty. The set both ticks rows and keeps those names out
            // of the alphabetical tail, so a name is not listed twice.
            HashSet<string> selected = new HashSet<string>((selectedParameters ?? new List<ParameterInfo>()).Select(p => p.Name));
            // Selected names come first in their given order, and any name missing from
            // allParameters is dropped, so the name lookup on OK finds every row. The other keys
            // follow sorted; for example, selected [Width, Area] with all {Area, Height, Width}
            // gives the rows Width, Area, Height.
            IEnumerable<string> names = (selectedParameters ?? new List<ParameterInfo>()).Select(p => p.Name).Where(allParameters.ContainsKey)
                .Concat(allParameters.Keys.Where(n => !selected.Contains(n)).OrderBy(n => n));
            foreach (string name in names)
                table.Rows.Add(selected.Contains(name), name, commonParameters != null && commonParameters.ContainsKey(name));

            dgAvailable = new DataGridView { Name = "dgAvailable", Location = new Point(12, 12), Size = new Size(360, 300), AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, DataSource = table };
            // Column settings wait for DataBindingComplete because the columns are generated only
            // when the table is bound; only Selected stays editable.
            dgAvailable.DataBindingComplete += (s, e) =>
            {
                dgAvailable.Columns["Description"].ReadOnly = true;
                dgAvailable.Columns["Common"].ReadOnly = true;
                dgAvailable.Columns["Description"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            };
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), DialogResult = DialogResult.OK, Location = new Point(216, 320) };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(297, 320) };
            buttonOK.Click += (s, e) =>
            {
                // Commits a checkbox edit still in progress so that the last click is counted.
                dgAvailable.EndEdit();
                // Reads the table's rows rather than the filtered view, so ticked parameters
                // hidden by the common-only filter are kept; the order is the row order built
                // above.
                SelectedParameters = table.Rows.Cast<DataRow>().Where(r => (bool)r["Selected"]).Select(r => _allParameters[(string)r["Description"]]).ToList();
            };
            Text = Localization.GetString("globalCaptionSelectParameters");
            Name = "SelectElementsForm";
            ClientSize = new Size(384, 355);
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            CheckBoxCommonParameters = new CheckBox { Name = "CheckBoxCommonParameters", Text = Localization.GetString("checkBoxCommonParameters"), Location = new Point(12, 322), AutoSize = true };
            // The filter only hides rows of the bound view, and setting it to an empty string
            // shows all rows again.
            CheckBoxCommonParameters.CheckedChanged += (s, e) => table.DefaultView.RowFilter = CheckBoxCommonParameters.Checked ? "Common = true" : "";
            Controls.AddRange(new Control[] { dgAvailable, buttonOK, buttonCancel, CheckBoxCommonParameters });
        }
    }
}
