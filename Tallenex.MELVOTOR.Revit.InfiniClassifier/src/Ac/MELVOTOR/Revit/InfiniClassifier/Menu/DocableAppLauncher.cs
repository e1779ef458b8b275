/*
 * Builds the dockable menu the host asks for: one group, titled with the vendor panel name,
 * holding a single button that points at the cShowIcs command in this assembly and uses the 16x16
 * icon.
 */
using System;
using System.Reflection;

using Tallenex.MELVOTOR.AppInfo;
using Tallenex.Mui;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.Applications;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.Properties;

using Tallenex.AppApi.Controllers.Interfaces;
using Tallenex.AppApi.Models.Menu;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.Ac.MELVOTOR.Revit.InfiniClassifier.Menu
{
	/// <summary>
	/// Deriving from MarshalByRefObject means an instance used from another application domain is
	/// reached through a proxy rather than copied.
	/// </summary>
	[Serializable]
	public class DocableAppLauncher : MarshalByRefObject, IDocableMenuCreator
	{
		public DocableMenu CreateDocableAplicationMenus(Autodesk.Revit.UI.UIApplication uiApp)
		{
			Localization.Language = ApplicationInfo.VendorInfoManager.GetLang();
			string executingAssemblyPath = Assembly.GetExecutingAssembly().Location;

			DocableMenu docableAplicationMenuss = new DocableMenu();

			var infiniCloudButton = new DockableMenuItem(
				typeof(cShowIcs).FullName,
			   ApplicationInfo.VendorInfoManager.GetButtonNamePelvodorICS(),
				executingAssemblyPath,
				typeof(cShowIcs).FullName,
				Resources.DorroTra_16x16
			);

			var innerMenuGroup = new DocableMenuGroup();
			innerMenuGroup.Definition.Text = ApplicationInfo.VendorInfoManager.GetPanelNamePelvodor();
			innerMenuGroup.MenuItems.Add(infiniCloudButton);

			docableAplicationMenuss.MenuGroups.Add(innerMenuGroup);

			return docableAplicationMenuss;
		}
	}
}
