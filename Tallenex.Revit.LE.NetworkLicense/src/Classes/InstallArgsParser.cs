using System.Collections.Generic;
using System.IO;
using Tallenex.Products;

namespace Tallenex.Revit.LE.NetworkLicense.Classes
{
    /// <summary>
    /// The arguments the package was installed with, which the installer keeps one a line in
    /// "Ac.Products.Installer.Arguments.txt" in the program folder: "/Key" followed by its value
    /// (a key with no value before the next key has an empty one).
    /// </summary>
    public class InstallArgsParser
    {
        public const string ArgumentsFileName = "Ac.Products.Installer.Arguments.txt";

        public List<Parameter> Parameters { get; private set; }

        public InstallArgsParser(InstalledPackageBase installedPackage)
        {
            string file = installedPackage == null || string.IsNullOrEmpty(installedPackage.ProgramLocation) ? null : Path.Combine(installedPackage.ProgramLocation, ArgumentsFileName);
            if (file == null || !File.Exists(file))
                return;
            Parameters = new List<Parameter>();
            Parameter current = null;
            foreach (string line in File.ReadAllLines(file))
            {
                string argument = line.Trim();
                if (argument.StartsWith("/"))
                {
                    current = new Parameter(argument.Substring(1), string.Empty);
                    Parameters.Add(current);
                }
                else if (current != null && current.Value.Length == 0)
                {
                    current.Value = argument;
                }
            }
        }
    }
}
