/*
 * Opens a modal window listing one element's attachments: Execute builds a fresh
 * ElementAttachmentsViewModel from the stored API connection and sheet provider plus the element
 * id, and shows it owned by the parent window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Interfaces;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.UserInterface;

namespace Tallenex.ModelExporter.UserInterface.UICommands
{
	/// <summary>
	/// Shows a list of an element attachments in a new window
	/// </summary>
	public class OpenAttachmentsCommand : ICommand
	{
		private ElementAttachmentsViewModel _viewModel;
		private Window _parent; 
		private IInfinityApi _con;
		private ISheetProvider _sheetProvider;

		public OpenAttachmentsCommand(IInfinityApi con, ISheetProvider sheetProvider, Window parent)
		{
			_con = con;
			_sheetProvider = sheetProvider;
			_parent = parent;
		}
		public bool CanExecute(object parameter)
		{
           return true;
        }

		public event EventHandler? CanExecuteChanged;

		public void Execute(object parameter)
		{

			// The parameter must not be null, because its ToString result is used as the element
			// id; each call replaces the previous view model.
			_viewModel = new ElementAttachmentsViewModel(_con, _sheetProvider, parameter.ToString());
			_viewModel.ShowDialog(_parent);
		}
	}
}
