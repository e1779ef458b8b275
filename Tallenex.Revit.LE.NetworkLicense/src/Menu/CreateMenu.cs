/*
 * Builds this add-in's ribbon panel: one drop-down button whose id and label come from the current
 * component, with commands and separators added in display order. Two local flags choose which
 * items appear. With the values set here the release-time, get, release and check-for-free-license
 * commands are added, the help command is left out, and About is always added last. The finished
 * panel goes to MenuCreator.Create together with ribbon tab names read from the package and
 * component parameters.
 */
using System.Linq;
using System.Text;
using Tallenex.Revit.Menu;
using Tallenex.Revit.LE.NetworkLicense;
using System.Reflection;
using Tallenex.Revit.LE.NetworkLicense.Commands;

namespace Tallenex.Revit.LE.NetworkLicense.Menu
{
   public class CreateMenu
    {
       public static void Create(Autodesk.Revit.UI.UIControlledApplication application)
       {


           // Every command item points at this assembly's path and its class's full name, so Revit
           // loads each command class from this same assembly.
           string commandFilePath = Assembly.GetExecutingAssembly().Location;

           // should network licence class be run in background, so it checks in idling mode
           bool UseIdlingLicenceChecking = false;

           // When true the help item is left out; when false it is added just before About.
           bool DeployIfLicenceNotFound = true;


           // main tool panel
           Panel toolsPanel = new Panel(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);

           // main button
           DropDownButton mainButton = new DropDownButton(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);
           // set main button bitmap from installed data
           CurrentComponent.SetBitmapForMainButton(mainButton);

           // add to panel
           toolsPanel.Items.Add(mainButton);


           // add buttons to drop down button

           mainButton.Items.Add(new Command(typeof(CommandLicenseFileLocation).FullName, Tallenex.Mui.Localization.GetString("CommandLicenseFileLocation"), commandFilePath, typeof(CommandLicenseFileLocation).FullName, null));

           // Separates the file-location command from the manual license commands that follow.
           mainButton.Items.Add(new Separator());

           // The manual license commands are added only when idle checking is off, so the two ways
           // of managing the license are not offered together.
           if (!UseIdlingLicenceChecking)
           {
               mainButton.Items.Add(new Command(typeof(CommandLicenseReleaseTime).FullName, Tallenex.Mui.Localization.GetString("CommandLicenseReleaseTime"), commandFilePath, typeof(CommandLicenseReleaseTime).FullName, null));

               mainButton.Items.Add(new Separator());

               mainButton.Items.Add(new Command(typeof(CommandGetLicense).FullName, Tallenex.Mui.Localization.GetString("CommandGetLicense"), commandFilePath, typeof(CommandGetLicense).FullName, null));

               mainButton.Items.Add(new Command(typeof(CommandReleaseLicense).FullName, Tallenex.Mui.Localization.GetString("CommandReleaseLicense"), commandFilePath, typeof(CommandReleaseLicense).FullName, null));

               mainButton.Items.Add(new Command(typeof(CommandCheckForFreeLicense).FullName, Tallenex.Mui.Localization.GetString("CommandCheckForFreeLicense"), commandFilePath, typeof(CommandCheckForFreeLicense).FullName, null));

               // The closing separator sits inside the block, so with the block skipped the
               // file-location separator is followed directly by About or help.
               mainButton.Items.Add(new Separator());
           }

           if (!DeployIfLicenceNotFound)
           {
               mainButton.Items.Add(new Command(typeof(EHelpWeb).FullName, Tallenex.Mui.Localization.GetString("CommandEHelp"), commandFilePath, typeof(EHelpWeb).FullName, Tallenex.Revit.LE.NetworkLicense.Properties.Resources.icon_16x16_help));
           }

           // About is added no matter how either flag is set.
           mainButton.Items.Add(new Command(typeof(About).FullName, Tallenex.Mui.Localization.GetString("CommandAbout"), commandFilePath, typeof(About).FullName, Tallenex.Revit.LE.NetworkLicense.Properties.Resources.icon_16x16_about));


           // The tab name from the package parameters and the one from the component parameters
           // are both handed over.
           MenuCreator.Create(application, toolsPanel, CurrentPackage.Package.Parameters.GetValue("RibbonTabName"),CurrentComponent.Component.Parameters.GetValue("RibbonTabName"));
       }
    }
}
