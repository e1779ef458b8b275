using System;
using System.IO;
using Microsoft.Win32;

namespace Tallenex.RevitProducts
{
    /// <summary>
    /// Finds the host versions on this machine. The host registers each version it knows under
    /// HKLM\SOFTWARE\Autodesk\Revit, one subkey per version:
    ///   SOFTWARE\Autodesk\Revit\&lt;version&gt;     subkey name = version, e.g. "2020"
    ///     Name            (string) the product's name; its settings folder has the same name
    ///     InstallLocation (string) the folder the version is installed in
    /// A version counts as installed only while its InstallLocation folder exists; a key left
    /// behind by an uninstall still gives its definition (name) for messages.
    /// Its settings file is %APPDATA%\Autodesk\Revit\&lt;Name&gt;\Revit.ini; its add-in folders are
    /// %ProgramData%\Autodesk\Revit\Addins\&lt;version&gt; (all users) and
    /// %APPDATA%\Autodesk\Revit\Addins\&lt;version&gt; (current user).
    /// </summary>
    public static class InstalledRevitProductsAnalizer
    {
        public const string RegistryKeyPath = @"SOFTWARE\Autodesk\Revit";

        /// <summary>Every version registered, installed or not. A key without a name is skipped.</summary>
        public static RevitProductDefinitions GetRevitProductDefinitions()
        {
            RevitProductDefinitions result = new RevitProductDefinitions();
            ReadRegistry((definition, installLocation) => result.Add(definition));
            return result;
        }

        /// <summary>The registered versions whose install folder exists.</summary>
        public static RevitProducts GetAllInstalledRevitProducts()
        {
            RevitProducts result = new RevitProducts();
            string settingsRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit");
            ReadRegistry((definition, installLocation) =>
            {
                if (!string.IsNullOrEmpty(installLocation) && Directory.Exists(installLocation))
                {
                    result.Add(new RevitProduct
                    {
                        Definition = definition,
                        RevitIniLocation = Path.Combine(settingsRoot, definition.Name, "Revit.ini")
                    });
                }
            });
            return result;
        }

        /// <summary>The folder from which the host of the given version loads add-in manifests.</summary>
        public static string GetRevitAddInFolder(UserScope scope, string version)
        {
            Environment.SpecialFolder root = scope == UserScope.AllUsers
                ? Environment.SpecialFolder.CommonApplicationData
                : Environment.SpecialFolder.ApplicationData;
            return Path.Combine(Environment.GetFolderPath(root), "Autodesk", "Revit", "Addins", version);
        }

        static void ReadRegistry(Action<RevitProductDefinition, string> found)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (key == null)
                {
                    return;
                }
                foreach (string version in key.GetSubKeyNames())
                {
                    using (RegistryKey versionKey = key.OpenSubKey(version, RegistryKeyPermissionCheck.ReadSubTree))
                    {
                        string name = versionKey == null ? null : versionKey.GetValue("Name", null) as string;
                        if (!string.IsNullOrEmpty(name))
                        {
                            RevitProductDefinition definition = new RevitProductDefinition { Ident = new RevitProductIdent(version), Name = name };
                            found(definition, versionKey.GetValue("InstallLocation", null) as string);
                        }
                    }
                }
            }
        }
    }
}
