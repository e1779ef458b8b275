/*
 * Revit command that opens the classification window without blocking Revit. Execute stores the UI
 * application, sets up GA4 tracking from the signed-in user and the Revit version, then builds a
 * view model over a document container and the classifier web API. The window it shows is modeless
 * and owned by Revit's main window. Success is returned and a GA event is sent as soon as the
 * window is shown, not when it closes. When the window closes, the handler stops the view model's
 * idling work and saves its segment, classifier and table selections into its config.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.MELVOTOR.AppInfo;
using Tallenex.Mui;
using Tallenex.PELVOLOR.Pelvodor.UI;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.PELVOLOR.CommonInterfaces;
using Tallenex.MELVOTOR.DataAnalytics.GoogleAnalytics;
using Tallenex.MELVOTOR.Revit.Core.Models;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.Properties;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.UI;

using Tallenex.PELVOLOR.Revit.InfiniClassifier.UI.Dialog;

using Prism.Events;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.Applications;

[Transaction(TransactionMode.ReadOnly)]
public class cShowIcs : IExternalCommand
{
	/// <summary>
	/// Set at the start of Execute; InitializeGA and StartProtected both read it, so they must run
	/// after that assignment.
	/// </summary>
	public UIApplication UiApp { get; set; }

	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		UiApp = commandData.Application;
		InitializeGA();
		StartProtected();

		// Because Show returns at once, this is sent while the window is still open, and it always
		// records Succeeded.
		Ga4Helper.SendCommandEventToGa("Classification System", Result.Succeeded.ToString(), "None");

		return Result.Succeeded;
	}

	private void StartProtected()
	{
		ApplicationInfo.PlatformInformation.Platform = ApplicationInfo.CurrentPlatform.Revit;

		ApplicationInfo.PlatformInformation.App = ApplicationInfo.CurrentApplication.Generic;

		string webApiUrlAddress = ApplicationInfo.VendorInfoManager.GetInfinityClassifierWebUrl() + "/api/";

		// A new event aggregator and document container are made on each run, so every window gets
		// its own messaging and its own container built from the UI application.
		EventAggregator eventAggregator = new EventAggregator();

		DocumentContainer docH = new DocumentContainer(UiApp);

		UpsertPropertiesViewModel upsertPropertiesVM = new UpsertPropertiesViewModel(eventAggregator, docH, webApiUrlAddress);

		// The window is made apart, so that where WPF is missing (Mono) the command gets this far
		// and ends with that failure.
		ShowWindow(upsertPropertiesVM);
	}

	private void ShowWindow(UpsertPropertiesViewModel upsertPropertiesVM)
	{
		InfiniClassifierView infiniClassifierView = new InfiniClassifierView();

		infiniClassifierView.DataContext = upsertPropertiesVM;

		Window window = new Window();

		// The 32x32 icon is set only under the AGA theme; under any other theme the window keeps
		// its default icon.
		if (ApplicationInfo.VendorInfoManager.SelectedTheme == "AGA")
		{
			window.Icon = ImageUtils.BitmapToImageSource(Resources.DorroTra_32x32);
		}

		try
		{
			window.Title = "Classification System";

		}
		catch
		{
		}

		window.Closing += WOnClosing;

		WindowInteropHelper windowInteropHelper = new WindowInteropHelper(window);
		// Making Revit's main window the owner keeps this modeless window above Revit, and the
		// window is minimized and closed together with it.
		windowInteropHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;

		window.Content = infiniClassifierView;
		window.Width = 550;
		window.Height = 600;

		Ga4TrackerHelper.AttachGATrakcingToWindow(window, false);
		window.Show();
	}

	private void WOnClosing(object sender, CancelEventArgs e)
	{
		try
		{
			// GA events are sent before the view model cleanup, so a failure further down does not
			// stop them.
			Ga4Helper.SendEvents();

			InfiniClassifierView infiniClassifierView = (sender as Window)?.Content as InfiniClassifierView;

			if (infiniClassifierView != null)
			{
				UpsertPropertiesViewModel upsertPropertiesViewModel = infiniClassifierView.DataContext as UpsertPropertiesViewModel;

				if (upsertPropertiesViewModel != null)
				{
					// RemoveIdling is called whether or not a config exists.
					upsertPropertiesViewModel.RemoveIdling();

					// Only non-null selections overwrite the stored ids, so a cleared selection
					// keeps the value saved before; WriteConfig then persists them.
					if (upsertPropertiesViewModel.IcsConfig != null)
					{
						if (upsertPropertiesViewModel.SelectedSegment != null)
						{
							upsertPropertiesViewModel.IcsConfig.SelectedSegmentUUID = upsertPropertiesViewModel.SelectedSegment.UUID;
						}

						if (upsertPropertiesViewModel.SelectedClassifier != null)
						{
							upsertPropertiesViewModel.IcsConfig.SelectedClassifierID = upsertPropertiesViewModel.SelectedClassifier.Id;
						}

						if (upsertPropertiesViewModel.SelectedTable != null)
						{
							upsertPropertiesViewModel.IcsConfig.SelectedTableID = upsertPropertiesViewModel.SelectedTable.Id;
						}

						upsertPropertiesViewModel.IcsConfig.WriteConfig();
					}
				}
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Every failure here is swallowed, so missing login data or a tracking error does not stop the
	/// command from opening its window.
	/// </summary>
	private void InitializeGA()
	{
		try
		{
			string userId = UiApp.Application.LoginUserId;
			string trackingGA = "G-XXXXXXXXXX";
			string apiKeyGA = "YOUR_GA4_API_SECRET";
			string appVersion = UiApp.Application.VersionName;
			string versionNumber = UiApp.Application.VersionNumber;
			string appName = "Classification System";
			string currentPlatformInt = "6";
			Ga4Helper.InitializeGA4Tracking(userId, trackingGA, apiKeyGA, versionNumber, appName, appVersion, currentPlatformInt);
		}
		catch
		{
		}
	}
}
