/*
 * Checks that the installed product's package and component information can be read, telling the
 * user to reinstall when it cannot; the single static Check turns any failure into a false result.
 */
using System;
using Autodesk.Revit.UI;
using System.Security.Permissions;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Tallenex.Gui.Forms;
using Tallenex.Products;
using Tallenex.Revit.Menu;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.SmartBrowser.Applications;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.Properties;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Autodesk.Revit.UI.Selection;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Forms;
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.Core;

namespace Tallenex.Revit.SmartBrowser
{
    class CheckCurrentPackageAndSoftware
    {
        /// <summary>
        /// Returns true when all four package and component ids can be read. Any exception while
        /// reading them shows the reinstall message and the exception, and returns false.
        /// </summary>
        public static bool Check()
        {
            try
            {
                // The four ids are read only so that any failure surfaces here as an exception;
                // the values themselves are never used afterwards.
                var ModuleData = CurrentPackage.Package.Definition.Id;
                var PackageId = CurrentPackage.InstalledPackage.Id;
                var ComponentId = CurrentComponent.Component.Definition.Id;
                var InstalledComponent = CurrentComponent.InstalledComponent.Id;
                return true;
            }
            catch (Exception ex)
            {
                // The modal reinstall hint is shown first, so the exception details appear only
                // after the user closes it.
                System.Windows.Forms.MessageBox.Show("Unable to load product information." + Environment.NewLine + "Please try to reinstall this product.");
                Tallenex.Gui.Forms.ExceptionHandler.Show(ex);
                return false;
            }
        }
    }
}
