/*
 * Serializable data model for a dockable menu. A DocableMenu holds groups. Each group pairs a
 * definition (Name, Text) with a list of items. Each item names an assembly path and a class name,
 * and can carry display text, small and large bitmaps, tooltip text, a long description and an
 * enabled flag. The objects only store values and contain no behaviour.
 */
#region References
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
#endregion

namespace Tallenex.AppApi.Models.Menu
{
    [Serializable()]
    public class DocableMenu
    {
        /// <summary>
        /// Starts as an empty list, so a new menu has no groups rather than null; the setter stores
        /// whatever is passed, including null.
        /// </summary>
        public List<DocableMenuGroup> MenuGroups
        {
            get { return menuGroups; }
            set { menuGroups = value; }
        }
        private List<DocableMenuGroup> menuGroups = new List<DocableMenuGroup>();
    }

    [Serializable()]
    public class DocableMenuGroup
    {
        public MenuGroupDefinition Definition
        {
            get { return definition; }
            set { definition = value; }
        }
        /// <summary>
        /// Each group starts with its own blank definition, whose Name and Text stay null until
        /// set.
        /// </summary>
        private MenuGroupDefinition definition = new MenuGroupDefinition();

        public List<DockableMenuItem> MenuItems
        {
            get { return menuItems; }
            set { menuItems = value; }
        }
        private List<DockableMenuItem> menuItems = new List<DockableMenuItem>();
    }

    [Serializable()]
    public class MenuGroupDefinition
    {
        public string Name;
        public string Text;
        public MenuGroupDefinition() {}
    }

    [Serializable()]
    public class DockableMenuItem
    {
        public string Name;
        public string Text;

        public string AssemblyPath;
        public string ClassName;
        public System.Drawing.Bitmap SmallImage;
        public System.Drawing.Bitmap LargeImage;

        public string ToolTip;
        public string LongDescription;
        public System.Drawing.Bitmap ToolTipImage;

        /// <summary>
        /// Items start enabled unless a caller clears this flag.
        /// </summary>
        public bool Enabled = true;

        public DockableMenuItem() { }

        public DockableMenuItem(string name, string text, string assemblyPath, string className) {
            Name = name;
            Text = text;
            AssemblyPath = assemblyPath;
            ClassName = className;
        }
        /// <summary>
        /// Same as the four-argument constructor, plus LargeImage; in both, SmallImage, ToolTip,
        /// LongDescription and ToolTipImage stay null.
        /// </summary>
        public DockableMenuItem(string name, string text, string assemblyPath, string className, System.Drawing.Bitmap largeImage) {
            Name = name;
            Text = text;
            AssemblyPath = assemblyPath;
            ClassName = className;
            LargeImage = largeImage;
        }
    }
}
