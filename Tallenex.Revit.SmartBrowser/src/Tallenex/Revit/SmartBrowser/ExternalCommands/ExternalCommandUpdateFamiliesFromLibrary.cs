/*
 * Opens the family load-and-search form in reload mode as a modeless window, or brings an already
 * open one to the front. AGAExecute only creates the form and subscribes to Revit's Idling event.
 * The handler shows the form on its first idle pass and keeps its hWnd in step with the DWF viewer
 * window while it is visible. Once the form is hidden again, it unsubscribes and calls
 * OnModelessEnd, pairing the OnModelessStart call made at launch.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Tallenex.Revit.SmartBrowser.Core;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Gui.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandUpdateFamiliesFromLibrary
    {
        private FormWrapper winWrap;
        private Boolean CanShowForm;

        private InternalFamilyLoadAndSearchForm currForm;

        private UIApplication revitApp;

        public Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Assembly thisAssemblyName = Assembly.GetExecutingAssembly();

            foreach (System.Windows.Forms.Form form in Application.OpenForms)
            {
                // An open form is found by its Name; restoring it and returning keeps a second
                // instance from being created, and any error while restoring is ignored.
                if (form.Name.Equals("InternalFamilyLoadAndSearchForm"))
                {
                    try
                    {
                        form.WindowState = FormWindowState.Normal;
                        form.BringToFront();
                    }
                    catch { }

                    return Result.Succeeded;
                }
            }

            Utilities.FamilyBrowserFormShutDown();
            Utilities.DWFViewerFormShutDown();

            if (!Progress.IsShown)
            {
                Progress.Show(Localization.GetString("messageSearchForSameFamilies"), true);
            }

            revitApp = commandData.Application;
            revitApp.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(app_Idling);

            Core.Core.OnModelessStart("InternalFamilyLoadAndSearchForm");

            currForm = new InternalFamilyLoadAndSearchForm(commandData, false);
            currForm.FamilyReloadMode = true;


            winWrap = new FormWrapper();

            // CanShowForm tells app_Idling that the next idle pass with a hidden form should show
            // it rather than tear it down.
            CanShowForm = true;

            return Result.Succeeded;
        }

        private void app_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (currForm != null)
            {
                if (!currForm.Visible)
                {
                    if (CanShowForm)
                    {
                        CanShowForm = false;
                        currForm.Show();
                    }
                    else
                    {
                        currForm = null;
                        // A new delegate for the same handler removes the subscription, because
                        // delegates with the same target and method compare equal.
                        revitApp.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(app_Idling);
                        Core.Core.OnModelessEnd("InternalFamilyLoadAndSearchForm");
                    }

                    return;
                }
                else if (currForm != null && currForm.Visible)
                {
                    try
                    {
                        object dwfxViewerFormOwner = Tallenex.Revit.SmartBrowser.DwfxManager.DwfxExternalFormManager.CheckForDwfViewerProcesVisibleAndReturnHWND();
                        int hWnd = 0;
                        if (dwfxViewerFormOwner != null)
                        {
                            hWnd = (int)dwfxViewerFormOwner;
                        }

                        // The handle is copied only when a viewer window was found with a positive
                        // handle that differs from the current one.
                        if (dwfxViewerFormOwner != null && hWnd > 0 && currForm.hWnd != hWnd)
                            currForm.hWnd = hWnd;
                    }
                    catch { }
                }
            }
        }
    }
}
