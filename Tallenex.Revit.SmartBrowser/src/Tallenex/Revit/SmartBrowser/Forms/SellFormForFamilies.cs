using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using LoadFamily.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    /// <summary>
    /// The newer browser's share window (the older one, SellForm.cs, shares one family and stays
    /// out): it shows the families chosen for sharing, which the browser has opened.
    /// </summary>
    public class SellForm : Form
    {
        public SellForm(List<oFamily> families, ExternalCommandData commandData)
        {
            Text = Tallenex.Mui.Localization.GetString("buttonSell");
            ListBox list = new ListBox { Dock = DockStyle.Fill };
            foreach (oFamily family in families)
                list.Items.Add(family.oFamilyName);
            Button close = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            close.Click += (s, e) => Close();
            Controls.Add(list);
            Controls.Add(close);
        }
    }
}
