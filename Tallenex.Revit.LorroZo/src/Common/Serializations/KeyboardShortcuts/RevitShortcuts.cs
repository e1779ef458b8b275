/*
 * Loads the keyboard shortcut file for the running Revit version from the user's application-data
 * folder, and looks up the shortcuts bound to a command. Init reads the whole file and wraps it in
 * a RevitShortcuts element so the XML deserializer can map it onto this class. It returns null
 * when the file is missing or when any step throws. GetShortcuts then scans the deserialized
 * Shortcuts list for the first item whose CommandId matches and splits that item's shortcut string
 * on '#'.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Common.Serializations.KeyboardShortcuts
{
    public class RevitShortcuts
    {
        public List<ShortcutItem> Shortcuts;
        public RevitShortcuts()
        {

        }

        /// <summary>
        /// Inicjalizacja i zwrócenie instancji z gdanego pliku xml
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static RevitShortcuts Init(Autodesk.Revit.ApplicationServices.Application app)
        {
            RevitShortcuts obj = null;
            try
            {
                string version_name = app.Product;

                string uiFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                uiFilePath = Path.Combine(uiFilePath, @"Autodesk\Revit");
                // The folder is named after VersionName, so each installed Revit version reads its
                // own shortcut file.
                uiFilePath = Path.Combine(uiFilePath, app.VersionName);
                uiFilePath = Path.Combine(uiFilePath, "KeyboardShortcuts.xml");
                if (File.Exists(uiFilePath))
                {
                    string header = "";
                    using (StreamReader sr = File.OpenText(uiFilePath))
                    {
                        header = sr.ReadToEnd();
                    }
                    // Wrapping the text gives a root element whose name matches the type handed to
                    // the deserializer.
                    header = @"<RevitShortcuts>" + header + @"</RevitShortcuts>";
                    obj = (Tallenex.Revit.LorroZo.Utilities.Serializer.DeserializeXml(header, typeof(RevitShortcuts)) as RevitShortcuts);

                    // The large file text is released and a collection is forced so its memory is
                    // reclaimed.
                    header = null;
                    GC.Collect();
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" Init() ", e);
            }
            return obj;
        }

        /// <summary>
        /// Ma zwrócić wszystkie skrótu przypisane do danego polecenia
        /// </summary>
        /// <param name="commandId"></param>
        /// <returns></returns>
        public List<string> GetShortcuts(string commandId)
        {
            List<string> obj = new List<string>();
            try
            {
                // If Shortcuts is null the loop throws, and the catch logs it, so the caller gets
                // an empty list.
                foreach (var item in this.Shortcuts)
                {
                    if (item.CommandId == (commandId))
                    {
                        // A matching command with no shortcut string gives an empty list.
                        if (item.Shortcuts == null)
                        {
                            return obj;
                        }
                        // For example, "A#B" gives two entries; only the first item with a
                        // matching CommandId is used.
                        string[] shortcuts = item.Shortcuts.Split('#');

                        obj = shortcuts.ToList();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetShortcuts(string commandId)  ", e);
            }
            return obj;
        }
    }
}
