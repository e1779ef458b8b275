/*
 * Builds a fixed-size, single-choice list dialog in code; the OK click copies the list's selected
 * index into SelectedId, which the caller reads after the dialog closes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Chooses one name of a list; on OK SelectedId is its index (-1 when none is chosen).
    /// </summary>
    public class SelectParameterListForm2 : Form
    {
        public ListBox listParameters;
        public Button buttonOK;
        public Button buttonCancel;

        /// <summary>
        /// Stays -1 both when nothing is highlighted at OK and after Cancel, because only the OK
        /// click writes it.
        /// </summary>
        public int SelectedId = -1;

        public SelectParameterListForm2(List<string> names, string caption)
        {
            listParameters = new ListBox { Name = "listParameters", Location = new Point(12, 12), Size = new Size(260, 200) };
            // Items keep the order of names, so SelectedId indexes straight into that list.
            listParameters.Items.AddRange(names.Cast<object>().ToArray());
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), DialogResult = DialogResult.OK, Location = new Point(116, 220) };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(197, 220) };
            buttonOK.Click += (s, e) => SelectedId = listParameters.SelectedIndex;
            Text = caption;
            Name = "SelectParameterListForm2";
            ClientSize = new Size(284, 255);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { listParameters, buttonOK, buttonCancel });
        }
    }
}
