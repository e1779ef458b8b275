/*
 * Opens the modeless project browser from a Revit command. If a form named "MCategoryBrowserForm"
 * is already open, it returns Succeeded without opening another.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Forms.Moddles;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    /// <summary>
    /// Start categories browser
    /// </summary>
    public class ExternalCommandProjectFamilyBrowser
    {
        public static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // In the free edition, when ITXMenu is off, the review prompt check runs before
            // anything else.
            if (!Applications.StartUp.ITXMenu && Applications.StartUp.Free)
                Applications.StartUp.CheckForReviewShow();
            try
            {
                foreach (var form in System.Windows.Forms.Application.OpenForms)
                {
                    if (((Form)form).Name.Equals("MCategoryBrowserForm"))
                        return Result.Succeeded;
                }
                ModlessProjectBrowserManager projectCategoriesManager = new ModlessProjectBrowserManager(commandData);

                // Core's OnModelessStart and OnModelessEnd are handed to the browser manager as
                // callbacks.
                projectCategoriesManager.ShowModlesProjecBrowser(new Action<string>(Tallenex.Revit.SmartBrowser.Core.Core.OnModelessStart),
                        new Action<string>(Tallenex.Revit.SmartBrowser.Core.Core.OnModelessEnd));
            }
            catch (Exception ex)
            {
                // Any failure while opening is shown after the localized message prefix and
                // reported as Cancelled.
                MessageBox.Show(Localization.GetString("messageProjectFamilyBrowser") + ex.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return Result.Cancelled;
            }
            return Result.Succeeded;
        }
    }
}
