/*
 * Shows a Windows Forms dialog that lists the keynotes of a tab-separated file as a tree, narrows
 * it by the search box, and preselects a node whose key is among the given keys. The constructor
 * builds the controls, parses the keys, loads the file found through KeyNoteMain.GetKeyNotesPath
 * and fills the tree once; every later edit of the search text refills it. Load links each keynote
 * to a parent found among earlier lines, and FillTree relies on that order to nest the nodes.
 * After the dialog closes, the caller reads the choice through GetSelectedKeyNote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.KeyNotes
{
    /// <summary>
    /// The keynote dialog: the keynotes of the keynote file as a tree, narrowed by the search text
    /// (parts separated by ';'), with the first of the given keys selected.
    /// </summary>
    public class frmMain : Form
    {
        private readonly TreeView treeKeyNotes = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox textSearch = new TextBox { Dock = DockStyle.Top };
        private readonly Button buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        private readonly Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
        private readonly List<KeyNote> keyNotes;
        private readonly string[] keys;

        public frmMain(string keys, string search, string path)
        {
            Text = "Keynotes";
            Width = 600;
            Height = 500;
            StartPosition = FormStartPosition.CenterScreen;
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOK);
            // The Fill-docked tree is added before the Top and Bottom controls, so WinForms
            // docking gives it only the space those two leave.
            Controls.Add(treeKeyNotes);
            Controls.Add(textSearch);
            Controls.Add(buttons);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;

            this.keys = Split(keys);
            keyNotes = Load(KeyNoteMain.GetKeyNotesPath(path));
            textSearch.Text = search ?? "";
            // The handler is attached after the initial text is set, so that assignment does not
            // trigger a fill; the explicit FillTree call does the first one.
            textSearch.TextChanged += (sender, e) => FillTree();
            FillTree();
        }

        /// <summary>
        /// The keynote of the selected node; null when none is selected.
        /// </summary>
        public KeyNote GetSelectedKeyNote()
        {
            return treeKeyNotes.SelectedNode?.Tag as KeyNote;
        }

        /// <summary>
        /// Lines "key TAB note TAB parent key"; parents come before their children in the file.
        /// </summary>
        private static List<KeyNote> Load(string fileName)
        {
            // With duplicate keys the later line replaces the earlier one in byKey, so children
            // that come after it link to the later keynote.
            Dictionary<string, KeyNote> byKey = new Dictionary<string, KeyNote>();
            List<KeyNote> result = new List<KeyNote>();
            if (!File.Exists(fileName))
                return result;
            foreach (string line in File.ReadAllLines(fileName, Encoding.Default))
            {
                string[] parts = line.Split('\t');
                // Lines with fewer than two tab fields, an empty key, or a key starting with '#'
                // are skipped.
                if (parts.Length < 2 || parts[0].Length == 0 || parts[0].StartsWith("#"))
                    continue;
                // With no third field, or a parent key not yet read, TryGetValue leaves parent
                // null and the keynote becomes a root.
                byKey.TryGetValue(parts.Length > 2 ? parts[2] : "", out KeyNote parent);
                KeyNote keyNote = new KeyNote(parts[0], parts[1], parent);
                byKey[keyNote.Key] = keyNote;
                result.Add(keyNote);
            }
            return result;
        }

        private static string[] Split(string text)
        {
            // For example, " A; ;B ;" gives ["A", "B"], and null or "" gives an empty array.
            return (text ?? "").Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }

        /// <summary>
        /// The keynotes whose key or note holds one of the search parts (all when there are none),
        /// with their parents.
        /// </summary>
        private void FillTree()
        {
            string[] search = Split(textSearch.Text);
            HashSet<KeyNote> shown = new HashSet<KeyNote>();
            // A part matches when it occurs in the key or the note, ignoring case. Any one part is
            // enough, so "pipe;valve" shows notes that hold either word.
            foreach (KeyNote keyNote in keyNotes.Where(k => search.Length == 0 || search.Any(s => k.Key.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0 || k.Note.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0)))
            {
                // Every ancestor of a match is added as well, so a match keeps its whole path to
                // the root.
                for (KeyNote k = keyNote; k != null; k = k.Parent)
                    shown.Add(k);
            }

            treeKeyNotes.BeginUpdate();
            treeKeyNotes.Nodes.Clear();
            Dictionary<KeyNote, TreeNode> nodes = new Dictionary<KeyNote, TreeNode>();
            // Keynotes are visited in file order. A parent always precedes its child and is always
            // in shown, so its node already exists when the child is added.
            foreach (KeyNote keyNote in keyNotes.Where(shown.Contains))
            {
                TreeNode node = new TreeNode(keyNote.Key + " - " + keyNote.Note) { Tag = keyNote };
                nodes[keyNote] = node;
                (keyNote.Parent != null && nodes.ContainsKey(keyNote.Parent) ? nodes[keyNote.Parent].Nodes : treeKeyNotes.Nodes).Add(node);
            }
            treeKeyNotes.ExpandAll();
            treeKeyNotes.EndUpdate();
            // Selection happens after EndUpdate. The match is exact and case-sensitive, and null
            // clears the selection when no shown key is among keys.
            treeKeyNotes.SelectedNode = nodes.Where(n => keys.Contains(n.Key.Key)).Select(n => n.Value).FirstOrDefault();
        }
    }
}
