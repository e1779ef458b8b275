/*
 * Makes sure a settings file exists and points at an existing folder, then launches a separate
 * executable and returns at once. Settings are read from an XML file under the product's
 * application data location. They are replaced by defaults, built from the application data folder
 * and saved back, when they cannot be read, have an empty path, or name a folder that no longer
 * exists. The executable is found beside this assembly and receives the installed language and the
 * component display name.
 */
using System;
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandFamilyBrowser
    {
        public Autodesk.Revit.UI.Result AGAExecute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // A blank instance is created first so its runtime type can be passed to the XML
            // deserializer.
            var Settings = new Forms.DataLoadConfigurationFields();
            try
            {
                Settings = (Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(Settings.GetType(), "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
            }
            catch 
            { 
                // Any read or parse failure is treated the same as having no saved settings.
                Settings = null; 
            }

            string Folder = string.Empty;
            // True when settings are missing, have an empty Path, or have a Path whose directory
            // does not exist; a saved path to a deleted folder therefore resets to the default
            // folder.
            if (((Settings == null) || (Settings != null && string.IsNullOrEmpty(Settings.Path))) || ((Settings != null && !string.IsNullOrEmpty(Settings.Path) && !System.IO.Directory.Exists(Settings.Path))))
            {
                Folder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                Settings = new Forms.DataLoadConfigurationFields(Folder);
                Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXml(Settings, "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
            }
            else
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.Path) && !System.IO.Directory.Exists(Settings.Path))
                    {
                        Folder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                        Settings = new Forms.DataLoadConfigurationFields(Folder);
                        Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXml(Settings, "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                    }
                }
                catch
                {
                    // Any failure while checking the path also falls back to the default folder
                    // and overwrites the saved file.
                    Folder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                    Settings = new Forms.DataLoadConfigurationFields(Folder);
                    Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXml(Settings, "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                }
            }

            System.Diagnostics.Process Process = new System.Diagnostics.Process();
            string Location = this.GetType().Assembly.Location;
            // The executable must sit beside this assembly, e.g. "...\Tallenex.Revit.SmartBrowser.dll"
            // becomes "...\Tallenex.Revit.SmartBrowserExternal.exe".
            Location = Location.Replace("Tallenex.Revit.SmartBrowser.dll", "Tallenex.Revit.SmartBrowserExternal.exe");
            Process.StartInfo.FileName = Location;
            Process.StartInfo.CreateNoWindow = true;
            // The display name is wrapped in double quotes so spaces stay in one argument;
            // language en and name Smart Browser give: en "Smart Browser". Touching CurrentPackage
            // here runs its static constructor, which can throw.
            Process.StartInfo.Arguments = CurrentPackage.InstalledPackage.Language + " \"" + CurrentComponent.Component.DisplayName + "\"";
            Process.Start();

            // Succeeded is returned without waiting for the launched process; if Start throws, the
            // exception propagates instead.
            return Autodesk.Revit.UI.Result.Succeeded;
        }

    }
}
