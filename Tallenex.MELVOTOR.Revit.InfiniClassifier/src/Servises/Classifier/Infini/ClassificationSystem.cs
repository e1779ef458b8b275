/*
 * Hosts the classifier dialog for callers that need a result back. The constructor builds the view
 * model from the given parameter list and the classifier web API, wires its Close event, and
 * prepares a window owned by Revit's main window. ShowDialog then blocks until that window closes.
 * When the view model raises Close, its result is copied to ClassifierResult before the window
 * shuts. On closing, the current segment, classifier and table selections are saved to the view
 * model's config.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

using Tallenex.MELVOTOR.AppInfo;
using Tallenex.Mui;
using Tallenex.PELVOLOR.Pelvodor.UI;
using Tallenex.PELVOLOR.Pelvodor.UI.UserControls.BIMClassificationDialog;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.PELVOLOR.CommonInterfaces;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.Servises.InfiniClassifier;
using Tallenex.PELVOLOR.Revit.InfiniClassifier.UI.Dialog;

using Prism.Events;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.Servises.Classifier.Infini;

public class ClassificationSystem : IInfiniClassifier
{
	private Window _window;
	private InfiniClassifierViewModel _infiniClassifierVM;

	/// <summary>
	/// Starts as a new default result, so a window closed without the view model raising Close
	/// leaves the caller with that default.
	/// </summary>
	public InfiniClassifierDialogResult ClassifierResult { get; set; } = new InfiniClassifierDialogResult();

	public ClassificationSystem(List<string> parameters)
	{
		ApplicationInfo.PlatformInformation.Platform = ApplicationInfo.CurrentPlatform.Revit;
		ApplicationInfo.PlatformInformation.App = ApplicationInfo.CurrentApplication.Generic;
		InfiniClassifierView infiniClassifierView = InfiniClassifierView.CreateInstance();

		string webApiUrlAddress = ApplicationInfo.VendorInfoManager.GetInfinityClassifierWebUrl() + "/api/";

		EventAggregator eventAggregator = new EventAggregator();

		_infiniClassifierVM = new InfiniClassifierViewModel(parameters, eventAggregator, webApiUrlAddress);

		infiniClassifierView.DataContext = _infiniClassifierVM;

		_infiniClassifierVM.Close += CloseView;

		_window = new Window();

		if (ApplicationInfo.VendorInfoManager.SelectedTheme == "AGA")
		{
			_window.Icon = ImageUtils.BitmapToImageSource(Properties.Resources.DorroTra_32x32);
		}

		try
		{
			_window.Title = "Classification System";
		}
		catch
		{
		}

		_window.Closing += WOnClosing;

		WindowInteropHelper windowInteropHelper = new WindowInteropHelper(_window);
		windowInteropHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;

		_window.Content = infiniClassifierView;
		_window.Width = 550.0;
		_window.Height = 600.0;
	}

	/// <summary>
	/// The event's bool is not used; the result is taken first, then the window is closed, which
	/// runs WOnClosing.
	/// </summary>
	private void CloseView(bool obj)
	{
		if (_infiniClassifierVM != null)
		{
			ClassifierResult = _infiniClassifierVM.ClassifierResult;
		}

		_window?.Close();
	}

	/// <summary>
	/// Modal, so it returns only after the window has closed and ClassifierResult holds whatever
	/// was copied by then.
	/// </summary>
	public void ShowDialog()
	{
		_window.ShowDialog();
	}

	private void WOnClosing(object sender, CancelEventArgs e)
	{
		try
		{
			InfiniClassifierView infiniClassifierView = (sender as Window)?.Content as InfiniClassifierView;

			if (infiniClassifierView != null)
			{
				InfiniClassifierViewModel infiniClassifierViewModel = infiniClassifierView.DataContext as InfiniClassifierViewModel;

				if (infiniClassifierViewModel != null)
				{
					infiniClassifierViewModel.RemoveIdling();

					// Only non-null selections replace the stored ids before WriteConfig; errors
					// anywhere are swallowed and the close is never cancelled.
					if (infiniClassifierViewModel.IcsConfig != null)
					{
						if (infiniClassifierViewModel.SelectedSegment != null)
						{
							infiniClassifierViewModel.IcsConfig.SelectedSegmentUUID = infiniClassifierViewModel.SelectedSegment.UUID;
						}

						if (infiniClassifierViewModel.SelectedClassifier != null)
						{
							infiniClassifierViewModel.IcsConfig.SelectedClassifierID = infiniClassifierViewModel.SelectedClassifier.Id;
						}

						if (infiniClassifierViewModel.SelectedTable != null)
						{
							infiniClassifierViewModel.IcsConfig.SelectedTableID = infiniClassifierViewModel.SelectedTable.Id;
						}

						infiniClassifierViewModel.IcsConfig.WriteConfig();
					}
				}
			}
		}
		catch
		{
		}
	}
}
