using System.Linq;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// Makes the ribbon items of a Panel through the host's API.
    /// </summary>
    public static class MenuCreator
    {
        /// <summary>
        /// Puts the panel on the host's add-ins tab.
        /// </summary>
        public static void Create(UIControlledApplication application, Panel panel)
        {
            Create(application, panel, null, null);
        }

        /// <summary>
        /// Puts the panel on the component's tab, else on the package's tab, else on the add-ins
        /// tab. A tab or panel of that name that exists already is reused.
        /// </summary>
        public static void Create(UIControlledApplication application, Panel panel, string packageTabName, string componentTabName)
        {
            string tabName = string.IsNullOrEmpty(componentTabName) ? packageTabName : componentTabName;
            RibbonPanel ribbonPanel;
            if (string.IsNullOrEmpty(tabName))
            {
                ribbonPanel = application.GetRibbonPanels().FirstOrDefault(p => p.Name == panel.Name) ?? application.CreateRibbonPanel(panel.Name);
            }
            else
            {
                try
                {
                    application.CreateRibbonTab(tabName);
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                    // the tab exists already
                }
                ribbonPanel = application.GetRibbonPanels(tabName).FirstOrDefault(p => p.Name == panel.Name) ?? application.CreateRibbonPanel(tabName, panel.Name);
            }

            foreach (MenuEntry entry in panel.Items)
            {
                if (entry is DropDownButton dropDown)
                {
                    PulldownButton pulldown = (PulldownButton)ribbonPanel.AddItem(new PulldownButtonData(dropDown.Id, dropDown.Name) { LargeImage = dropDown.LargeImage });
                    foreach (MenuEntry item in dropDown.Items)
                    {
                        if (item is Command command)
                            pulldown.AddPushButton(ButtonData(command));
                        else
                            pulldown.AddSeparator();
                    }
                }
                else if (entry is Command command)
                {
                    ribbonPanel.AddItem(ButtonData(command));
                }
                else
                {
                    ribbonPanel.AddSeparator();
                }
            }
        }

        private static PushButtonData ButtonData(Command command)
        {
            return new PushButtonData(command.Name, command.Text, command.AssemblyPath, command.ClassName) { Image = command.Image, LargeImage = command.Image };
        }
    }
}
