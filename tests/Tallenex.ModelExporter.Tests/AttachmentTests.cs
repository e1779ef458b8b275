/*
 * Tests the element-attachment view model, the delete command and cloud parameter cells against a
 * CloudService on a free loopback port. An InfinityApi points at the same port. Each test gets its
 * own temporary folder and service, and both are removed in Dispose. The Sheets provider offers
 * one sheet and writes that sheet's PDF into the folder when asked for it. The upload test answers
 * the native file dialog from a WinForms timer, because the upload command blocks while the dialog
 * is open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using RaldaLia.ModelExporter.HardCore.CloudAPI;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using RaldaLia.ModelExporter.HardCore.UserInterface;
using Stubs;
using Tallenex.ModelExporter.UserInterface.UICommands;
using Xunit;
using Forms = System.Windows.Forms;

namespace Tallenex.ModelExporter.Tests
{
    /// <summary>
    /// Element attachments and cloud columns against the stand-in cloud service on 127.0.0.1.
    /// </summary>
    public class AttachmentTests : IDisposable
    {
        private const string Wall = "wall-guid-1";
        private readonly CloudService _service;
        private readonly InfinityApi _api;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ModelExporterTests-" + Path.GetRandomFileName());

        /// <summary>
        /// GetSheetPdfAsync writes into Folder, so Folder must be set before a PDF is requested.
        /// The last check in the first test passes a Sheets without a folder, which works only as
        /// long as nothing asks it for a PDF.
        /// </summary>
        private class Sheets : ISheetProvider
        {
            public string Folder;
            public Task<IEnumerable<SheetModel>> GetAllSheetsAsync() => Task.FromResult<IEnumerable<SheetModel>>(new[] { new SheetModel { Guid = "A101", Name = "Ground floor plan" } });

            public Task<string> GetSheetPdfAsync(string sheetGuid)
            {
                string pdf = Path.Combine(Folder, sheetGuid + ".pdf");
                File.WriteAllText(pdf, "%PDF " + sheetGuid);
                return Task.FromResult(pdf);
            }
        }

        /// <summary>
        /// The resolve handler is installed once, before any instance exists, so WPF types needed
        /// by the code under test resolve to this assembly.
        /// </summary>
        static AttachmentTests() => Wpf.Install();

        public AttachmentTests()
        {
            // Binding to port 0 lets the system pick a free port. The probe releases it, and the
            // service then listens on that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _service = new CloudService($"http://127.0.0.1:{port}/");
            _api = new InfinityApi($"http://127.0.0.1:{port}");
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            _service.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Attachments_UploadAPickedFile_AttachASheet_OpenTheList_AndDelete()
        {
            string spec = Path.Combine(_folder, "spec.txt");
            File.WriteAllText(spec, "wall spec");
            var vm = new ElementAttachmentsViewModel(_api, new Sheets { Folder = _folder }, Wall);
            Assert.Empty(vm.Attachments);

            // While Execute blocks in the file dialog, every 200 ms tick passes the next path to
            // Pick. The first tick goes to the folder, the second opens spec.txt, and every later
            // tick passes null, which cancels any dialog still open.
            using (var picker = new Forms.Timer { Interval = 200 })
            {
                int ticks = 0;
                picker.Tick += (sender, e) => Pick(new[] { _folder, spec }.ElementAtOrDefault(ticks++));
                picker.Start();
                vm.UploadAttachment.Execute(Wall);
            }
            // The sheet list is filled asynchronously, so the load must finish before the single
            // sheet can be attached.
            vm.LoadSheetsAsync().Wait();
            vm.AttachSheet.Execute(vm.Sheets.Single());

            // Attachments keep the order they were added in: the uploaded file comes first, then
            // the sheet PDF.
            Assert.Equal(new[] { "spec.txt", "A101.pdf" }, vm.Attachments.Select(a => a.Name));
            Assert.Equal("wall spec", new WebClient().DownloadString(vm.Attachments[0].Url));
            vm.DeleteAttachment.Execute(0);
            Assert.Equal(new[] { "A101.pdf" }, vm.Attachments.Select(a => a.Name));
            // A new view model reads the list back from the service, which shows that the deletion
            // was stored there and not only in memory.
            Assert.Equal(new[] { "A101.pdf" }, new ElementAttachmentsViewModel(_api, new Sheets(), Wall).Attachments.Select(a => a.Name));
        }

        [Fact]
        public void DeleteCommand_IsEnabledOnlyWhileTheElementHasAttachments()
        {
            var delete = new DeleteAttachmentCommand(_api, Wall);
            // With no attachments, the command cannot run for index 0. An upload made straight
            // through the API enables it, with no view model involved.
            Assert.False(delete.CanExecute(0));

            File.WriteAllText(Path.Combine(_folder, "note.txt"), "note");
            _api.UploadAttachment(Wall, Path.Combine(_folder, "note.txt"));
            Assert.True(delete.CanExecute(0));
        }

        [Fact]
        public void CloudColumn_KeepsEachElementsValueInTheCloud()
        {
            var cell = new CloudParamModel(Wall, _api, "Cost code");
            Assert.Null(cell.Value);

            cell.Value = "C-10";

            // A value set on one cell is read back by a new cell for the same element and column.
            // Another element has no value.
            Assert.Equal("C-10", new CloudParamModel(Wall, _api, "Cost code").Value);
            Assert.Null(new CloudParamModel("wall-guid-2", _api, "Cost code").Value);
        }

        /// <summary>Answers the file dialog the command opens with a folder to go to, or the file; with
        /// no path, cancels it.</summary>
        private static void Pick(string path)
        {
            foreach (Forms.Form dialog in Forms.Application.OpenForms.Cast<Forms.Form>().Where(f => f.Modal).ToList())
            {
                if (path == null)
                {
                    dialog.DialogResult = Forms.DialogResult.Cancel;
                    continue;
                }
                // The first editable combo box, one that is not a drop-down list, is the dialog's
                // file-name box. The Open button is matched after its mnemonic ampersand is
                // removed.
                Controls(dialog).OfType<Forms.ComboBox>().First(c => c.DropDownStyle != Forms.ComboBoxStyle.DropDownList).Text = path;
                Controls(dialog).OfType<Forms.Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            }
        }

        /// <summary>
        /// The walk is depth-first and yields each control before its descendants, so Pick searches
        /// the whole dialog.
        /// </summary>
        private static IEnumerable<Forms.Control> Controls(Forms.Control parent) =>
            parent.Controls.Cast<Forms.Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
    }
}
