/*
 * Checks the two logs and their viewer: the in-memory log without time stamps, a file log whose
 * lines carry a stamp, and FormLog showing a title and text. The in-memory log is static, so its
 * test clears it first.
 */
using System.IO;
using System.Windows.Forms;
using Tallenex.Logging;
using Tallenex.Logging.Forms;
using Xunit;

namespace Tallenex.Infra.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void CommonMemLogWritesReadsAndClears()
        {
            CommonMemLog.Clear();
            // With stamping off, Read returns exactly what was written, so the text can be
            // compared whole.
            CommonMemLog.IsStamped = false;
            CommonMemLog.Write("a");
            CommonMemLog.WriteLine("b");
            // Write adds no line end and WriteLine adds Environment.NewLine, giving "ab" plus one
            // line end.
            Assert.Equal("ab" + System.Environment.NewLine, CommonMemLog.Read());
            CommonMemLog.Clear();
            Assert.Equal("", CommonMemLog.Read());
        }

        [Fact]
        public void FileLogWritesStampedLinesReadsAndClears()
        {
            // Each run writes to a new random file in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            FileLog log = new FileLog(path);
            log.WriteLine("first");
            // Each line starts with a stamp of the form "yyyy-MM-dd HH:mm:ss" followed by a tab
            // and the text.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\tfirst", log.Read());
            log.Clear();
            Assert.Equal("", log.Read());
        }

        [Fact]
        public void ViewerShowsTheLogText()
        {
            using (FormLog form = new FormLog("MemLog", "line 1"))
            {
                form.Show();
                Assert.Equal("MemLog", form.Text);
                // The log text is expected in the form's first child control.
                Assert.Equal("line 1", form.Controls[0].Text);
            }
        }
    }
}
