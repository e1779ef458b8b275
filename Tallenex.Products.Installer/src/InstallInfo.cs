using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Tallenex.RevitProducts;
using Tallenex.Logging;

namespace Tallenex.Products.Installer
{
  /// <summary>
  /// Record of what an install wrote. It is saved beside the installed files and read back so
  /// uninstall can remove them.
  /// </summary>
  public class InstallInfo
  {
    /// <summary>
    /// List of the root folders in which the installation works. It is the target folders given in the ComponetDefinitions.InstallFiles and ComponetDefinitions.InstallFilesListed properties.
    /// </summary>
    public List<String> UsedRootFolders = new List<string>();
    /// <summary>
    /// List of the files which the setup program has been written out. Containing the full paths of the files.
    /// </summary>
    public List<String> CopiedFiles = new List<string>();
    /// <summary>
    /// List of the installation root registry paths used. It is the target root key given in the ComponetDefinitions.RegistryCommands and ComponenDefinitions.RegistryCommandStrings properties.
    /// </summary>
    public List<String> UsedRootRegistryKeys = new List<string>();
    /// <summary>
    /// List of the novi added keys or subkeys.
    /// </summary>
    public List<String> AddedRegistryKeys = new List<string>();
    /// <summary>
    /// List of the added user interface library element names, which need to be removed at the uninstall.
    /// </summary>
    public List<String> AddedLibraryNames = new List<string>();
    /// <summary>
    /// List of the products the library has been replaced to.
    /// </summary>
    public RevitProductIdents InstalledToRevitProducts = new RevitProductIdents();

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor.
    /// </summary>
    public InstallInfo()
    {
    }

    private static string FileName
    {
      get { return "Tallenex.Products.Installer.InstallInfo.xml"; }
    }

    /// <summary>
    /// The record's own path is added before serializing, so the saved list includes this file and
    /// it is removed with the others. Each call adds the path again. Returns false only when
    /// serialization fails; a file that cannot be created is only logged, and the method still
    /// returns true.
    /// </summary>
    public bool Save(string folderPath)
    {
      string filePath = Path.Combine(folderPath, FileName);
      CopiedFiles.Add(filePath);
      try
      {
        XmlSerializer xse = new XmlSerializer(typeof(InstallInfo));
        System.IO.FileStream fsw = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
        try
        {
          xse.Serialize(fsw, this);
        }
        catch (Exception ex)
        {
          CommonMemLog.WriteLine(typeof(InstallInfo).ToString() + ".Save() error serializing file.");
          CommonMemLog.WriteLine(ex.ToString());
          return false;
        }
        finally
        {
          fsw.Close();
        }
      }
      catch (Exception ex)
      {
        CommonMemLog.WriteLine(typeof(InstallInfo).ToString() + ".Save() error creating file.");
        CommonMemLog.WriteLine(ex.ToString());
      }
      return true;
    }

    /// <summary>
    /// Returns null when the file is missing or cannot be read. The cause goes only to the log.
    /// </summary>
    public static InstallInfo Load(string folderPath)
    {
      string filePath = Path.Combine(folderPath, FileName);
      InstallInfo result = null;
      try
      {
        XmlSerializer xse = new XmlSerializer(typeof(InstallInfo));
        System.IO.FileStream fsw = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        try
        {
          result = xse.Deserialize(fsw) as InstallInfo;
        }
        catch (Exception ex)
        {
          CommonMemLog.WriteLine(typeof(InstallInfo).ToString() + ".Load() error deserializing file.");
          CommonMemLog.WriteLine(ex.ToString());
        }
        finally
        {
          fsw.Close();
        }
      }
      catch (Exception ex)
      {
        CommonMemLog.WriteLine(typeof(InstallInfo).ToString() + ".Load() error opening file.");
        CommonMemLog.WriteLine(ex.ToString());
      }

      return result;
    }
  }
}
