using System;
using System.Linq;
using System.Text;
using Tallenex.Mui;
using Autodesk.Revit.UI.Events;
using Tallenex.Revit.SmartBrowser.LoggerUtilities;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>
    /// A class used to manage the native Revit windows that would be shown in case
    /// of some serious error
    /// </summary>
    internal class DialogWindowsManager
    {
        /// <summary>
        /// A method to suppress the "Reload Family" dialog window when necessary because
        /// an update is applied to a hosted family - the first command link is clicked
        /// </summary>
        internal static void Application_DialogBoxShowingFamilyReload(
            object sender,
            DialogBoxShowingEventArgs e
            )
        {
            // try to cast the dialog box shown to a task dialog dialog box
            TaskDialogShowingEventArgs td = e as TaskDialogShowingEventArgs;

            // if it is a task dialog object
            if (td != null)
            {

                // if this task dialog corresponds to the Reload Family
                if (td.DialogId.Equals("TaskDialog_Family_Already_Exists"))
                {
                    // apply the first command link response and everything will be reloaded
                    e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.CommandLink1);
                }
            }
        }

        /// <summary>
        /// A method to suppress the "Reload Family" dialog window when necessary because
        /// an update is applied to a hosted family - the Overwrite button response is clicked
        /// </summary>
        internal static void Application_DialogBoxShowingFamilyReloadOvevrite(
            object sender,
            DialogBoxShowingEventArgs e
            )
        {
            // try to cast the dialog box shown to a task dialog dialog box
            TaskDialogShowingEventArgs td = e as TaskDialogShowingEventArgs;

            // if it is a task dialog object
            if (td != null)
            {

                // if this task dialog corresponds to the Reload Family
                if (td.DialogId.Equals("TaskDialog_Family_Already_Exists"))
                {
                    // apply the Overwrite response and everything will be reloaded
                    e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.CommandLink2);
                }
            }
        }
        
        /// <summary>
        /// A method to suppress the "Printing Settings" dialog window when necessary because
        /// a model has got views set to fully shaded - the Yes button response is clicked
        /// A method to suppress the "Reload Family" dialog window when necessary because
        /// an update is applied to a hosted family - the Overwrite response is clicked
        /// A method to suppress the "Element Corrupted" dialog window when necessary because
        /// the Revit Model is corrupted and try to continue executing the operation - the 
        /// second command link response is clicked
        /// </summary>
        internal static void Application_DialogBoxShowing(
            object sender,
            DialogBoxShowingEventArgs e
            )
        {

            // try to cast the dialog box shown to a task dialog dialog box
            TaskDialogShowingEventArgs td = e as TaskDialogShowingEventArgs;

            // if it is a task dialog object
            if (td != null)
            {
                /// this task dialog corresponds to the Printing Setting
                bool isPrintingSettingDialog = td.DialogId.Equals("TaskDialog_Printing_Setting_Changed_For_Shaded_Views") ||
                                               td.DialogId.Equals("TaskDialog_Printing_Setting_Changed_For_Shaded_Views");

                // if this task dialog corresponds to the Reload Family
                bool isReloadFamilyDialog = td.DialogId.Equals("TaskDialog_Family_Already_Exists");

                // if this task dialog corresponds to the Element Corrupted
                bool isCorruptModelDialog = td.DialogId.Equals("TaskDialog_Element_Corrupted");

                // log message showing that the Revit window is suppressed
                string logMessage = string.Format(Localization.GetString("messageSuppressingRevitMessage"), td.Message);
                // Every task dialog is logged with its message text before any response is chosen,
                // including the ones answered in the branches below.
                LoggingUtilities.WriteToLogFileMessage(logMessage, "");

                // if something of the above cases occurred, close any messages waiting for the
                // user's response
                if (isPrintingSettingDialog || isReloadFamilyDialog || isCorruptModelDialog)
                {

                    if (isPrintingSettingDialog)
                    {
                        // Answering Yes lets printing go ahead with the changed settings for the
                        // shaded views.
                        e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.Yes);
                    }

                    // The three id flags test different values of the same DialogId, so at most
                    // one of these two OverrideResult calls runs.
                    if (isReloadFamilyDialog || isCorruptModelDialog)
                    {
                        // For the family id this is the same response that
                        // Application_DialogBoxShowingFamilyReloadOvevrite gives, and the
                        // corrupted-element dialog also gets its second command link.
                        e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.CommandLink2);
                    }

                    // Returning here keeps the message-text checks and the final Close below from
                    // being reached, so these three ids always keep the result chosen above.
                    return;
                }

                /// if the error messages shown are from revit file corruption, then no need to
                /// show any native Revit messages
                if (td.Message.ToLower().Contains(Localization.GetString("messageAttemptedtoaccess").ToLower()) && td.Message.ToLower().StartsWith(Localization.GetString("messageAttemptedtoaccess").ToLower()) && td.Message.ToLower().Contains(Localization.GetString("messagePastitsend").ToLower()) && td.Message.ToLower().EndsWith(Localization.GetString("messagePastitsend").ToLower()))
                {
                    // Both the message and the localized fragments are lowercased with the current
                    // culture. The message must begin with one fragment and end with the other.
                    e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.Close);

                    return;
                }

                /// if the message is a file load cancelled (remote session))
                if (td.Message.ToLower().Contains(Localization.GetString("messageLoadcancelled").ToLower()) && td.Message.ToLower().Equals(Localization.GetString("messageLoadcancelled").ToLower()))
                {
                    // This branch applies only when the whole message equals the localized
                    // load-cancelled text, ignoring case.
                    e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.Close);

                    return;
                }

                /// if the message reports a corrupt file
                if (td.Message.ToLower().Contains(Localization.GetString("messageIsCorrupt").ToLower()))
                {
                    // The corrupt-file text may appear anywhere in the message.
                    e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.Close);

                    return;
                }

                // The later-version text may also appear anywhere in the message. Checks run in
                // order, and the first match returns.
                if (td.Message.ToLower().Contains(Localization.GetString("messageSavedInLaterVersion").ToLower()))
                {
                    e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.Close);

                    return;
                }
                // Any task dialog not matched above is closed as well, so no task dialog reaching
                // this point waits for user input.
                e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.Close);
            }
            else if (e != null) // just suppress any other dialog box shown
            {
                // log message showing that the respective dialog window is suppressed
                string logMessage = string.Format(Localization.GetString("messageSuppressingRevitMessage"), e.ToString());
                // The base event args carry no message text, so their string form is logged
                // instead. Both HelpId branches below answer Ok.
                LoggingUtilities.WriteToLogFileMessage(logMessage, "");

                // if Help name is gesture button (Modeless Dialog)
                if (e.HelpId == 1011)
                {
                    // apply the Ok response and dialog window will be directly closed
                    e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.Ok);
                }
                else
                {
                    // apply the Ok response and dialog window will be directly closed
                    e.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.Ok);
                }
            }
        }
    }
}
