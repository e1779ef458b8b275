/*
 * Opens the internal family load-and-search form as a modeless window, keeping only one open at a
 * time. AGAExecute creates the form but does not show it; it subscribes app_Idling, which shows
 * the form on the first idle tick. app_Idling then watches the form until it is no longer visible,
 * and at that point unsubscribes and ends the modeless session. While the form is visible, each
 * idle tick also passes it the current DWF viewer window handle. OnModelessStart and OnModelessEnd
 * bracket this lifetime.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Tallenex.Revit.SmartBrowser.Applications;
using Tallenex.Revit.SmartBrowser.DwfxManager;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.Core;
using Tallenex.Mui;
using Application = System.Windows.Forms.Application;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandInternalFamilyBrowser
    {
        private FormWrapper winWrap;
        /// <summary>
        /// True from AGAExecute until the first idle tick shows the form; after that, an invisible
        /// form means it was closed.
        /// </summary>
        private bool CanShowForm;
        /// <summary>
        /// The form being managed; it is cleared when the session ends, which makes later idle
        /// calls do nothing.
        /// </summary>
        private InternalFamilyLoadAndSearchForm currForm;
        /// <summary>
        /// Kept so the Idling handler can unsubscribe itself from the same application.
        /// </summary>
        private UIApplication revitApp;

        public Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {

            // In the free edition, and when not launched from the ITX menu, the review prompt
            // check runs first.
            if (!StartUp.ITXMenu && StartUp.Free)
            {
                Applications.StartUp.CheckForReviewShow();
            }

            Assembly thisAssemmbly = Assembly.GetExecutingAssembly();
            // If a form with this name is already open, it is restored and brought forward instead
            // of a second one being created. Any error while doing so is ignored, and the command
            // still succeeds.
            foreach (System.Windows.Forms.Form openForm in Application.OpenForms)
            {
                if (openForm.Name.Equals("InternalFamilyLoadAndSearchForm"))
                {
                    try
                    {
                        openForm.WindowState = FormWindowState.Normal;
                        openForm.BringToFront();
                        
                    }
                    catch
                    {
                    }
                    return Result.Succeeded;
                }
            }
            Utilities.FamilyBrowserFormShutDown();
            Utilities.DWFViewerFormShutDown();

            // The progress window is shown only if it is not already up, so a second call does not
            // open another.
            if (!Tallenex.Gui.Forms.Progress.IsShown)
            {
                Tallenex.Gui.Forms.Progress.Show(Localization.GetString("messageBoxCaptionPreparingContent"), true);
            }
            revitApp = commandData.Application;


            // The form is not shown here; it is shown by the Idling handler after the command has
            // returned to Revit.
            revitApp.Idling += new EventHandler<IdlingEventArgs>(app_Idling);
            
            // Paired with OnModelessEnd in app_Idling once the form is no longer visible.
            Tallenex.Revit.SmartBrowser.Core.Core.OnModelessStart("InternalFamilyLoadAndSearchForm");

            currForm = new InternalFamilyLoadAndSearchForm(commandData, StartUp.Pro);
            winWrap = new FormWrapper();
            CanShowForm = true;
            return Result.Succeeded;
        }

        private void app_Idling(object sender, IdlingEventArgs e)
        {
            if (currForm != null)
            {
                if (!currForm.Visible)
                {
                    // The first idle tick with a hidden form shows it. Any later tick that finds
                    // it hidden treats it as closed and tears the session down.
                    if (CanShowForm)
                    {
                        CanShowForm = false;
                        currForm.Show();
                    }
                    else
                    {
                        currForm = null;
                        // Removing a newly built delegate works because delegates compare equal by
                        // target and method.
                        revitApp.Idling -= new System.EventHandler<IdlingEventArgs>(app_Idling);
                        Tallenex.Revit.SmartBrowser.Core.Core.OnModelessEnd("InternalFamilyLoadAndSearchForm");
                    }
                }
                else
                {
                    if (currForm != null && currForm.Visible)
                    {

                        try
                        {

                            // A null handle or one that is not positive leaves the form's current
                            // hWnd unchanged. Exceptions are swallowed so that idle processing
                            // goes on.
                            object myHWndO = DwfxExternalFormManager.CheckForDwfViewerProcesVisibleAndReturnHWND();
                            int myHWnd = 0;
                            if (myHWndO != null)
                            {

                                myHWnd = (int)myHWndO;

                            }
                            if (myHWndO != null && myHWnd > 0)
                            {
                                if (currForm.hWnd != myHWnd)
                                {

                                    currForm.hWnd = myHWnd;
                                }

                            }

                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }

}
