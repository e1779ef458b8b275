/*
 * Builds a list of installed packages by walking one registry tree under HKEY_LOCAL_MACHINE. Each
 * subkey of the installer key is read as a package, and each subkey below that as one of its
 * components. Named values fill the package and component fields, and each component is attached
 * to its package before the package joins the result. Nothing is kept between calls, so every call
 * rescans the registry.
 */
using Microsoft.Win32;
using System;

namespace Tallenex.Products
{
	/// <summary>Анализатор установленных пакетов</summary>
	public class InstalledPackagesAnalizer
	{
		/// <summary>Определяет и возвращает список установленных пакетов, зарегистрированных в реестре</summary>
		public static InstalledPackageWithRegistryInfoCollection
		GetAllInstalledPackages()
		{
			var packagesInfo = new InstalledPackageWithRegistryInfoCollection();
			string installerKeyPath = RegistryInformation.InstallerKeyPath;
			// The key is opened for reading across its whole subtree, and the using block closes
			// it on every exit path.
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(installerKeyPath, RegistryKeyPermissionCheck.ReadSubTree))
			{
				// OpenSubKey gives null when the key is absent, and then an empty collection is
				// returned instead of an exception.
				if (key != null)
				{
					// products key
					string[] productNames = key.GetSubKeyNames();
					foreach (String productName in productNames)
					{
						using (RegistryKey productKey = key.OpenSubKey(productName, RegistryKeyPermissionCheck.ReadSubTree))
						{
							// A subkey that was listed may be gone by the time it is opened, and
							// such entries are skipped.
							if (productKey != null)
							{
								var packageInfo = new InstalledPackageWithRegistryInfo(); // product information
								// Missing values and values not stored as strings both end up as
								// null through the as cast.
								packageInfo.DisplayName = productKey.GetValue("DisplayName", null) as string;	// Имя продукта, отображаемое в Панели управления Windows
								packageInfo.DisplayVersion = productKey.GetValue("DisplayVersion", null) as string;	// Строка версии, отображаемая в Панели управления Windows
								packageInfo.Id = productKey.GetValue("Id", null) as string;
								packageInfo.Owner = productKey.GetValue("Owner", null) as string;
								packageInfo.Solution = productKey.GetValue("Solution", null) as string;
								packageInfo.Name = productKey.GetValue("Name", null) as string;
								packageInfo.Title = productKey.GetValue("Title", null) as string;
								// The unboxing cast needs a DWORD value. A missing value gives the
								// default 0, while a string or QWORD value throws
								// InvalidCastException out of the whole scan.
								packageInfo.VersionMajor = (int)productKey.GetValue("VersionMajor", 0);
								packageInfo.VersionMinor = (int)productKey.GetValue("VersionMinor", 0);
								packageInfo.VersionBuild = (int)productKey.GetValue("VersionBuild", 0);
								packageInfo.Language = productKey.GetValue("Language", null) as string;
								packageInfo.ProgramLocation = productKey.GetValue("ProgramLocation", null) as string;
								packageInfo.LibraryLocation = productKey.GetValue("LibraryLocation", null) as string;
								packageInfo.UninstallString = productKey.GetValue("UninstallString", null) as string;
								packageInfo.ModifyPath = productKey.GetValue("ModifyPath", null) as string;
								packageInfo.InstallDate = productKey.GetValue("InstallDate", null) as string;
								string[] componentNames = productKey.GetSubKeyNames();		// components key
								foreach (String componentName in componentNames)
								{
									using (RegistryKey componentKey = productKey.OpenSubKey(componentName, RegistryKeyPermissionCheck.ReadSubTree))
									{
										if (componentKey != null)
										{
											// The owning package is handed to each component
											// before the component's fields are filled.
											var installedComponent = new InstalledComponent(packageInfo); // component information
											installedComponent.DisplayName = componentKey.GetValue("DisplayName", null) as string;	// Имя продукта, отображаемое в Панели управления Windows
											installedComponent.DisplayVersion = componentKey.GetValue("DisplayVersion", null) as string;	// Строка версии, отображаемая в Панели управления Windows
											installedComponent.Id = componentKey.GetValue("Id", null) as string;
											installedComponent.Name = componentKey.GetValue("Name", null) as string;
											installedComponent.Title = componentKey.GetValue("Title", null) as string;
											installedComponent.VersionMajor = (int)componentKey.GetValue("VersionMajor", 0);
											installedComponent.VersionMinor = (int)componentKey.GetValue("VersionMinor", 0);
											installedComponent.VersionBuild = (int)componentKey.GetValue("VersionBuild", 0);
											installedComponent.ProgramLocation = componentKey.GetValue("ProgramLocation", null) as string;
											installedComponent.LibraryLocation = componentKey.GetValue("LibraryLocation", null) as string;
											packageInfo.InstalledComponents.Add(installedComponent);
										}
									}
								}
								// A package is added even when it has no component subkeys or none
								// of its values are set.
								packagesInfo.Add(packageInfo);
							}
						}
					}
				}
			}
			return packagesInfo;
		}
	}
}
