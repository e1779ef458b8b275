/*
 * Wraps the shared progress form in Tallenex.Gui.Forms.Progress. Show closes any open progress
 * form, then opens a new one titled with the component display name and showing the given status;
 * ShowByCode looks up the status text by code and passes it to Show. SetProgressMargue switches
 * the form to marquee mode, clears its comment and hides its cancel button. Errors are written
 * through DebugUtilities instead of being thrown, except in the first hide step, where they are
 * ignored.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Tallenex.Revit.LE.Extentions;
using System.Windows;
using System.Windows.Forms;


namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class ProgressUtilities
    {
        public static void Show(string statusText)
        {
            try
            {
                // The previous form is hidden first so that two progress forms do not stay open; a
                // failure here is ignored so the new form is still shown.
                Tallenex.Gui.Forms.Progress.Hide();
            }
            catch
            { }

            try
            {
                string formDisplayText =  Common.ConfigAppDomain.GetComponentDisplayName();

                Tallenex.Gui.Forms.Progress.Show(formDisplayText, true);
                Tallenex.Gui.Forms.Progress.SetStatus(statusText);

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Show(string statusText)  ", ex);

            }
        }

        public static void ShowByCode(string statusTextCode)
        {
            try
            {
                // If the message lookup throws, the error is logged and no form is shown.
                string titleText = Utilities.GetMessageText(statusTextCode);
                Show(titleText);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Show()  ", ex);

            }
        }


        public static void SetProgressMargue()
        {
            try
            {
                Tallenex.Gui.Forms.Progress.ProgressMargue();
                Tallenex.Gui.Forms.Progress.SetComment("");
                Tallenex.Gui.Forms.Progress.HideCancelButton();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetProgressMargue()  ", ex);

            }
        }
    }
}
