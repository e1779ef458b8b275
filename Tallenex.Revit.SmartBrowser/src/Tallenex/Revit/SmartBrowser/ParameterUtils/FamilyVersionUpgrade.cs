/*
 * Resaves a batch of Revit family files in the running Revit version and can then delete numbered
 * backup copies found under a folder. All the work happens in the constructor: it hooks Revit's
 * DialogBoxShowing event, shows a cancellable progress window, calls UpdateFamily for each path,
 * unhooks the event, reports the success count, optionally runs DeleteFiles, and finally shows the
 * shared error log. UpdateFamily opens each family, picks a printable preview view, saves it over
 * its own path and closes it. Static flags set by event handlers are read in UpdateFamily, so they
 * are shared across instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using Tallenex.Revit.SmartBrowser.LoggerUtilities;
using Tallenex.Revit.SmartBrowser.ModifyManager;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    class FamilyVersionUpgrade
    {
        private UIDocument _uiDocument;

        /// <summary>
        /// Set only by the DocumentSavedAs handler and not reset anywhere in this class, so after
        /// the first save it stays true for later files and later runs.
        /// </summary>
        static bool _saved = false;
        /// <summary>
        /// Set when the handler cancels the save-location confirmation dialog. UpdateFamily clears
        /// it after each save attempt and on a failed retry.
        /// </summary>
        static bool _isBuckUp = false;

        public static string logFile = ApplicationData.GetFilePath("Update_LogFile.txt");

        private string XMLFilePath = string.Empty;

        private int updatedSuccesfuly = 0;//the number of files that were successefully updated (updates succesfull upgrade)
        private int createdParametersSuccesfuly = 0;

        /// <summary>
        /// deletedFiles counts successful deletions and buckupFilesCount counts every file
        /// recognized as a backup, so the final message can read, for example, 3 deleted of 5.
        /// </summary>
        private int deletedFiles = 0;
        private int buckupFilesCount = 0;

        /// <summary>
        /// Total number of paths given to the constructor, used as the divisor in the "i / total"
        /// progress text.
        /// </summary>
        private int filesToUpdateCount = 0;


        internal FamilyVersionUpgrade()
        { }

        /// <summary>
        /// Requires an active UI document. The paths are processed in array order, and rootPath is
        /// searched only when deleteBuckupFiles is true.
        /// </summary>
        internal FamilyVersionUpgrade(ExternalCommandData commandData, string[] rfaFilePaths, bool deleteBuckupFiles, string rootPath)
        {
            _uiDocument = commandData.Application.ActiveUIDocument;
            int count = rfaFilePaths.Count();
            filesToUpdateCount = count;
            // The handler stays subscribed for the whole loop, so dialogs Revit raises while
            // opening or saving families are answered by Application_DialogBoxShowing. It is
            // removed after the loop with an equal delegate.
            commandData.Application.DialogBoxShowing += new EventHandler<DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
            Tallenex.Gui.Forms.Progress.Show(Tallenex.Mui.Localization.GetString("messageBoxCaptionResavingFiles"), true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            Tallenex.Gui.Forms.Progress.ShowCancelButton();
            string log = string.Empty;
            for (int i = 0; i < count; i++)
            {
                // Cancellation is checked before each file, so a file already in progress
                // finishes. After a break, the summary still compares the files done so far
                // against the full count.
                if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                {
                    if (Tallenex.Gui.Forms.Progress.IsShown == true)
                    {
                        Tallenex.Gui.Forms.Progress.Hide(true);
                    }
                    break;
                }
                // Files are numbered from 1 for the progress text.
                bool Update = this.UpdateFamily(commandData, rfaFilePaths[i],(i + 1), ref log);
                if (Update == true)
                {
                    updatedSuccesfuly++;
                }

            }
            commandData.Application.DialogBoxShowing -= new EventHandler<DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
            if (Tallenex.Gui.Forms.Progress.IsShown == true)
            {
                Tallenex.Gui.Forms.Progress.Hide();
            }
            // For example, 7 successes out of 10 paths passes "7" and "10" into the localized
            // message, even when the user cancelled partway through.
            MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageResavedFilesUpgraded"), updatedSuccesfuly.ToString(), count.ToString()), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            if (deleteBuckupFiles == true)
            {                
                // Every .rfa file below rootPath is collected, not only the ones just resaved. The
                // HashSet drops duplicate paths, and DeleteFiles decides which of them are
                // backups.
                string[] paths = Directory.GetFiles(rootPath, "*.rfa", SearchOption.AllDirectories);
                HashSet<string> hashSet = new HashSet<string>();
                foreach (string rvt in paths)
                    hashSet.Add(rvt);
                Tallenex.Gui.Forms.Progress.Show(Tallenex.Mui.Localization.GetString("messageBoxCaptionDeleting"), true);
                Tallenex.Gui.Forms.Progress.ProgressMargue();
                this.DeleteFiles(hashSet, commandData, ref log);
                if (Tallenex.Gui.Forms.Progress.IsShown == true)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageDeletedFiles"), deletedFiles.ToString(), buckupFilesCount.ToString()), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // Errors from both phases go into one log string, which is shown only when it is not
            // empty.
            if (!string.IsNullOrEmpty(log))
            {
                LoggingUtilities.ShowCreatedLog(ModifyGlobalConstants.File_ModifyFamiliesLog, log);
            }
        }



        /// <summary>
        /// Returns true when the family was opened and saved. Each failure appends a line to log
        /// and returns false; i is used only for the progress text.
        /// </summary>
        internal bool UpdateFamily(ExternalCommandData commandData, string filePath, int i,ref string log)
        {
            bool success = true;
            // A file whose read-only attribute cannot be removed is skipped before it is opened.
            if (!InputOutputUtilities.RemoveReadOnlyAtribute(filePath))
            {
                log += string.Format("File '{0}' is set to be read only\r\n", filePath);
                success = false;
                return success;
            }
            Document familyDoc = null;
            try
            {
                if (Tallenex.Gui.Forms.Progress.IsShown == true)
                {
                    Tallenex.Gui.Forms.Progress.SetComment(i.ToString() + " / " + filesToUpdateCount.ToString() + " " + filePath);
                }
                familyDoc = commandData.Application.Application.OpenDocumentFile(filePath);
                // Hooks DocumentSavedAs on this document so a successful save sets the static
                // _saved flag.
                familyDoc.DocumentSavedAs += new EventHandler<DocumentSavedAsEventArgs>(familyDoc_DocumentSavedAs);
                List<View> views = new List<View>();
                FilteredElementCollector viewCollector = new FilteredElementCollector(familyDoc);
                viewCollector.OfClass(typeof(View)).ToElements();
                ElementId viewElementId = null;
                View parameterView = null;
                // Takes the first printable 3D view as the preview. Printable non-3D views met
                // before it are kept, and the first of those is used only if no 3D view turns up.
                foreach (View view in viewCollector)
                {
                    if (view.CanBePrinted)
                    {
                        if (view is View3D)
                        {
                            viewElementId = view.Id;
                            break;
                        }
                        else
                            views.Add(view);
                    }
                }
                if (viewElementId == null && views != null && views.Count > 0)
                {
                    viewElementId = views[0].Id;
                    if (parameterView == null)
                    {
                        parameterView = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(familyDoc, viewElementId) as View;
                    }
                }
                // PreviewViewId is set only when a view was found. OverwriteExistingFile and
                // Rename are set in every case, so the file is written back to the path it was
                // opened from.
                SaveAsOptions op = new SaveAsOptions();
                if (viewElementId != null)
                    op.PreviewViewId = viewElementId;
                    op.OverwriteExistingFile = true;
                    op.Rename = false;
                // A failed save is logged and retried once with the same options. If the retry
                // succeeds, the file still counts as upgraded even though its first error stays in
                // the log. If the retry fails, the document is closed unsaved, _isBuckUp is
                // cleared and false is returned.
                try
                {                    
                    familyDoc.SaveAs(filePath, op);
                }
                catch (Exception exp)
                {
                    log += string.Format("Document '{0}' Save error\r\n", filePath) + exp.Message + "\r\n";
                        try
                        {
                            familyDoc.SaveAs(filePath, op);
                        }
                        catch (Exception exp1)
                        {
                            log += string.Format("Document '{0}' Save error\r\n", filePath) + exp1.Message + "\r\n";
                            familyDoc.Close(false);
                            _isBuckUp = false;
                            success = false;
                            return success;
                        }
                }
                // Whichever flag is set, this leaves _isBuckUp false before the next file.
                if (_saved || _isBuckUp)
                { _isBuckUp = false; }

                // Close(false) discards in-memory changes; SaveAs has already written the file.
                familyDoc.Close(false);
   
             }
            catch (Exception exp)
            {
                // Any other failure, including a failed open, is logged, and the document is
                // closed only if it was actually opened.
                log += string.Format("Unexpected error in '{0}'\r\n", filePath) + exp.Message + "\r\n";
                if (familyDoc != null)
                {
                    familyDoc.Close(false);
                }
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Raised for each family document saved through SaveAs above.
        /// </summary>
        static void familyDoc_DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            _saved = true;
        }

        /// <summary>
        /// Treats a file as a backup when its name has at least three dot-separated parts and the
        /// part before the extension is four characters that parse as an integer. It always returns
        /// true; failures go to log and to an error box instead.
        /// </summary>
        internal bool DeleteFiles(HashSet<string> rfaFilePathsDelete, ExternalCommandData commandData, ref string log)
        {
            int count = rfaFilePathsDelete.Count;
            for (int i = 0; i < count; i++)
            {
                if (File.Exists(rfaFilePathsDelete.ElementAt(i)))
                {
                    // Takes the file name after the last backslash. For example, "Door.0003.rfa"
                    // splits into Door, 0003 and rfa, so "0003" is tested and parses to 3.
                    // "Door.rfa" has only two parts and is kept.
                    string[] temp = rfaFilePathsDelete.ElementAt(i).Split('\\');
                    string tempElement = temp[temp.Length - 1];
                    string[] workArray = tempElement.Split('.');
                    if (workArray.Length > 2)
                    {
                        var dataCollection = new List<object>();
                        string yearStr = workArray[workArray.Length - 2];
                        // A part of another length, such as "v1" in "Door.v1.rfa", leaves the list
                        // empty. Text such as "ab12" makes Convert throw and adds null.
                        if (yearStr.Length == 4)
                        {
                            try
                            {
                                dataCollection.Add(Convert.ToInt32(yearStr));
                            }
                            catch (Exception)
                            {
                                dataCollection.Add(null);
                            }
                        }
                            // The list holds at most one item. FirstOrDefault is null both when
                            // the part was not four characters and when parsing failed, while a
                            // parsed 0 is boxed and non-null, so it still counts.
                            if (dataCollection.FirstOrDefault() != null)
                            {
                                buckupFilesCount++;
                                try
                                {
                                    if (Tallenex.Gui.Forms.Progress.IsShown == true)
                                    {
                                        Tallenex.Gui.Forms.Progress.SetComment(rfaFilePathsDelete.ElementAt(i));

                                    }
                                    File.Delete(rfaFilePathsDelete.ElementAt(i));
                                    deletedFiles++;
                                }
                                catch (Exception exp)
                                {
                                    // A failed delete is logged and shown at once, and the loop
                                    // moves on to the next file.
                                    log += string.Format("BuckUp file '{0}' delete error\r\n", rfaFilePathsDelete.ElementAt(i)) + exp.Message + "\r\n"; ;
                                    MessageBox.Show(exp.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }

                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Only task dialogs are handled; every other dialog is left untouched.
        /// </summary>
        public static void Application_DialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
        {
            TaskDialogShowingEventArgs targ = e as TaskDialogShowingEventArgs;
            if (targ != null)
            {
                // The dialog id is compared case-insensitively. This dialog is cancelled and
                // _isBuckUp is set.
                bool isConfirmSaveLocation = targ.DialogId.ToLower().Equals("TaskDialog_Confirm_Save_Location".ToLower());
                if (isConfirmSaveLocation)
                {
                    targ.OverrideResult((int)TaskDialogResult.Cancel);
                    _isBuckUp = true;
                    return;
                }
                else if (targ != null && !string.IsNullOrEmpty(targ.Message) && targ.Message.ToLower().Contains("is corrupt and needs to be manually recovered".ToLower()))
                {
                    try
                    {
                        targ.OverrideResult((int)TaskDialogResult.Cancel);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }  
}
