/*
 * Exports a Model's element table to an XLS workbook through ExportXlsCommand, then reads the file
 * back with NPOI to check its sheets, header row and cell values. The second test goes through
 * Execute instead. Its save dialog is answered by the static FileDialog.Choose delegate, so
 * returning null plays the part of a cancelled dialog.
 */
using System.IO;
using System.Linq;
using System.Threading;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.PluginCommands;
using RaldaLia.ModelExporter.HardCore.UserInterface;
using Xunit;

namespace Tallenex.ModelExporter.Tests
{
    public class ExportTests
    {
        [Fact]
        public void Export_WritesASheetPerInfoTag_InTitleOrder_WithTheColumnNamesThenARowPerElement()
        {
            Model m = new Model();
            var tags = new GenericObservableCollectionModel<InfoTagModel>(new[]
            {
                new InfoTagModel { Title = "Walls/formula", Columns = new[] { m.Column("Mark"), m.Column("Double width") } },
                new InfoTagModel { Title = "A walls", Columns = new[] { m.Column("Mark"), m.Column("Width") } },
            });
            // A random name under the temp folder keeps runs apart. The file is deleted only if
            // every assertion before the delete passes.
            string file = Path.Combine(Path.GetTempPath(), "ModelExporterTests-" + Path.GetRandomFileName() + ".xls");
            var progress = new ProgressViewModel(new CancellationTokenSource());

            // Export runs to completion before returning, so the message can be checked at once.
            // It must match the command's completion text exactly.
            new ExportXlsCommand(m, tags).Export(file, progress, CancellationToken.None);

            Assert.Equal("Export compleated", progress.Message);
            IWorkbook book;
            using (FileStream stream = File.OpenRead(file))
                book = new HSSFWorkbook(stream);
            // Sheets are ordered by title, and the "/" in "Walls/formula" is written as "-" in the
            // sheet name.
            Assert.Equal(new[] { "A walls", "Walls-formula" }, Enumerable.Range(0, book.NumberOfSheets).Select(i => book.GetSheetName(i)));
            ISheet sheet = book.GetSheet("Walls-formula");
            // Row 0 holds the column names; each element then adds one row, in model order.
            Assert.Equal(new[] { "Mark", "Double width" }, sheet.GetRow(0).Cells.Select(c => c.StringCellValue));
            Assert.Equal(new[] { "W1", "W2", "W3" }, Enumerable.Range(1, 3).Select(r => sheet.GetRow(r).GetCell(0).StringCellValue));
            // The formula column is written as numbers, while Width keeps its text: row 3 of "A
            // walls" holds the string "2.5".
            Assert.Equal(new[] { 3.0, 4.0, 5.0 }, Enumerable.Range(1, 3).Select(r => sheet.GetRow(r).GetCell(1).NumericCellValue));
            Assert.Equal("2.5", book.GetSheet("A walls").GetRow(3).GetCell(1).StringCellValue);
            File.Delete(file);
        }

        [Fact]
        public void Execute_WhenTheFileIsNotChosen_ExportsNothing()
        {
            Model m = new Model();
            var tags = new GenericObservableCollectionModel<InfoTagModel>(new[] { new InfoTagModel { Title = "Walls", Columns = new[] { m.Column("Mark") } } });
            // A null answer makes ShowDialog return false, just as a cancel would.
            Microsoft.Win32.FileDialog.Choose = d => null;
            // Clears any leftover file, so the final check sees only what this run wrote.
            File.Delete("export-1");

            new ExportXlsCommand(m, tags).Execute(null);

            Assert.False(File.Exists("export-1"));
        }
    }
}
