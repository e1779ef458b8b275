/*
 * Applies a keynote to a set of Revit elements. It matches each element against the XML key config
 * and gathers the matches' keys and search strings, without duplicates, into semicolon-joined
 * strings. It shows a dialog seeded with them, and on OK writes the chosen key into the named
 * string parameter of each element.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;

namespace Tallenex.Revit.LE.Extentions.KeyNotes
{
    public class KeyNoteMain
    {
        public static string GetKeyNotesPath(string path)
        {
            return Path.Combine(path, "Lt_RevitKeynotes_Metric.txt");
        }

        public string GetKeyNotesConfigPath(string path)
        {
            return Path.Combine(path, "KeyNotesConfig.xml");
        }

        public void ApplyKeyNote(List<Element> elements, string parameterName,string  path)
        {
            ConfigXMLLoader KeyLoader = new ConfigXMLLoader();
            KeyDataFile AllKeys = KeyLoader.LoadXML(GetKeyNotesConfigPath(path));

            HashSet<string> KeysInConfig  = new HashSet<string>();
            HashSet<string> SearhInConfig = new HashSet<string>();

            foreach (Element curElem in elements)
            {
                // Gives null when an element matches no config entry, and such elements add
                // nothing.
                KeyData curKeyData = KeyMatcher.Match(curElem, AllKeys);
                if (curKeyData != null)
                {
                    // Keys are split on ';' and collected in sets. For example, "A;B" and "B;C"
                    // leave A, B and C once each, joined with ';' below.
                    foreach (string keyPart in curKeyData.Key.Split(';'))
                        KeysInConfig.Add(keyPart);
                    // An empty or null search string is skipped.
                    if (!string.IsNullOrEmpty (curKeyData.SearcString ))
                    foreach (string keyPart in curKeyData.SearcString.Split(';'))
                        SearhInConfig.Add(keyPart);
                }
            }

            string allKeysString  = "";
            string allSearchString = "";
            
            foreach (string key in KeysInConfig)
            {
                if (allKeysString.Length > 0)
                    allKeysString += ";";
                allKeysString += key;
            }

            foreach (string key in SearhInConfig)
            {
                if (allSearchString.Length > 0)
                    allSearchString += ";";
                allSearchString += key;
            }

            frmMain fr = new frmMain( allKeysString ,allSearchString,path);
            fr.ShowDialog();
            KeyNote selected = fr.GetSelectedKeyNote();
            // Writes only when the dialog returned a selection and was closed with OK.
            if (selected != null && fr.DialogResult == DialogResult.OK)
            {
                foreach (Element curElem in elements)
                {
                    Parameter param = curElem.get_Parameter(parameterName);
                    // Skips elements without the parameter, with a non-string parameter or with a
                    // read-only parameter. Setting the value changes the document, so the caller
                    // must have a transaction open.
                    if (param != null && param.StorageType ==  StorageType.String && !param.IsReadOnly)
                        param.Set(selected.Key);
                }
            }
        }
    }
}
