/*
 * Lets the user pick a target path, then builds a legacy .xls workbook with NPOI that holds one
 * sheet per info tag. In each sheet, row 0 lists the tag's column names and each following row
 * holds one table element's values, looked up by column id. Execute shows a progress window bound
 * to a view model that carries the cancellation source, runs Export on the calling thread, and
 * then opens the file. Cell values pass through SetCell, and every message to the user goes
 * through Tell.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.UserInterface;
using RaldaLia.ModelExporter.HardCore.UserInterface.Views;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Forms = System.Windows.Forms;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public class ExportXlsCommand : ICommand
    {

        IElementTable _table;
        /// <summary>
        /// Each tag becomes one sheet, and its Columns decide both the header and which values are
        /// read.
        /// </summary>
        GenericObservableCollectionModel<InfoTagModel> _infotags;
        public string Name
        {
            get
            {
                return "Export To Excel";
            }
        }
        public ExportXlsCommand(IElementTable table, GenericObservableCollectionModel<InfoTagModel> infotags)
        {
            _infotags = infotags;
            _table = table;
        }
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();
            // With no overwrite prompt, picking an existing file goes ahead, and File.Create later
            // replaces that file.
            dialog.OverwritePrompt = false;
            dialog.AddExtension = true;
            dialog.DefaultExt = ".xls";
            dialog.FileName = $"export-1";
            if (dialog.ShowDialog() != true) return;
            var cs = new CancellationTokenSource();
            var progressmodel = new ProgressViewModel(cs);
            var view = new ProgressView();
            view.DataContext = progressmodel;
            view.Show();
            Export(dialog.FileName, progressmodel, cs.Token);
            // The file is opened with its shell handler only if it exists on disk.
            if(System.IO.File.Exists(dialog.FileName))System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
        }

        /// <summary>
        /// Writes the workbook to fileName (the legacy binary .xls format), reporting to progress;
        /// a tag that fails is told of and skipped, a cancel leaves no file.
        /// </summary>
        public void Export(string fileName, ProgressViewModel progress, CancellationToken cs)
        {
            progress.Message = "Initializing Excel";
            try
            {
                var workbook = new HSSFWorkbook();
                progress.Message = $"Export started...";
                // Each new sheet is moved before sheet 1. Visiting titles in reverse order
                // therefore leaves the sheets in ascending title order, e.g. C, B, A inserted
                // gives A, B, C.
                foreach (var infotag in _infotags.Coll.OrderBy(x=>x.Title.Trim()).Reverse())
                {
                    try
                    {
                        // Characters that sheet names may not contain are turned into hyphens, so
                        // "A/B:C" becomes "A-B-C"; a blank title gets a name chosen by the
                        // library. If creating the sheet still throws, the catch below reports the
                        // tag and moves on to the next one.
                        var worksheet = string.IsNullOrWhiteSpace(infotag.Title) ? workbook.CreateSheet() : workbook.CreateSheet(infotag.Title
                                                    .Replace('\\', '-')
                                                    .Replace('/', '-')
                                                    .Replace('?', '-')
                                                    .Replace('*', '-')
                                                    .Replace(':', '-')
                                                    .Replace('[', '-')
                                                    .Replace(']', '-'));
                        workbook.SetSheetOrder(worksheet.SheetName, 0);
                        progress.Message = $"Exporting Infotag: {infotag.Title}";

                        // Row 0 holds the headers, so data starts at row 1.
                        var headerRow = worksheet.CreateRow(0);
                        for (var j = 0; j < infotag.Columns.Length; j++)
                        {
                            headerRow.CreateCell(j).SetCellValue(infotag.Columns[j].Name);
                        }

                        for (var row = 0; row < _table.Elements.Coll.Length; row++)
                        {
                            var cells = worksheet.CreateRow(row + 1);
                            for (var col = 0; col < infotag.Columns.Length; col++)
                            {
                                // Cancellation is checked before each cell, so it takes effect
                                // partway through a sheet.
                                if (cs.IsCancellationRequested) throw new OperationCanceledException();
                                // Values are found by the column's UniqueId rather than by the
                                // column's position.
                                var colId = infotag.Columns[col].UniqueId;
                                var element = _table.Elements.Coll[row];
                                // Element index 0 goes under the header row.
                                SetCell(cells.CreateCell(col), element[colId].Value);
                            }

                            // Percent of rows done, which starts again for each sheet. With 4
                            // elements, rows 0 to 3 report 0, 25, 50 and 75. On an empty table the
                            // loop never runs, so there is no division by zero.
                            progress.Progress = (int)(row * (100.00D/_table.Elements.Coll.Length));
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Rethrown past the per-tag handler so that a cancel stops the whole
                        // export instead of skipping just one tag.
                        throw;
                    }
                    catch (Exception e)
                    {
                        // Any other failure is shown to the user and logged, and whatever was
                        // already written to that sheet stays in the workbook.
                        Tell(string.Format(Tallenex.Mui.Localization.GetString("messageFailedToExportItem", "Failed to export {0}"), infotag.Title));
                        System.Diagnostics.Trace.WriteLine(e.Message);
                        System.Diagnostics.Trace.WriteLine(e.StackTrace);
                        System.Console.WriteLine(e.Message);
                        System.Console.WriteLine(e.StackTrace);
                    }
                }
                progress.Message = $"Export compleated";
                // Reached only when no cancel occurred; File.Create truncates an existing file.
                using (var file = System.IO.File.Create(fileName))
                {
                    workbook.Write(file);
                }
            }
            catch (OperationCanceledException)
            {
                Tell(string.Format(Tallenex.Mui.Localization.GetString("messageExportCanceledByUser", "Export canceled by User")));
            }
            catch (Exception e)
            {
                // Any other failure, such as the file being locked when it is created, shows its
                // message and its stack trace in two separate boxes.
                Tell(e.Message);
                Tell(e.StackTrace);
            }
        }

        /// <summary>
        /// Numbers become number cells and the rest text, as the values the table gives.
        /// </summary>
        private static void SetCell(ICell cell, object value)
        {
            switch (value)
            {
                // A null value leaves the cell created but empty.
                case null: break;
                case bool b: cell.SetCellValue(b); break;
                // Every numeric type becomes a double, because cells store numbers as doubles. For
                // example, int 3 is stored as 3.0, and a decimal may lose digits.
                case double _: case float _: case int _: case long _: case decimal _: cell.SetCellValue(Convert.ToDouble(value)); break;
                default: cell.SetCellValue(value.ToString()); break;
            }
        }

        // Kept apart so that the export itself uses no window type.
        private static void Tell(string text)
        {
            System.Windows.MessageBox.Show(text);
        }
    }
}
