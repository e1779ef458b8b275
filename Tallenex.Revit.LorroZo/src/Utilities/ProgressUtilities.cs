/*
 * Static wrappers around a shared progress window. Show closes any window already open, then opens
 * it again titled with the component display name and sets the status text. ShowByCode first turns
 * a message code into its text and then calls Show. SetProgressMargue switches the window to
 * ProgressMargue mode, clears its comment and hides the cancel button. Errors are logged, not
 * thrown.
 */
using System;

using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.ApplicationServices;

namespace Tallenex.Revit.LorroZo.Utilities
{
    public class ProgressUtilities
    {
        public static void Show(string statusText)
        {
            // Hiding first clears any window left from an earlier call. Its errors are swallowed
            // so that the show below still runs.
            try
            {
                Tallenex.Gui.Forms.Progress.Hide();

            }
            catch { }

            try
            {
                string itemName = Tallenex.Revit.LorroZo.Common.ConfigAppDomain.GetComponentDisplayName();
                Tallenex.Gui.Forms.Progress.Show(itemName, true);

                Tallenex.Gui.Forms.Progress.SetStatus(statusText);
            }

            catch (Exception e)
            {            
                DebugUtilities.WriteLine(" Show(string statusText)  ", e);

            }
        }
        public static void ShowByCode(string statusTextCode)
        {
            try
            {
                string statusText = Utilities.GetMessageText(statusTextCode);
                Show(statusText);
            }
            catch (Exception e)
            {                
                DebugUtilities.WriteLine(" Show()  ", e);
            }
        }
        /// <summary>
        /// Call this after Show, since it changes the mode, comment and cancel button of the window
        /// that is already displayed.
        /// </summary>
        public static void SetProgressMargue()
        {
            try
            {
                Tallenex.Gui.Forms.Progress.ProgressMargue();
                Tallenex.Gui.Forms.Progress.SetComment("");
                Tallenex.Gui.Forms.Progress.HideCancelButton();
            }
            catch (Exception e)
            {                
                DebugUtilities.WriteLine(" SetProgressMargue()  ", e);
            }
        }

}
}
