/*
 * Offers keynotes for a set of Revit elements and writes the chosen one back to them. ApplyKeyNote
 * loads the keynote configuration XML from the given folder and matches each element against it.
 * The distinct keys and descriptions it collects are joined with ';' and shown in a selection
 * form. If the user confirms a keynote, its key is written into the named string parameter of each
 * element, which requires the caller to have an open Revit transaction.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using Form = System.Windows.Forms.Form;

namespace Tallenex.Revit.LorroZo.KeyNotes
{
    public class KeyNoteMain
    {
        public static string GetKeyNotesPath(string path)
        {
            string keyNotesPath = System.IO.Path.Combine(path, "Lt_RevitKeynotes_Metric.txt");
            return keyNotesPath;
        }

        public string GetKeyNotesConfigPath(string path)
        {
            string keyNotesConfigPath = System.IO.Path.Combine(path, "KeyNotesConfig.xml");
            return keyNotesConfigPath;
        }

        public void ApplyKeyNote(List<Autodesk.Revit.DB.Element> elements, string parameterName, string path)
        {            
            ConfigXMLLoader loader = new ConfigXMLLoader();
            KeyDataFile configData = loader.LoadXML(GetKeyNotesConfigPath(path));

            // Sets keep each key and description only once across all elements. For example,
            // matches carrying "A;B" and "B;C" contribute A, B and C.
            var knList = new HashSet<string>();
            var descrList = new HashSet<string>();
            foreach (var element in elements)
            {
                var matchKey = KeyMatcher.Match(element, configData);
                if (matchKey != null) //parameter match
                {
                    var kn = matchKey.Key.Split(';');
                    foreach (var k in kn)
                    {
                        knList.Add(k);
                    }

                    // Descriptions are collected only for matches with a non-empty search string.
                    // Keys are collected for every match.
                    if (!string.IsNullOrEmpty(matchKey.SearcString))
                    {
                        var descr = matchKey.SearcString.Split(';');
                        foreach (var d in descr)
                        {
                            descrList.Add(d);
                        }
                    }
                }
            }

            string keyNotesString = "";
            string descrNotesString = "";
            foreach (var key in knList)
            {
                // The separator is added only before the second and later items, so the result has
                // no leading or trailing ';'.
                if (keyNotesString.Length > 0)
                {
                    keyNotesString += ";";
                }
                keyNotesString += key;
            }

            foreach (var d in descrList)
            {
                if (descrNotesString.Length > 0)
                {
                    descrNotesString += ";";
                }
                descrNotesString += d;
            }

            frmMain f = new frmMain(keyNotesString, descrNotesString, path);
            f.ShowDialog();
            // Parameters are written only when the form returns a selected keynote and also closed
            // with OK.
            var kn1 = f.GetSelectedKeyNote();
            if (kn1 != null)
            {
                if (f.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (var el in elements)
                    {
                        var p = el.get_Parameter(parameterName);
                        // Elements whose parameter is missing, not a string, or read-only are
                        // skipped without notice.
                        if (p != null && p.StorageType == StorageType.String && !p.IsReadOnly)
                        {
                            p.Set(kn1.Key);
                        }
                    }
                }
            }
        }
    }
}
