/*
 * Data that MenuCreator turns into a ribbon pulldown: Id is its internal name and Name its shown
 * text. Each Command in Items becomes a push button, and anything else becomes a separator.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// A drop-down button holding commands and separators.
    /// </summary>
    public class DropDownButton : MenuEntry
    {
        public string Id;
        public string Name;
        public Image LargeImage;
        public List<MenuEntry> Items = new List<MenuEntry>();

        public DropDownButton(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
