/*
 * Loads, once per process through a static constructor, the package component and installed
 * component that match CurrentComponentId.Id, and derives the program data folder from them. The
 * constructor throws if any lookup returns null. SetBitmapForMainButton uses Component to choose
 * the main button image.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser
{
	class CurrentComponent
	{
		#region Public properties

		public static Tallenex.Products.Component Component;

		public static Tallenex.Products.InstalledComponent InstalledComponent;

		public static string ProgramDataFolder;

		#endregion
		#region Static constructor

		/// <summary>
		/// Any exception thrown here surfaces as a TypeInitializationException on first use, and
		/// the class stays unusable for the rest of the process.
		/// </summary>
		static CurrentComponent ()
		{
			if (CurrentPackage.Package == null)
			{
				throw new System.Exception("Failed to load product information for software '" + CurrentComponentId.Id + "')");
			}

			Component = CurrentPackage.Package.Components.GetComponent(CurrentComponentId.Id);

			if (Component == null)
			{
				throw new System.Exception("Software '" + CurrentComponentId.Id + "' not found in product '" + CurrentPackage.Package.Definition.Id + "')");
			}

			if (CurrentPackage.InstalledPackage == null)
			{
				throw new System.Exception("Failed to load installed product information for software '" + CurrentComponentId.Id + "')");
			}

			InstalledComponent = CurrentPackage.InstalledPackage.InstalledComponents.GetInstalledComponent(CurrentComponentId.Id);

			if (InstalledComponent == null)
			{
				throw new System.Exception("Installed Software '" + CurrentComponentId.Id + "' not found in product '" + CurrentPackage.InstalledPackage.Id + "')");
			}

			// The data folder is the Data subfolder of the installed component's program location.
			ProgramDataFolder = Path.Combine(InstalledComponent.ProgramLocation, "Data");
		}

		#endregion
		#region Internal methods

		/// <summary>
		/// Starts from the embedded Browser image so the button always has an image, even if
		/// loading the custom file fails.
		/// </summary>
		internal static void SetBitmapForMainButton(Tallenex.Revit.Menu.DropDownButton mainButton, bool update)
		{
			mainButton.LargeImage = Tallenex.Revit.SmartBrowser.Properties.Resources.Browser;

			try
			{
				string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;

				string assemblyFolder = Path.GetDirectoryName(assemblyLocation);

				// ImageFileName is resolved relative to the folder of the executing assembly, and
				// a missing file keeps the embedded image.
				string imageFileName = Component.Parameters.GetValue("ImageFileName");

				if (imageFileName != null)
				{
					string path = Path.Combine(assemblyFolder, imageFileName);

					if (File.Exists(path))
					{
						Bitmap buttonImage = new Bitmap(path);

						mainButton.LargeImage = buttonImage;
					}
				}
			} 
			catch 
			{
			}

			// The update badge is added only outside the ITX menu and only when update is true; a
			// failure keeps the image without the badge.
			if (!Tallenex.Revit.SmartBrowser.Applications.StartUp.ITXMenu)
			{
				if (update)
				{
					try
					{
						Image img = mainButton.LargeImage;

						Tallenex.Revit.LE.Extentions.Utilities.ImageUtilities.AddUpdateImage(ref img, Tallenex.Revit.SmartBrowser.Properties.Resources.RecommendedUpdate32);

						// The image modified by AddUpdateImage is copied into a new Bitmap before
						// it is assigned to the button.
						mainButton.LargeImage = new Bitmap(img);

						update = true;
					}
					catch
					{
					}
				}
			}
		}

		#endregion
	}
}
