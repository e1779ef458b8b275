/*
 * Builds the whole dialog in code: a single text box fills the client area and holds the given
 * text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Logging.Forms
{
    /// <summary>
    /// Shows a log's text, read-only, in a resizable dialog.
    /// </summary>
    public class FormLog : Form
    {
        private TextBox textBoxLog;

        public FormLog(string caption, string text)
        {
            textBoxLog = new TextBox();
            textBoxLog.Multiline = true;
            textBoxLog.ReadOnly = true;
            textBoxLog.ScrollBars = ScrollBars.Both;
            // Without wrapping, long log lines keep their layout and scroll sideways, and the
            // monospace font keeps columns aligned.
            textBoxLog.WordWrap = false;
            textBoxLog.Dock = DockStyle.Fill;
            textBoxLog.Font = new Font(FontFamily.GenericMonospace, 9f);
            textBoxLog.Text = text;

            Text = caption;
            ClientSize = new Size(800, 500);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(textBoxLog);
        }
    }
}
