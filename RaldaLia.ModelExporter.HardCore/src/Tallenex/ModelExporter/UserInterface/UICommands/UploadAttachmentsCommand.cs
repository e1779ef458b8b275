/*
 * Uploads a file the user picks as an attachment of one element, then reloads that element's
 * attachments into an observable collection supplied by the caller. Execute runs the file dialog,
 * the upload and the reload in that order, and reports network failures from the cloud calls in a
 * message box.
 */
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;

namespace Tallenex.ModelExporter.UserInterface.UICommands
{
	/// <summary>
	/// A command to upload an attachment
	/// </summary>
	public class UploadAttachmentsCommand : ICommand
	{
		private IInfinityApi _api;
		/// <summary>
		/// Execute refreshes this collection in place and never reassigns it, so the change shows
		/// up in the instance the caller passed in.
		/// </summary>
		ObservableCollection<AttachmentDto> _attachmentDtos;

		public UploadAttachmentsCommand(IInfinityApi api, ObservableCollection<AttachmentDto> attachmentDtos)
		{
            _api = api;
			_attachmentDtos = attachmentDtos;

        }
        public event EventHandler? CanExecuteChanged;

		public bool CanExecute(object? parameter)
		{
           return true;
        }

        public void Execute(object? parameter)
		{
			var dialog = new OpenFileDialog();
			var dialogResult = dialog.ShowDialog();
            try
			{
                if (dialogResult == DialogResult.OK)
                    _api.UploadAttachment(parameter as string, dialog.FileName);

             
                // This also runs when the dialog is cancelled, so a cancel still reloads the list;
                // a parameter that is not a string becomes null through the as cast.
                _attachmentDtos.Clear();
                _api.GetElementAttachments(parameter as string).ToList().ForEach(x =>
                _attachmentDtos.Add(x));
            }
            catch (System.Net.WebException)
			{
				// Only HTTP errors of the cloud are reported here; other exceptions propagate.
				MessageBox.Show(Tallenex.Mui.Localization.GetString("messageUplaodFailedPleaseTryAgain", "Upload faied, please try again"), 
					Tallenex.Mui.Localization.GetString("labelCloudError", "Cloud error"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
        }

	}
}
