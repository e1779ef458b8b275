/*
 * Holds one keynote: a key, its note text and a parent keynote, so entries can link upward through
 * Parent.
 */
namespace Tallenex.Revit.LE.Extentions.KeyNotes
{
    public class KeyNote
    {
        public string Key;
        public string Note;
        public KeyNote Parent;

        public KeyNote(string key, string note, KeyNote parent)
        {
            this.Key = key;
            this.Note = note;
            this.Parent = parent;
        }
    }  
}
