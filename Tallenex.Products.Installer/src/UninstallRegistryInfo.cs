/*
 * Represents an entry under the machine-wide Windows Uninstall registry key, named by DisplayName.
 * Create fills it from a Package with the current date, Save writes the fields as values under
 * HKEY_LOCAL_MACHINE and creates the key if needed, and Load reads them back, returning null when
 * the key is absent. Version packs major, minor and build into one DWORD, and Load restores all
 * three parts from it.
 */
using System;
using Microsoft.Win32;

namespace Tallenex.Products.Installer
{
  class UninstallRegistryInfo
  {
    public string DisplayName;
    public string DisplayIcon;
    public bool NoModify;
    public bool NoRepair;
    public bool NoRemove;
    public string UninstallString;
    public string ModifyPath;
    public string InstallLocation;
    public int VersionMajor;
    public int VersionMinor;
    public int VersionBuild;
    public string DisplayVersion;
    public string InstallDate;
    public string Publisher;

    public int Version
    {
      // Major takes the top byte, minor the next byte and build the low 16 bits: 2.1.300 gives
      // 2*16777216 + 1*65536 + 300 = 33620268.
      get { return VersionMajor * 0x1000000 + VersionMinor * 0x10000 + VersionBuild; }
      set
      {
        // Reverses the packing: 33620268 gives 2, then 513 % 256 = 1, then 300; the parts
        // round-trip only while minor is below 256 and build below 65536.
        VersionMajor = value / 0x1000000;
        VersionMinor = value / 0x10000 % 0x100;
        VersionBuild = value % 0x10000;
      }
    }

    public static UninstallRegistryInfo Create(Package product, string installLocation, string uninstallString, string modifyPath, string displayIcon)
    {
      UninstallRegistryInfo result = new UninstallRegistryInfo();
      result.DisplayName = product.DisplayName;
      result.DisplayIcon = displayIcon;
      result.NoModify = false;
      result.NoRepair = false;
      result.NoRemove = false;
      result.UninstallString = uninstallString;
      result.ModifyPath = modifyPath;
      result.InstallLocation = installLocation;
      result.VersionMajor = product.Definition.VersionMajor;
      result.VersionMinor = product.VersionMinor;
      result.VersionBuild = product.VersionBuild;
      result.DisplayVersion = product.DisplayVersion;
      // The local date is stored as eight digits: year, month, day.
      result.InstallDate = DateTime.Now.ToString("yyyyMMdd");
      result.Publisher = product.Definition.Owner;
      return result;
    }

    public string RegistryKeyPath
    {
      get 
      {
        // DisplayName is the subkey name, so products with the same display name share one entry.
        return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + DisplayName;
      }
    }

    public void Save()
    {
      string keyPath = RegistryKeyPath;
      // The key is opened for writing first and created only if missing, so existing values are
      // overwritten in place and values not written here are kept.
      RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
      if (key == null)
      {
        key = Registry.LocalMachine.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
      }

      key.SetValue("DisplayName", DisplayName, RegistryValueKind.String);
      key.SetValue("DisplayIcon", DisplayIcon, RegistryValueKind.ExpandString);
      key.SetValue("DisplayVersion", DisplayVersion);
      key.SetValue("NoModify", NoModify ? 1 : 0, RegistryValueKind.DWord);
      key.SetValue("NoRepair", NoRepair ? 1 : 0, RegistryValueKind.DWord);
      key.SetValue("NoRemove", NoRemove ? 1 : 0, RegistryValueKind.DWord);
      key.SetValue("UninstallString", UninstallString, RegistryValueKind.ExpandString);
      key.SetValue("ModifyPath", ModifyPath, RegistryValueKind.ExpandString);
      key.SetValue("InstallLocation", InstallLocation, RegistryValueKind.String);
      key.SetValue("VersionMajor", VersionMajor, RegistryValueKind.DWord);
      key.SetValue("VersionMinor", VersionMinor, RegistryValueKind.DWord);
      // Version holds the packed value; VersionBuild is not stored on its own.
      key.SetValue("Version", Version, RegistryValueKind.DWord);
      key.SetValue("InstallDate", InstallDate, RegistryValueKind.String);
      key.SetValue("Publisher", Publisher, RegistryValueKind.String);
    }

    public static UninstallRegistryInfo Load(string productDisplayName)
    {
      UninstallRegistryInfo result = null;
      // Builds the same path as RegistryKeyPath, from the given name.
      string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productDisplayName;
      RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, RegistryKeyPermissionCheck.ReadSubTree);
      if (key != null)
      {
        result = new UninstallRegistryInfo();
        result.DisplayName = (string)key.GetValue("DisplayName");
        result.DisplayIcon = (string)key.GetValue("DisplayIcon");
        result.DisplayVersion = (string)key.GetValue("DisplayVersion");
        // Missing flags default to 0, i.e. false; only exactly 1 counts as true.
        result.NoModify = 1 == (int)key.GetValue("NoModify", 0);
        result.NoRepair = 1 == (int)key.GetValue("NoRepair", 0);
        result.NoRemove = 1 == (int)key.GetValue("NoRemove", 0);
        result.UninstallString = (string)key.GetValue("UninstallString");
        result.ModifyPath = (string)key.GetValue("ModifyPath");
        result.InstallLocation = (string)key.GetValue("InstallLocation");
        // Setting Version fills VersionMajor, VersionMinor and VersionBuild; the stored
        // VersionMajor and VersionMinor values are not read, and a missing Version gives 0.0.0.
        result.Version = (int)key.GetValue("Version", 0);
        result.InstallDate = (string)key.GetValue("InstallDate");
        result.Publisher = (string)key.GetValue("Publisher");
      }
      return result;
    }
  }
}
