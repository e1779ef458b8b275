/*
 * Configures the add-in at Revit startup and cleans up at shutdown, keeping its feature switches
 * in public static fields that other code reads. OnStartup sets those switches from the package's
 * InstallationType parameter and the component's App and HideAds parameters. It then runs cleanup,
 * checks the package and software, sets the localization language and builds the menu. OnShutdown
 * closes the browser and viewer forms, hides any progress display and deletes the copied template
 * file. CheckForReviewShow keeps a launch counter in the registry and shows a review or rating
 * prompt when the counter reaches 30.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Gui.Forms;
using Tallenex.Gui.Controls;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.Applications
{
	[RegenerationAttribute(RegenerationOption.Manual)]
	[TransactionAttribute(TransactionMode.Manual)]
    public class StartUp : IExternalApplication
    {
		/// <summary>
		/// The defaults below hold until OnStartup overrides some of them for the Free or Paid
		/// installation type.
		/// </summary>
		public static bool Pro = false;

		public static bool App = false;

		public static bool ITXMenu = false;

		public static bool HidePurge = true;

		public static bool IncludeCreateSharedParameters = false;

		public static bool IncludeFamilyReload = true;

		public static bool HideSell = true;

		public static bool HideTabs = false;

		public static bool HideUserTab = false;

		public static bool HideCompanyTab = false;

		public static bool Free = false;

		public static bool RememberShowCGTraderCheckBoxState = true;

		public static bool HideOpenFolderButtonInBrowserForm = false;

		public static bool OnFamilyLoadWriteToLog = false;

		public static string RegistryKey = "SBLaunchCount";
        #region IExternalApplication Members

		/// <summary>
		/// The switches are set before the menu is built, and a failed package check returns Failed
		/// before any menu is created.
		/// </summary>
		public Result OnStartup(UIControlledApplication application)
		{
			// Paid is the fallback, so if reading or converting the InstallationType parameter
			// throws, the Paid branch below applies.
			InstallationTypeManager.InstallationType installationTypeVar = InstallationTypeManager.InstallationType.Paid;

			try
			{
				installationTypeVar = InstallationTypeManager.GetInstallationType(CurrentPackage.Package.Parameters.GetValue("InstallationType"));
			}
			catch { }

			if (installationTypeVar == InstallationTypeManager.InstallationType.Free)
			{
				Free = true;
				HideUserTab = true;
				HideCompanyTab = true;
				Pro = false;
				IncludeFamilyReload = false;
			}
			else if (installationTypeVar == InstallationTypeManager.InstallationType.Paid)
			{
				Free = false;
				HideUserTab = true;
				HideCompanyTab = false;				
				Pro = false;
				HideOpenFolderButtonInBrowserForm = true;
			}

			if (installationTypeVar == InstallationTypeManager.InstallationType.Free)
			{
				HideSell = true;
			}

			try
			{
				bool showAppItems = false;

				// A missing or unparsable value leaves showAppItems false, and App stays false;
				// any exception is swallowed.
				bool.TryParse(CurrentComponent.Component.Parameters.GetValue("App"), out showAppItems);

				if (showAppItems)
				{
					App = true;
				}
			}
			catch
			{
			}

			try
			{
				bool showAds = false;

				// A parsed true for the HideAds parameter sets HideTabs; any other value leaves
				// HideTabs as it was.
				bool.TryParse(CurrentComponent.Component.Parameters.GetValue("HideAds"), out showAds);

				if (showAds)
				{
					HideTabs = true;
				}
			}
			catch
			{
			}

			// Pro is set false in both installation branches, so this enables shared-parameter
			// creation only when no branch ran and Pro was already true.
			if (Pro)
			{
				IncludeCreateSharedParameters = true;
			}

			Utilities.DWFViewerFormShutDown();

			// With the default HideSell of true, the temporary sell-images folder is deleted only
			// if HideSell was set false elsewhere before this point.
			if (!HideSell)
			{
				try
				{
					CommonFunctions.CommonFunctions.DeleteTmpSpecificFolder("SellImagesTmp", Properties.Resources.ApplicationData_Product, Properties.Resources.ApplicationData_SubProduct);
				}
				catch
				{
				}
			}

			Tallenex.Mui.Utils.Culture.ResetCurrentCultureToOriginal();

			if (!CheckCurrentPackageAndSoftware.Check())
			{
				return Result.Failed;
			}

			Localization.Language = CurrentPackage.InstalledPackage.Language;

			Tallenex.Revit.SmartBrowser.Menu.CreateMenu.Create(application);

			return Result.Succeeded;
		}
		#region Private methods

		/// <summary>
		/// Returns StartExternalSmartBrowserAutomaticaly from the general configuration XML, or the
		/// passed-in value if the file cannot be deserialized.
		/// </summary>
		private static bool ReadGeneralConfigFile(bool initializeExternalBrowser)
		{
			Forms.DataLoadConfigurationFields data = new Forms.DataLoadConfigurationFields();

			try
			{
				data = (Forms.DataLoadConfigurationFields)ApplicationData.DeserializeXml(data.GetType(), "GeneralConfigurationFile.xml", Properties.Resources.ApplicationData_Product, Properties.Resources.ApplicationData_SubProduct);
			}
			catch
			{
				data = null;
			}

			if (data != null)
			{
				initializeExternalBrowser = data.StartExternalSmartBrowserAutomaticaly;
			}

			return initializeExternalBrowser;
		}

		#endregion

		/// <summary>
		/// Closes both forms before the progress display is hidden and the temporary template copy
		/// is removed.
		/// </summary>
		public Result OnShutdown(UIControlledApplication application)
        {			
			Utilities.FamilyBrowserFormShutDown();

			Utilities.DWFViewerFormShutDown();

			if (Progress.IsShown)
			{
				Progress.Hide(true);
			}

			if (File.Exists(GlobalParameters.fullPathTemplateToCopy))
			{
				InputOutputUtilities.DeleteFile(GlobalParameters.fullPathTemplateToCopy);
			}			

			return Result.Succeeded;
        }
		#endregion

		/// <summary>
		/// Called once per counted launch; the counter is read as text from the registry, with "1"
		/// as the default when no value is stored.
		/// </summary>
		public static void CheckForReviewShow()
		{
			string countStr = Tallenex.Revit.LE.Extentions.Utilities.RegistryConfig.LoadLastValue(Properties.Resources.SoftwareName, StartUp.RegistryKey, "1");

			int count = 1;

			try
			{
				// An unparsable stored value skips everything, so nothing is saved and the counter
				// stays as it was.
				if (int.TryParse(countStr, out count))
				{
					if (count == 30)
					{
						// In App mode, OK opens the store review page, sends user information and
						// moves the counter to 31; Cancel leaves it at 30, so the prompt returns
						// on the next call.
						if (App)
						{
							if (MessageBox.Show(string.Format(Localization.GetString("messagePleaseWriteFeedback"), CurrentComponent.Component.DisplayName),
								CurrentComponent.Component.DisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
							{
								HttpLinkLauncher.OpenLink("http://apps.exchange.autodesk.com/RVT/2013/en/Detail/Index?id=YOUR_APP_ID#add-comment");

								string userInfo = RatingControl.CommonFunctions.CommonFunctions.GetUserInformation("");

								RatingControl.ReviewFromAppStore.SendReview(userInfo);

								count += 1;
							}
						}
						else
						{
							RatingControl.FormRate frm = new RatingControl.FormRate();

							if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
							{
								count += 1;
							}
							else
							{
								// Closing the rating form without OK resets the counter to 0, so
								// the form shows again after 30 more increments.
								count = 0;
							}
						}
					}
					else
					{
						count += 1;
					}

					// Once 31 is stored, the next call computes 32 and skips the save, so the
					// value stays at 31 and no prompt shows again.
					if (count < 32)
					{
						Tallenex.Revit.LE.Extentions.Utilities.RegistryConfig.SaveLastValue(Properties.Resources.SoftwareName, StartUp.RegistryKey, Convert.ToString(count));
					}
				}
			}
			catch
			{
			}
		}
	}
}
