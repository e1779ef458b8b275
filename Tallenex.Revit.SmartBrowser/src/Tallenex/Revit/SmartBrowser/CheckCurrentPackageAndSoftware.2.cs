/*
 * Checks that product information can be read. Check reads the package and component ids and
 * returns true; if any of them throws, it shows a reinstall message and the exception and returns
 * false.
 */
using Tallenex.Gui.Forms;
using System;
using System.Windows.Forms;


namespace Tallenex.Revit.SmartBrowser
{
    class CheckCurrentPackageAndSoftware
    {
        public static bool Check()
        {
            try
            {
                var packageId = CurrentPackage.Package.Definition.Id;
                var installedPackageId = CurrentPackage.InstalledPackage.Id;

                var componentId = CurrentComponent.Component.Definition.Id;
                var installedComponentId = CurrentComponent.InstalledComponent.Id;

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(@"Unable to load product information." + Environment.NewLine + @"Please try to reinstall this product.");
                ExceptionHandler.Show(e);
                return false;
            }
        }
    }
}
