/*
 * A dialog for picking a formula: the user types one or picks one of the given strings from a
 * drop-down, and clicking OK copies the box's text into ResultFormula.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>A formula to set: typed, or one of the formulas and values offered; OK gives it.</summary>
    public class FormFormulaManager : Form
    {
        /// <summary>
        /// Stays null unless OK is clicked; it then holds whatever the box shows, which may be
        /// typed text not in the list.
        /// </summary>
        public string ResultFormula;
        public ComboBox comboBoxFormula;
        public Button buttonOK;

        public FormFormulaManager(string caption, List<string> formulas)
        {
            Name = "FormFormulaManager";
            Text = caption;
            comboBoxFormula = new ComboBox { Name = "comboBoxFormula", Dock = DockStyle.Top };
            // A null list gives an empty drop-down instead of an exception.
            foreach (string formula in formulas ?? new List<string>())
                comboBoxFormula.Items.Add(formula);
            buttonOK = new Button { Name = "buttonOK", Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            buttonOK.Click += (s, e) => ResultFormula = comboBoxFormula.Text;
            Controls.Add(comboBoxFormula);
            Controls.Add(buttonOK);
            ClientSize = new System.Drawing.Size(360, 70);
            // Enter clicks OK, so it also fills ResultFormula and closes with DialogResult.OK.
            AcceptButton = buttonOK;
        }
    }
}
