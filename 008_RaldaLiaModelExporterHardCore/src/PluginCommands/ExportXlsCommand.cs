using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.UserInterface;
using RaldaLia.ModelExporter.HardCore.UserInterface.Views;
using Microsoft.Office.Interop.Excel;
using Forms = System.Windows.Forms;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    /// <summary>
    /// Writes one worksheet per info tag into a new workbook: the tag's column names in row 1, then
    /// one row per table element. A progress window shows the current tag and row and offers
    /// cancellation.
    /// </summary>
    public class ExportXlsCommand : ICommand
    {

        IElementTable _table;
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
            dialog.OverwritePrompt = false;
            dialog.AddExtension = true;
            dialog.DefaultExt = ".xls";
            dialog.FileName = $"export-1";
            dialog.ShowDialog();
            // The same token source goes to the progress view model, and the cell loop checks it
            // before every cell write.
            var cs = new CancellationTokenSource();
            var progressmodel = new ProgressViewModel(cs);
            var view = new ProgressView();
            view.DataContext = progressmodel;
            var uidispatcher = view.Dispatcher;
            view.Show();
            uidispatcher.Invoke(()=> view.MessageLabel.Content = "Initializing Excel");
            var excelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            try
            {
                // Excel stays hidden and ignores user input while cells are written.
                excelApp.Interactive = false;
                excelApp.Visible = false;
                if (excelApp == null)
                {
                    System.Windows.MessageBox.Show(Pelvodor.Mui.Localization.GetString(
                        "messageExcelIsNotProperlyInstalled", 
                        "Excel is not properly installed!!"));
                    return;
                }
                var workbook = excelApp.Workbooks.Add();
                uidispatcher.Invoke(()=> view.MessageLabel.Content = $"Export started...");
                // Each new sheet is inserted before sheet 1. Visiting titles in reverse order
                // therefore leaves the sheets in ascending title order, e.g. C, B, A inserted
                // gives A, B, C.
                foreach (var infotag in _infotags.Coll.OrderBy(x=>x.Title.Trim()).Reverse())
                {
                    try
                    {
                        var nextAvailablesheet = workbook.Worksheets;
                        // The new sheet goes in front of the current first sheet.
                        var worksheet = (Worksheet) nextAvailablesheet.Add(nextAvailablesheet[1], Type.Missing, Type.Missing, Type.Missing);

                        if (!string.IsNullOrWhiteSpace(infotag.Title))
                        {
                            // Excel rejects these characters in sheet names, so each one becomes
                            // '-'. Blank titles keep the default sheet name.
                            worksheet.Name = infotag.Title
                                                    .Replace('\\', '-')
                                                    .Replace('/', '-')
                                                    .Replace('?', '-')
                                                    .Replace('*', '-')
                                                    .Replace(':', '-')
                                                    .Replace('[', '-')
                                                    .Replace(']', '-');
                        }
                        uidispatcher.Invoke(()=> view.MessageLabel.Content = $"Exporting Infotag: {infotag.Title}");

                        for (var j = 0; j < infotag.Columns.Length; j++)
                        {
                            // Excel cells are 1-based. Row 1 holds the headers, so data starts at
                            // row 2.
                            worksheet.Cells[1, j + 1] = infotag.Columns[j].Name;
                        }

                        for (var row = 0; row < _table.Elements.Coll.Length; row++)
                        {
                            for (var col = 0; col < infotag.Columns.Length; col++)
                            {
                                if (cs.IsCancellationRequested) throw new OperationCanceledException();
                                var colId = infotag.Columns[col].UniqueId;
                                var element = _table.Elements.Coll[row];
                                // Element index 0 goes to row 2, under the header row.
                                worksheet.Cells[row+2,col+1] = element[colId].Value;
                            }

                            var row1 = row;// to fix some clouser variable colision in next statement
                            // This is the percent of rows done for the current tag. With 200
                            // elements, row 50 gives 50 * 0.5 = 25.
                            uidispatcher.Invoke(()=> view.ProgressBar.Value = row1 * (100.00D/_table.Elements.Coll.Length));
                        }
                    }
                    catch (Exception e)
                    {
                        System.Windows.MessageBox.Show(string.Format(Pelvodor.Mui.Localization.GetString("messageFailedToExportItem", "Failed to export {0}"), infotag.Title));
                        System.Diagnostics.Trace.WriteLine(e.Message);
                        System.Diagnostics.Trace.WriteLine(e.StackTrace);
                        System.Console.WriteLine(e.Message);
                        System.Console.WriteLine(e.StackTrace);
                    }
                }
                uidispatcher.Invoke(()=> view.MessageLabel.Content = $"Export compleated");
                // xlWorkbookNormal is the legacy binary workbook format, which matches the .xls
                // default extension set on the dialog.
                workbook.SaveAs(dialog.FileName,
                                XlFileFormat.xlWorkbookNormal,
                                Type.Missing, 
                                Type.Missing, 
                                Type.Missing,
                                Type.Missing,
                                XlSaveAsAccessMode.xlExclusive,
                                Type.Missing,
                                Type.Missing,
                                Type.Missing,
                                Type.Missing,
                                Type.Missing);
                
                workbook.Close(true,Type.Missing,Type.Missing);
            }
            catch (OperationCanceledException)
            {
                System.Windows.MessageBox.Show(string.Format(Pelvodor.Mui.Localization.GetString("messageExportCanceledByUser", "Export canceled by User")));
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
                System.Windows.MessageBox.Show(e.StackTrace);
            }
            finally
            {
                // This runs on success, cancel and error alike. Excel always quits, and the file
                // is opened with its shell handler only if it exists on disk.
                excelApp.Quit();
                if(System.IO.File.Exists(dialog.FileName))System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
            }
        }
    }
}
