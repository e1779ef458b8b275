/*
 * Describes a deployable package: a PackageDefinition with minor and build numbers, an optional
 * Title, Parameters and its Components, read by XmlSerializer from a Package.dtx file. The static
 * Load methods find that file relative to the calling assembly; on any failure they log to
 * CommonMemLog and return null, and on success they set LoadedFromFile. SaveToRegistry writes the
 * package and each component under a key in HKEY_LOCAL_MACHINE. InstalledPackageAnalizer builds
 * the same fields and folder layout from a Package when it has no stored entry.
 */
using System;
using System.IO;
using System.Reflection;

using System.Xml.Serialization;

using Microsoft.Win32;
using System.Linq;

using Tallenex.Logging;

namespace Tallenex.Products
{
    public class Package 
    {
        /// <summary>
        /// Serialized as a child element, not an attribute; every display property, RegistryKeyPath
        /// and SaveToRegistry read it, so it must be set.
        /// </summary>
        public PackageDefinition Definition;
        [XmlAttribute]
        public string Title;
        [XmlAttribute]
        public int VersionMinor;
        [XmlAttribute]
        public int VersionBuild;

        public Parameters Parameters = new Parameters();

        public Components Components = new Components();

        // Helper properties

        [XmlIgnore]
        public string LoadedFromFile;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor.
        /// </summary>
        [System.ObsoleteAttribute("This contructor used for Xml deserialization only.")]
        public Package()
        { 
        }

        public Package(PackageDefinition definition, int versionMinor, int versionBuild)
        {
            this.Definition = definition;
            this.VersionMinor = versionMinor;
            this.VersionBuild = versionBuild;
        }

        public string DisplayName
        {
            get
            {
                // A null, empty or whitespace Title falls back to Definition.Name; either way "
                // 20" and the major version follow, so Name "Suite" with VersionMajor 22 gives
                // "Suite 2022".
                if (this.Title != null && this.Title.Trim() != "")
                {
                    return this.Title + " 20" + this.Definition.VersionMajor.ToString();
                }
                return this.Definition.Name + " 20" + this.Definition.VersionMajor.ToString();
            }
        }

        // Example: "2009.1 (Build: 20109123)"

        public string DisplayVersion
        {
            get
            {
                // The build is zero-padded to five digits and never truncated, so VersionBuild 7
                // gives "20100007" and 123456 gives "201123456".
                return "20" + this.Definition.VersionMajor.ToString() + "." + this.VersionMinor.ToString() + " (Build: 201" + this.VersionBuild.ToString().PadLeft(5, '0') + ")";
            }
        }

        // Example: "2009"

        public string VersionMajorFull
        {
            get
            {
                return "20" + this.Definition.VersionMajor.ToString();
            }
        }

        public static string FileName
        {
            get
            {
                return "Package.dtx";
            }
        }

        // Load this Software from dtx-file specified by foldername. The foldername parameter used as relative path from current assembly location.
        public static Package LoadFromFolder(string folderName)
        {
            CommonMemLog.WriteLine(typeof(Package).ToString() + ".Load().");
            // GetCallingAssembly is evaluated here, so the path is relative to the caller of
            // LoadFromFolder. A rooted folderName replaces the assembly folder entirely, because
            // Path.Combine discards earlier parts when a later one is rooted.
            String currentAssemblyLocation = Assembly.GetCallingAssembly().Location;
            String currentAssemblyDir = Path.GetDirectoryName(currentAssemblyLocation);
            String resourceDir = Path.Combine(currentAssemblyDir, folderName);
            String fileName = Path.Combine(resourceDir, Package.FileName); // FileName = Package.dtx
            return Package.Load(fileName);
        }

        // Load this Software from default dtx-file. Used for loading default settings to current application folder
        public static Package Load()
        {
            // The assembly that called Load() decides the folder, since the assembly is resolved
            // in this method.
            String currentAssemblyLocation = Assembly.GetCallingAssembly().Location;
            String currentAssemblyDir = Path.GetDirectoryName(currentAssemblyLocation);
            String fileName = Path.Combine(currentAssemblyDir, Package.FileName);
            Package s = Load(fileName);
            // Null covers both a missing file and one that failed to deserialize, and either
            // triggers the parent-folder attempt; if both fail the result is null and both errors
            // are logged.
            if (s == null)
            {
                // Maybe we are on debug mode? If we are on debug mode, then we want develeper to have reasyl to
                // deploy application in debug mode where the solution file(s) are in specific folder.
                // That means, in debug mode, default settings file is not in current application dir, instead,
                // it is in one library directory up from application directory. Example: ...\Bin\AppCmd\AppCmd.exe goes to ...\Bin\Package.dtx
                String parentDir = Path.GetDirectoryName(currentAssemblyDir);
                String debugVersionDefaultSolutionFileName = Path.Combine(parentDir, Package.FileName);
                s = Load(debugVersionDefaultSolutionFileName);
            }
            return s;
        }

        // Load this Software from file
        public static Package Load(String filename)
        {
            CommonMemLog.WriteLine(typeof(Package).ToString() + ".Load('" + filename + "').");
            // Stays null on any failure, so callers must check the result.
            Package s = null;
            try
            {
                XmlSerializer x = new XmlSerializer(typeof(Package));
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // If Deserialize yields null, the next line throws and the inner catch
                        // logs it as a deserialization error, so null is returned.
                        s = x.Deserialize(fs) as Package;
                        s.LoadedFromFile = filename;
                        CommonMemLog.WriteLine(typeof(Package).ToString() + ".Load() loaded '" + s + "'");
                    }
                    catch (Exception ex)
                    {
                        CommonMemLog.WriteLine(typeof(Package).ToString() + ".Load() error deserializing file.");
                        CommonMemLog.WriteLine(ex.ToString());
                    }

                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // Reached when the serializer cannot be built or the file cannot be opened, such
                // as a missing file; this is the null result that Load() relies on to try its
                // fallback.
                CommonMemLog.WriteLine(typeof(Package).ToString() + ".Load() error opening file.");
                CommonMemLog.WriteLine(ex.ToString());
            }
            return s;
        }

        public string RegistryKeyPath
        {
            get
            {
                // Joins RegistryInformation.InstallerKeyPath and the definition Id with a
                // backslash, giving each package Id its own subkey.
                return RegistryInformation.InstallerKeyPath + "\\" + this.Definition.Id;
            }
        }

        /// <summary>
        /// Opens or creates the package key under HKEY_LOCAL_MACHINE and overwrites its values,
        /// which needs write access there. Values and component subkeys written by an earlier call
        /// but not written now are left in place.
        /// </summary>
        public void SaveToRegistry(string language, string programLocation, string libraryLocation, string uninstallString, string modifyPath)
        {
            string registryKeyPath = this.RegistryKeyPath;
            // OpenSubKey returns null when the key does not exist, and only that case goes to
            // CreateSubKey.
            RegistryKey rm = Registry.LocalMachine.OpenSubKey(registryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (rm == null)
            {
                rm = Registry.LocalMachine.CreateSubKey(registryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            rm.SetValue("DisplayName", this.DisplayName);
            rm.SetValue("DisplayVersion", this.DisplayVersion);
            rm.SetValue("Id", this.Definition.Id);
            rm.SetValue("Owner", this.Definition.Owner);
            rm.SetValue("Solution", this.Definition.Solution);
            rm.SetValue("Name", this.Definition.Name);
            // RegistryKey.SetValue rejects null, so a missing Title is stored as an empty string.
            // The other string values, such as language or Definition.Owner, have no such guard
            // and must not be null.
            rm.SetValue("Title", (this.Title != null ? this.Title : ""));
            // Integer values are stored as DWORD values by SetValue's default kind inference.
            rm.SetValue("VersionMajor", this.Definition.VersionMajor);
            rm.SetValue("VersionMinor", this.VersionMinor);
            rm.SetValue("VersionBuild", this.VersionBuild);
            rm.SetValue("Language", language);
            rm.SetValue("ProgramLocation", programLocation);
            rm.SetValue("LibraryLocation", libraryLocation);
            // ExpandString lets environment variable references in these two paths be expanded
            // when they are read.
            rm.SetValue("UninstallString", uninstallString, RegistryValueKind.ExpandString);
            rm.SetValue("ModifyPath", modifyPath, RegistryValueKind.ExpandString);
            // Stored as eight digits, year then month then day, in local time.
            rm.SetValue("InstallDate", DateTime.Now.ToString("yyyyMMdd"), RegistryValueKind.String);

            foreach (Component c in this.Components)
            {
                // CreateSubKey also opens an existing subkey, so repeated saves update the same
                // key named by the component's definition Id.
                var softwareRegistryKey = rm.CreateSubKey(c.Definition.Id);

                softwareRegistryKey.SetValue("DisplayName", c.DisplayName);
                softwareRegistryKey.SetValue("DisplayVersion", c.DisplayVersion);
                softwareRegistryKey.SetValue("Id", c.Definition.Id);
                softwareRegistryKey.SetValue("Name", c.Definition.Name);
                softwareRegistryKey.SetValue("Title", (c.Title != null ? c.Title : ""));
                softwareRegistryKey.SetValue("VersionMajor", c.Definition.VersionMajor);
                softwareRegistryKey.SetValue("VersionMinor", c.VersionMinor);
                softwareRegistryKey.SetValue("VersionBuild", c.VersionBuild);
                // Component folders are the given folders plus the component's DisplayName, the
                // same layout InstalledPackageAnalizer derives.
                softwareRegistryKey.SetValue("ProgramLocation", Path.Combine(programLocation, c.DisplayName));
                softwareRegistryKey.SetValue("LibraryLocation", Path.Combine(libraryLocation, c.DisplayName));
            }
        }

        public override string ToString()
        {
            // Definition, Components and Parameters print through their own ToString overrides, so
            // one call dumps the whole package tree.
            return GetType().Name + "(Definition = '" + this.Definition + "', Title = '" + this.Title + "', VersionMinor = '" + this.VersionMinor + "', VersionBuild = '" + this.VersionBuild + "', Components = '" + this.Components + "', Parameters = '" + this.Parameters + "')";
        }
    }
}
