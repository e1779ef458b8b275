/*
 * Loads the user's Revit keyboard shortcut settings as a list of command-to-shortcut entries and
 * looks up the shortcuts for a given command. Init finds the KeyboardShortcuts.xml file for the
 * running Revit version under the roaming application data folder. It wraps the file's text in a
 * RevitShortcuts root element and deserializes it into this type. GetShortcuts then searches the
 * loaded entries. Both methods catch and log their own exceptions, so a failure shows up as a null
 * instance or an empty list.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Serializations.KeyboardShortcuts
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using System;
    using System.IO;
    using System.Linq;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.UI;
    using Tallenex.Revit.LE.Extentions.Utilities;

    public class RevitShortcuts
    {
        public List<ShortcutItem> Shortcuts;

        /// <summary>
        /// This function reads keyboard shortcuts from the KeyboardShortcuts.xml XML file
        /// </summary>
        public static RevitShortcuts Init(Autodesk.Revit.ApplicationServices.Application app)
        {
            // Stays null if the file does not exist or if reading or deserializing throws, so
            // callers must check the result.
            RevitShortcuts rs = null;
            try
            {
                string prod = app.Product.ToString();

                // Find roaming file
                var roamingUser = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var strUserFolder = Path.Combine(roamingUser, @"Autodesk\Revit");
                // The folder is named after app.VersionName, so each Revit version reads its own
                // file.
                var destinationProjectPath = Path.Combine(strUserFolder, app.VersionName);
                var destinationShortcutPath = Path.Combine(destinationProjectPath, "KeyboardShortcuts.xml");

                if (File.Exists(destinationShortcutPath))
                {
                    string str = "";
                    using (StreamReader sr = File.OpenText(destinationShortcutPath))
                    {
                        str = sr.ReadToEnd();
                    }

                    // Wrapping the text in an element named after this class lets it deserialize
                    // as RevitShortcuts.
                    str = "<RevitShortcuts>" + str + "</RevitShortcuts>";

                    rs = Tallenex.Revit.LE.Extentions.Utilities.Serializer.DeserializeXml(str, typeof(RevitShortcuts)) as RevitShortcuts;
                    str = null;
                    System.GC.Collect();
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" Init() ", e);
            }

            return rs;
        }

        /// <summary>
        /// This function gets collection of shortcuts for the given commandId
        /// </summary>
        /// <param name="commandId">Command's id</param>
        public  List<string> GetShortcuts(string commandId)
        {
            List<string> retVal = new List<string>();
            try
            {
                foreach (var item in Shortcuts)
                {
                    if (item.CommandId == commandId)
                    {
                        // A matching entry with no Shortcuts attribute returns an empty list and
                        // ends the search.
                        if (item.Shortcuts == null) return retVal;
                        // Several shortcuts are '#'-separated, so "AB#Ctrl+B" becomes ["AB",
                        // "Ctrl+B"].
                        string[] split = item.Shortcuts.Split('#');
                        retVal = split.ToList();
                        break;
                    }
                }

            }
            catch (Exception e)
            {
                // A null Shortcuts list ends up here, and the method still returns the empty list.
                DebugUtilities.WriteLine(" GetShortcuts(string commandId)  ", e);
            }

            return retVal;
        }
    }
}
