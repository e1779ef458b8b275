// Stand-in for the family browser's external 3D (DWFX) viewer, a renderer that can't be had here.
// It opens the viewer's window with the captions the browser passes in its first argument
// ("+++++"-joined: window title, select-file label, select-view label, close button) and lists
// the DWFX files passed after it; it shows no model (views stay empty: only a renderer reads them).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Stubs
{
    public static class SmartBrowserDwfxViewer
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string[] captions = (args.Length > 0 ? args[0] : string.Empty).Split(new[] { "+++++" }, StringSplitOptions.None);
            string Caption(int i) => i < captions.Length ? captions[i] : string.Empty;

            Form form = new Form { Text = Caption(0), ClientSize = new Size(400, 120) };
            ComboBox files = new ComboBox { Location = new Point(140, 10), Width = 250, DropDownStyle = ComboBoxStyle.DropDownList };
            files.Items.AddRange(args.Skip(1).ToArray<object>());
            if (files.Items.Count > 0)
                files.SelectedIndex = 0;
            Button close = new Button { Text = Caption(3), Location = new Point(315, 85) };
            close.Click += (s, e) => form.Close();
            form.Controls.AddRange(new Control[]
            {
                new Label { Text = Caption(1), Location = new Point(10, 13), AutoSize = true }, files,
                new Label { Text = Caption(2), Location = new Point(10, 48), AutoSize = true },
                new ComboBox { Location = new Point(140, 45), Width = 250, DropDownStyle = ComboBoxStyle.DropDownList }, close
            });
            Application.Run(form);
        }
    }
}
