using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Interfaces;

namespace Tallenex.ModelExporter.UserInterface.UICommands
{
	/// <summary>
	/// A command to delete an attachment
	/// </summary>
	public class DeleteAttachmentCommand : ICommand
	{
		private string _guid;
		private IInfinityApi _con;

		public DeleteAttachmentCommand(IInfinityApi con, string guid)
		{
			_guid = guid;
			_con = con;
		}

		public bool CanExecute(object parameter)
		{
			// Queries the service on every call; the command is enabled only while the element has
			// at least one attachment.
			if (_con.GetElementAttachments(_guid).Any())
				return true;
			return false;
		}

		public event EventHandler? CanExecuteChanged;

		public void Execute(object parameter)
		{
			// _guid is an element's guid, not an attachment's guid!
			// 'Element GUID' or 'ID' in API terms.
			// Parameter is 'element attachment guid'. It is actually an index of the loaded in the application attachments for the unique ID!
			_con.DeleteElementAttachment(_guid, (int) parameter);
		}
	}
}
