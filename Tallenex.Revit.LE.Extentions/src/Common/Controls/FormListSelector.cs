using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Chooses one item of a list by its caption; on OK SelectedId is the chosen item's object.
    /// </summary>
    public class FormListSelector : Form
    {
        public ListBox listItems;
        public Button buttonOK;
        public Button buttonCancel;

        public object SelectedId;

        public FormListSelector(List<KeyValuePair<string, object>> items)
        {
            listItems = new ListBox { Name = "listItems", Location = new Point(12, 12), Size = new Size(260, 200), DisplayMember = "Key" };
            listItems.Items.AddRange(items.Cast<object>().ToArray());
            if (listItems.Items.Count > 0)
                listItems.SelectedIndex = 0;
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), DialogResult = DialogResult.OK, Location = new Point(116, 220) };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(197, 220) };
            buttonOK.Click += (s, e) => SelectedId = listItems.SelectedItem == null ? null : ((KeyValuePair<string, object>)listItems.SelectedItem).Value;
            Name = "FormListSelector";
            ClientSize = new Size(284, 255);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { listItems, buttonOK, buttonCancel });
        }
    }
}
