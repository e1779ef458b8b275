using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Interfaces;
using RaldaLia.ModelExporter.HardCore.Extentions;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using RaldaLia.ModelExporter.HardCore.UserInterface.Views;
using Tallenex.ModelExporter.UserInterface.UICommands;

namespace RaldaLia.ModelExporter.HardCore.UserInterface
{
    /// <summary>
    /// The attachments window of one element: its cloud attachments, loaded when made, and the
    /// model's sheets, whose PDF can be attached; upload and delete refresh the list.
    /// </summary>
    public class ElementAttachmentsViewModel : ChangingModel
    {
        private readonly IInfinityApi _api;
        private readonly ISheetProvider _sheetProvider;

        public ElementAttachmentsViewModel(IInfinityApi api, ISheetProvider sheetProvider, string elementGuid)
        {
            _api = api;
            _sheetProvider = sheetProvider;
            ElementGuid = elementGuid;
            Attachments = new ObservableCollection<AttachmentDto>(api.GetElementAttachments(elementGuid));
            UploadAttachment = new UploadAttachmentsCommand(api, Attachments);
            DeleteAttachment = new GenericCommand(p =>
            {
                new DeleteAttachmentCommand(api, elementGuid).Execute(p);
                Reload();
            });
            AttachSheet = new GenericCommand(async p =>
            {
                string pdf = await sheetProvider.GetSheetPdfAsync(((SheetModel)p).Guid);
                api.UploadAttachment(elementGuid, pdf);
                Reload();
            });
        }

        public string ElementGuid { get; }

        public ObservableCollection<AttachmentDto> Attachments { get; }

        public ObservableCollection<SheetModel> Sheets { get; } = new ObservableCollection<SheetModel>();

        /// <summary>
        /// Asks for the file to upload; the parameter is the element's GUID.
        /// </summary>
        public ICommand UploadAttachment { get; }

        /// <summary>
        /// The parameter is the attachment's index in Attachments.
        /// </summary>
        public ICommand DeleteAttachment { get; }

        /// <summary>
        /// The parameter is a SheetModel of Sheets.
        /// </summary>
        public ICommand AttachSheet { get; }

        public async Task LoadSheetsAsync()
        {
            Sheets.Clear();
            foreach (SheetModel sheet in await _sheetProvider.GetAllSheetsAsync())
                Sheets.Add(sheet);
        }

        public void ShowDialog(Window parent)
        {
            ElementAttachements page = new ElementAttachements { DataContext = this };
            Window window = page.MakeWindow(ElementGuid, System.IntPtr.Zero, parent?.Icon, SizeToContent.WidthAndHeight);
            window.Owner = parent;
            _ = LoadSheetsAsync();
            window.ShowDialog();
        }

        private void Reload()
        {
            Attachments.Clear();
            _api.GetElementAttachments(ElementGuid).ToList().ForEach(Attachments.Add);
        }
    }
}
