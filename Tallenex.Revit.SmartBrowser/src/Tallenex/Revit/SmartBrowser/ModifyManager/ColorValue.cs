using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>An entry of the grid's colour legend: a swatch of the colour and what it means.</summary>
    public class ColorValue : UserControl
    {
        public ColorValue(Color color, string text)
        {
            Size = new Size(180, 20);
            Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft });
            Controls.Add(new Panel { BackColor = color, Dock = DockStyle.Left, Width = 18, BorderStyle = BorderStyle.FixedSingle });
        }
    }
}
