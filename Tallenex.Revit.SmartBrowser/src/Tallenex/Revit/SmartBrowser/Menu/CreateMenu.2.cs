/*
 * Builds the add-in's ribbon panel holding one drop-down button, fills it with localized commands
 * and registers the panel with Revit.
 */
using System.Text;

using Tallenex.Revit.Menu;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.Menu
{
    class CreateMenu
    {
        public static void Create(UIControlledApplication application)
        {
            // Every command points at this assembly's path, so Revit loads the command classes
            // from this same dll.
            string dllPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The panel and its drop-down both take the current component's id and display name.
            Panel panel = new Tallenex.Revit.Menu.Panel(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);

            DropDownButton mainMenu = new DropDownButton(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);
            CurrentComponent.SetBitmapForMainButton(mainMenu);

            panel.Items.Add(mainMenu);

            //MainMenu...
            mainMenu.Items.Add(new Tallenex.Revit.Menu.Command(typeof(Tallenex.Revit.SmartBrowser.Commands.CommandFamilyBrowser).FullName, Tallenex.Mui.Localization.GetString("miFamilyBrowser"), dllPath, typeof(Tallenex.Revit.SmartBrowser.Commands.CommandFamilyBrowser).FullName, null));
            mainMenu.Items.Add(new Tallenex.Revit.Menu.Command(typeof(Tallenex.Revit.SmartBrowser.Commands.CommandInternalSmartBrowser).FullName, Tallenex.Mui.Localization.GetString("miInternalFamilyBrowser"), dllPath, typeof(Tallenex.Revit.SmartBrowser.Commands.CommandInternalSmartBrowser).FullName, null));
            mainMenu.Items.Add(new Tallenex.Revit.Menu.Command(typeof(Tallenex.Revit.SmartBrowser.Commands.CommandCreateXMLDataFileForFamily).FullName, Tallenex.Mui.Localization.GetString("miCreateXmlDataFile"), dllPath, typeof(Tallenex.Revit.SmartBrowser.Commands.CommandCreateXMLDataFileForFamily).FullName, null));
            mainMenu.Items.Add(new Tallenex.Revit.Menu.Command(typeof(Tallenex.Revit.SmartBrowser.Commands.CommandPurgeFamily).FullName, Tallenex.Mui.Localization.GetString("miPurgeFamily"), dllPath, typeof(Tallenex.Revit.SmartBrowser.Commands.CommandPurgeFamily).FullName, null));
            // Separates the four tool commands from Help and About.
            mainMenu.Items.Add(new Tallenex.Revit.Menu.Separator());
            
            mainMenu.Items.Add(new Tallenex.Revit.Menu.Command(typeof(Tallenex.Revit.SmartBrowser.Commands.EHelpWeb).FullName, Tallenex.Mui.Localization.GetString("miHelp"), dllPath, typeof(Tallenex.Revit.SmartBrowser.Commands.EHelpWeb).FullName, Tallenex.Revit.SmartBrowser.Properties.Resources.icon_16x16_help));
            mainMenu.Items.Add(new Tallenex.Revit.Menu.Command(typeof(Tallenex.Revit.SmartBrowser.Commands.About).FullName, Tallenex.Mui.Localization.GetString("miAbout"), dllPath, typeof(Tallenex.Revit.SmartBrowser.Commands.About).FullName, Tallenex.Revit.SmartBrowser.Properties.Resources.icon_16x16_about));

            // Registration comes last, after every item has been added to the panel and the
            // drop-down.
            MenuCreator.Create(application, panel);
        }
    }

}
