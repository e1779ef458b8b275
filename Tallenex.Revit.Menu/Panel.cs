using System.Collections.Generic;

namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// A ribbon panel to be made by MenuCreator, with its entries in order.
    /// </summary>
    public class Panel
    {
        public string Id;
        public string Name;
        public List<MenuEntry> Items = new List<MenuEntry>();

        public Panel(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
