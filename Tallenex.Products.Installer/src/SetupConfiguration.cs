using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.RevitProducts;
using System.Xml.Serialization;
using System.IO;
using Tallenex.Logging;

namespace Tallenex.Products.Installer
{
  /// <summary>
  /// It describes the way of the install.
  /// </summary>
  public class SetupConfiguration
  {

    #region Configuration

    /// <summary>
    /// Product idents for the installation.
    /// </summary>
    public RevitProductIdents RevitProducts;
    /// <summary>
    /// Names of the installed languages two letters names. (According to NativeName of the CultureInfo class)
    /// </summary>
    public List<String> Languages;
    /// <summary>
    /// Name of the file which contains the lient agreement. Null or emmpty value means no licence agreement will be shown to the user.
    /// </summary>
    public string LicenceAgreementFileName;
    /// <summary>
    /// Components which allow similar versions (the first 128 charter of the version must be the same)
    /// </summary>
    public ComponentIds AllowComponentsOfTheSameVersionOnly;
    /// <summary>
    /// Components which allow similar or newer versions (the first 128 charter of the version must be the same or the installed version different in the last part only)
    /// </summary>
    public ComponentIds AllowComponentsOfTheSameOrNewerVersionOnly;
    /// <summary>
    /// Local name of the configuration file. Inicialized by the Load() funcrion not seriazlized!
    /// </summary>
    [XmlIgnore]
    public string LoadedFromFile;

    #endregion Configuration

    #region PathConfiguration

    /// <summary>
    /// Source directory of addins. The setup.exe location contains the bin folder. It case of the addins components this directory will be added.
    /// </summary>
    [XmlIgnore]
    public string FolderSourceAddins = Path.Combine("Files", "Addins");
    /// <summary>
    /// Source directory of the program. The setup.exe location contains the bin folder. It case of the program components this directory will be added.
    /// </summary>
    [XmlIgnore]
    public string FolderSourceProgram = Path.Combine("Files", "Program");
    /// <summary>
    /// Source directory of the library. The setup.exe location contains the bin folder. It case of the library components this directory will be added.
    /// </summary>
    [XmlIgnore]
    public string FolderSourceLibrary = Path.Combine("Files", "Library");
    /// <summary>
    /// Setup folder name. It will be added to the TargetFolderRoots[] for copy setup files purpose.
    /// </summary>
    [XmlIgnore]
    public string FolderTargetSetup = "_Setup";

    /// <summary>
    /// Installer icon file name. It is copied from the setup directory (with the Setup.exe)
    /// </summary>
    [XmlIgnore]
    public string IconFileName = "Tallenex.Products.Installer.ico";
    /// <summary>
    /// Top custom image file in the setup folder.
    /// </summary>
    [XmlIgnore]
    public string CustomInstallTopImageFileName = "InstallTopImage.png";
    /// <summary>
    /// Left custom image file in the setup folder.
    /// </summary>
    [XmlIgnore]
    public string CustomInstallLeftImageFileName = "InstallLeftImage.png";

    #endregion PathConfiguration

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor. Fields marked XmlIgnore are never
    /// read from the file and keep the defaults set here.
    /// </summary>
    public SetupConfiguration()
    {
    }
    /// <summary>
    /// XmlSerializer skips static fields, so this name never comes from the file itself.
    /// </summary>
    [XmlIgnore]
    public static string ConfigFileName = "Tallenex.Products.Installer.cfg";

    /// <summary>
    /// Load the configuration parameters from disk.
    /// </summary>
    /// <returns></returns>
    public static SetupConfiguration Load()
    {
      CommonMemLog.WriteLine(typeof(SetupConfiguration).ToString() + ".Load().");
      // The file is looked up in the folder of the running assembly, not the working directory, so
      // starting setup from another folder still finds it.
      string setupExeFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
      string setupFolder = Path.GetDirectoryName(setupExeFilePath);
      string filePath = Path.Combine(setupFolder, ConfigFileName);
      CommonMemLog.WriteLine(typeof(SetupConfiguration).ToString() + ".Load() loading from file '" + filePath + "'");
      SetupConfiguration result = null;
      try
      {
        XmlSerializer xse = new XmlSerializer(typeof(SetupConfiguration));
        System.IO.FileStream fsw = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        try
        {
          result = xse.Deserialize(fsw) as SetupConfiguration;
          // Set after deserializing because the field is XmlIgnore and would otherwise stay null.
          result.LoadedFromFile = filePath;
          CommonMemLog.WriteLine(typeof(SetupConfiguration).ToString() + ".Load() loaded '" + result + "'");
        }
        catch (Exception ex)
        {
          CommonMemLog.WriteLine(typeof(SetupConfiguration).ToString() + ".Load() error deserializing file.");
          CommonMemLog.WriteLine(ex.ToString());
        }
        finally
        {
          fsw.Close();
        }
      }
      catch (Exception ex)
      {
        CommonMemLog.WriteLine(typeof(SetupConfiguration).ToString() + ".Load() error opening file.");
        CommonMemLog.WriteLine(ex.ToString());
      }
      // Null when the file is missing or is not valid XML for this type. Errors go only to the
      // log, so callers must check for null.
      return result;
    }

    /// <summary>
    /// Convert the configuration to string representation
    /// </summary>
    /// <returns>Configuration text</returns>
    public override string ToString()
    {
      // Only the fields listed here are logged; the icon and image file names are left out.
      return "Configuration(" +
        "RevitProducts = '" + RevitProducts + "'" +
        ",Languages = '" + Languages + "'" +
        ",LicenceAgreementFileName = '" + LicenceAgreementFileName + "'" +
        ",AllowComponentsOfTheSameVersionOnly = '" + AllowComponentsOfTheSameVersionOnly + "'" +
        ",AllowComponentsOfTheSameOrNewerVersionOnly = '" + AllowComponentsOfTheSameOrNewerVersionOnly + "'" +
        ",LoadedFromFile = '" + LoadedFromFile + "'" +
        ",FolderSourceAddins = '" + FolderSourceAddins + "'" +
        ",FolderSourceProgram = '" + FolderSourceProgram + "'" +
        ",FolderSourceLibrary = '" + FolderSourceLibrary + "'" +
        ",FolderTargetSetup = '" + FolderTargetSetup + "'" +
        ")";
    }
  }
}
