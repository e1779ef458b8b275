using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    /// <summary>What the families from the web shop are: a text and a close button.</summary>
    public class FormCGTraderInformation : Form
    {
        public FormCGTraderInformation()
        {
            Name = "FormCGTraderInformation";
            Text = "CGTrader";
            Label info = new Label { Name = "labelCGTraderInformation", Text = Tallenex.Mui.Localization.GetString("labelCGTraderInformation"), Dock = DockStyle.Fill };
            Button close = new Button { Name = "buttonClose", Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(info);
            Controls.Add(close);
            AcceptButton = close;
        }
    }
}
