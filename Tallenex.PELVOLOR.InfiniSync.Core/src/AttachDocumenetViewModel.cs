/*
 * Backs a window that attaches a local file to the elements selected in the model. The constructor
 * loads the project's definitions whose DataType is "attachment" into AttachmentParams so the user
 * can pick one. Browse fills URL from a file dialog. Upload sends the file, then records the
 * returned address as the chosen parameter's value on every selected element. The constructor
 * leaves Close unset; the owner assigns it, and Upload does nothing until SelectedParam is set.
 */
using Localization = Tallenex.Mui.Localization;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.InfiniSync.Core.Interfaces;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using Dto = Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    public class AttachDocumenetViewModel : ChangingModel
    {
        private string _url;
        private DefinitionModel _selectedParam;
		private DefinitionModel[] _attachmentParams;

		public string URL
        {
            get => _url;
            set
            {
                if (value == _url) return;
                _url = value;
                OnPropertyChanged();
            }
        }
		public DefinitionModel[] AttachmentParams
		{
			get => _attachmentParams;
			set
			{
				// object.Equals compares array references here, so assigning a new array with
				// identical contents still raises the change notification.
				if (object.Equals(value, _attachmentParams)) return;
				_attachmentParams = value;
				OnPropertyChanged();
			}
		}
        public DefinitionModel SelectedParam
        {
            get => _selectedParam;
            set
            {
                if (object.Equals(value, _selectedParam)) return;
                _selectedParam = value;
                OnPropertyChanged();
            }
        }
        
        public ICommand Browse { get; set; }
        public ICommand Upload { get; set; }
        public ICommand Close { get; set; }
		public AttachDocumenetViewModel(ICqrsInterface api, string project, ISimpleSelector selector)
		{
            // Definitions are queried once, at construction; only those whose DataType is exactly
            // "attachment" are kept, each copied into a DefinitionModel with its Name, Key and
            // Code.
            AttachmentParams = api.Query(QueryFactory.GetDefitions(project))
                .Definitions.Where(x => x.DataType == "attachment")
                .Select(x => new DefinitionModel() { Name = x.Name, Key = x.Key, Code = x.Code })
                .ToArray();

			Browse = new GenericCommand((p)=> {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.ShowDialog();
                // URL takes whatever FileName holds once the dialog closes; the File.Exists check
                // in Upload is what turns away an empty or wrong path.
                URL = openFileDialog.FileName;
            }, "Browse");

			Upload = new GenericCommand((p) => {
                if (SelectedParam == null) return;
                // Blocks on the selector's task to get the selected element ids before the file is
                // checked.
                var elements = selector.GetSelectedAsync().Result;
                if (File.Exists(URL))
                {
                    // URL is overwritten with the address the server returns, so both the ParamDto
                    // value and the bound text hold the uploaded location rather than the local
                    // path.
                    URL = api.UploadFile(URL).url;
                    api.Import(new ImportDto()
                    {
                        Project = project,
                        Elements = elements.Select(x => new SyncElementDto()
                        {
                            UniqueId = x,
                            Params =new[] 
                            { 
                                new ParamDto()
                                {
                                    // SelectedParam is checked for null before anything is
                                    // uploaded.
                                    Name = SelectedParam.Name,
                                    Key = _selectedParam.Key,
                                    FullCode = _selectedParam.Code,
                                    Value = URL
                                }
                            }
                        }).ToArray()
                    });
                    // The count is the number of selected ids sent, e.g. 3 selected elements gives
                    // "File attached to 3 selected elements".
                    MessageBox.Show(string.Format(Localization.GetString("messageFileAttachedToSelectedElements", "File attached to {0} selected elements"),elements.Length), Localization.GetString("labelAttachFiles", "Attach files"),MessageBoxButton.OK, MessageBoxImage.Asterisk);

                }
                else
                {
                    MessageBox.Show(string.Format(Localization.GetString("messageFileAtDoesNotExist", "File at \"{0}\" does not exist."),URL), Localization.GetString("labelAttachFiles", "Attach files"), MessageBoxButton.OK);
                }
            },"Upload");
		}
    }
}
