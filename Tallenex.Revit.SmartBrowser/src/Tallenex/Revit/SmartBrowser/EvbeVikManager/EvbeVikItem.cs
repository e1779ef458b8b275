using System;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Gui.Controls;

namespace Tallenex.Revit.SmartBrowser.EvbeVikManager
{
    /// <summary>
    /// A product tile of the browser's product tabs: image, title, description and a button that
    /// opens the product's page (or runs the given handler instead).
    /// </summary>
    public class EvbeVikItem : UserControl
    {
        public string Url { get; private set; }

        public EvbeVikItem(string title, string description, string url, string buttonText, Image image, EventHandler click)
        {
            Url = url;
            Size = new Size(260, 240);
            PictureBox picture = new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Top, Height = 100 };
            Label labelTitle = new Label { Text = title, Font = new Font(Font, FontStyle.Bold), Dock = DockStyle.Top, Height = 22 };
            Label labelDescription = new Label { Text = description, Dock = DockStyle.Fill };
            Button button = new Button { Text = buttonText, Dock = DockStyle.Bottom };
            button.Click += click ?? ((s, e) => HttpLinkLauncher.OpenLink(Url));
            Controls.Add(labelDescription);
            Controls.Add(button);
            Controls.Add(labelTitle);
            Controls.Add(picture);
        }
    }
}
