/*
 * Resaves a batch of Revit family files, stamping each one with a version parameter and an
 * update-date parameter. Afterwards it can delete backup copies and offer to open a log. All of
 * the work runs in the constructor. The constructor hooks DialogBoxShowing and calls UpdateFamily
 * for each path under a cancellable progress window, then unhooks the handler and reports counts.
 * Next it optionally runs DeleteFiles over every .rfa under the root folder, and last it calls
 * ViewLogFile. UpdateFamily opens a document, picks a preview view, adds the parameters inside a
 * transaction through CreateVersionParameters, saves over the file and closes it. Errors are
 * appended to a shared log rather than thrown. Static flags are set by the event handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    class UpdateFamilyManager
    {

        /// <summary>
        /// Set by the DocumentSavedAs handler. It is static, so it persists across instances and
        /// files.
        /// </summary>
        private static bool _saved = false;
        /// <summary>
        /// Set when the save-location confirmation dialog is cancelled, and cleared after each save
        /// attempt.
        /// </summary>
        private static bool _isBuckUp = false;
        /// <summary>
        /// Counts files for which UpdateFamily returned true, meaning the file was saved. Those
        /// files may or may not have received the parameters.
        /// </summary>
        private int updatedSuccesfuly = 0;
        /// <summary>
        /// Counts files whose two parameters were both found or created, so the transaction was
        /// committed.
        /// </summary>
        private int createdParametersSuccesfuly = 0;
        /// <summary>
        /// deletedFiles counts successful deletions, while buckupFilesCount counts every file whose
        /// name matched the backup pattern.
        /// </summary>
        private int deletedFiles = 0;
        private int buckupFilesCount = 0;
        /// <summary>
        /// The denominator shown in the progress text.
        /// </summary>
        private int filesToUpdateCount = 0;
        string XMLFilePath = string.Empty;
        private UIDocument _uiDocument;

        /// <summary>
        /// Resolved once when the type is initialised. Entries are appended, so they accumulate
        /// across runs.
        /// </summary>
        public static string logFile = ApplicationData.GetFilePath("Update_LogFile.txt");

        internal UpdateFamilyManager()
        {
        }

        /// <summary>
        /// Runs the whole batch synchronously. On cancel, the summary and the backup deletion are
        /// skipped, but the log prompt is still offered.
        /// </summary>
        internal UpdateFamilyManager(ExternalCommandData commandData, HashSet<string> rfaFilePaths, bool deleteBuckupFiles, string rootPath)
        {

            _uiDocument = commandData.Application.ActiveUIDocument;
            int updateFFmliesCount = rfaFilePaths.Count;
            filesToUpdateCount = updateFFmliesCount;
            // The handler answers certain dialogs automatically while files are opened and saved,
            // and it is removed after the loop.
            commandData.Application.DialogBoxShowing += new EventHandler<DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
            Tallenex.Gui.Forms.Progress.Show(Mui.Localization.GetString("messageBoxCaptionResavingFiles"), true);
            Tallenex.Gui.Forms.Progress.ProgressMargue();
            Tallenex.Gui.Forms.Progress.ShowCancelButton();
            bool cancelledOperation = false;
            bool closeDoc = false;
            for (int i = 0; i < updateFFmliesCount; i++)
            {
                // Cancellation is checked before each file, so the file in progress always
                // finishes first.
                if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                {
                    if (Tallenex.Gui.Forms.Progress.IsShown)
                    {
                        Tallenex.Gui.Forms.Progress.Hide(true);
                    }

                    cancelledOperation = true;
                    break;
                }
                // ElementAt walks the set from its start on every call, and files are processed in
                // the set's enumeration order. i+1 gives a 1-based position for the progress text.
                if (UpdateFamily(commandData, rfaFilePaths.ElementAt(i).ToString(), i+1, closeDoc))
                {
                    updatedSuccesfuly++;
                }
            }
            
            commandData.Application.DialogBoxShowing -= Application_DialogBoxShowing;
            if (!cancelledOperation)
            {
                if (Tallenex.Gui.Forms.Progress.IsShown)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                // The summary shows resaved, parameter-stamped and total counts; for example, with
                // 10 files, 8 saved and 7 stamped, the arguments are 8, 7 and 10.
                System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageResavedFiles"), updatedSuccesfuly.ToString(), createdParametersSuccesfuly.ToString(), updateFFmliesCount.ToString()), Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                if (deleteBuckupFiles)
                {

                    HashSet<string> rfaFilePathsDelete = new HashSet<string>();

                    // Every .rfa under rootPath is scanned recursively, not only the files that
                    // were updated. DeleteFiles picks out the backups by name.
                    string[] rfaFilePaths1 = Directory.GetFiles(rootPath, "*.rfa", SearchOption.AllDirectories);
                    foreach (string path in rfaFilePaths1)
                    {

                        rfaFilePathsDelete.Add(path);
                    }
                    Tallenex.Gui.Forms.Progress.Show(Mui.Localization.GetString("messageBoxCaptionDeleting"), true);
                    Tallenex.Gui.Forms.Progress.ProgressMargue();
                    DeleteFiles(rfaFilePathsDelete, commandData);
                    if (Tallenex.Gui.Forms.Progress.IsShown)
                    {
                        Tallenex.Gui.Forms.Progress.Hide();
                    }
                    System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageDeletedFiles"), deletedFiles.ToString(), buckupFilesCount.ToString()), Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
            // Runs whether or not the batch was cancelled.
            ViewLogFile();
        }

        /// <summary>
        /// Offers to open the log only if it exists. The second existence check covers a file
        /// removed while the question was open.
        /// </summary>
        private static void ViewLogFile()
        {
            if (File.Exists(logFile))
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Mui.Localization.GetString("messageLogFile"), Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    if (File.Exists(logFile))
                    {
                        // The file is opened on a thread-pool thread through OpenLogFile.
                        System.Threading.ThreadPool.QueueUserWorkItem(OpenLogFile, logFile);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(Mui.Localization.GetString("messageLogFileWasNotCreated"), Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                    
                }
            }
        }
        /// <summary>
        /// Starts the log file's path as a process.
        /// </summary>
        private static void OpenLogFile(object stateInfo)
        {
            string logFile = (string)(stateInfo);
            System.Diagnostics.Process.Start(logFile);

        }
        /// <summary>
        /// Returns true once the file has been saved, even if the parameters were rolled back. It
        /// returns false when the file cannot be made writable, when saving fails twice, or on any
        /// other exception. In every path the opened document is closed.
        /// </summary>
        internal Boolean UpdateFamily(ExternalCommandData commandData, string filePath, int i, bool closeDoc)
        {
            // Non-writable files are logged and skipped before any document is opened.
            if (!MakeFileWriteble(filePath))
            {
                string isReadOnlyMessage = "File is set to be read only";
                WriteToLogFile(isReadOnlyMessage, filePath);
                return false;
            }
            
            
            Document document = null;
            Transaction transaction = null; ;
            try
            {
                if (Tallenex.Gui.Forms.Progress.IsShown)
                {
                    // The comment reads, for example, "3 / 10 " followed by the file path.
                    Tallenex.Gui.Forms.Progress.SetComment(i.ToString() + " / " + filesToUpdateCount.ToString() + " " + filePath);
                }
                document = commandData.Application.Application.OpenDocumentFile(filePath);
                document.DocumentSavedAs += new EventHandler<DocumentSavedAsEventArgs>(familyDoc_DocumentSavedAs);
                List<View> views = new List<View>();
                FilteredElementCollector collector = new FilteredElementCollector(document);
                // OfClass filters the collector in place; the list returned by ToElements is
                // discarded, and the collector itself is iterated below.
                collector.OfClass(typeof(View)).ToElements();
                ElementId idView3D = null;
                View viewDefault = null;
                // The first printable 3D view wins and stops the scan. Printable non-3D views met
                // before it are kept as a fallback.
                foreach (View v in collector)
                {
                    if (v.CanBePrinted)
                    {
                        if (v is View3D)
                        {
                            idView3D = v.Id;
                            break;
                        }
                        else
                        {
                            views.Add(v);
                        }
                    }
                }
                // Without a printable 3D view, the first printable non-3D view is used, so
                // idView3D may hold a view that is not 3D.
                if (idView3D == null && views != null && views.Count > 0)
                {
                    idView3D = views[0].Id;
                    if (viewDefault == null)
                    {
                        viewDefault = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(document, idView3D) as View;
                    }
                }

                // The custom failures preprocessor handles warnings raised during the transaction,
                // and ClearAfterRollback discards failures when it is rolled back.
                transaction = new Transaction(document);
                FailureHandlingOptions op = transaction.GetFailureHandlingOptions();
                op.SetFailuresPreprocessor(new FailuresHandling.FailureManagerForUpdate());
                op.SetClearAfterRollback(true);
                transaction.SetFailureHandlingOptions(op);
                transaction.Start("Family Update");
                // The non-short-circuit & below means both parameters are always attempted. The
                // transaction commits only if both succeed; otherwise both are rolled back, and
                // the file is still saved unchanged.
                Boolean versionParameterCreated = CreateVersionParameters(document, GlobalParameters.Version_ParameterName, GlobalParameters.Version_ParameterValue);
                Boolean updateDateparameterCreated = CreateVersionParameters(document, GlobalParameters.UpdateDate_ParameterName, CgTraderWeb.Functions.GetTimestampWithMiliseconds(DateTime.Now).ToString());

                if (versionParameterCreated & updateDateparameterCreated)
                {
                    createdParametersSuccesfuly++;
                    transaction.Commit();
                }
                else
                {

                    transaction.RollBack();
                }


                // Saves over the same path, with the chosen view as the preview when one was
                // found.
                SaveAsOptions saveAsOptions = new SaveAsOptions();
                if(idView3D != null)
                {
                    saveAsOptions.PreviewViewId = idView3D;
                }
                
                saveAsOptions.OverwriteExistingFile = true;
                saveAsOptions.Rename = false;
                // A failed save gets one retry. If the retry also fails, the error is logged, the
                // document is closed unsaved, the backup flag is reset and the method returns
                // false.
                try
                {
                    document.SaveAs(filePath, saveAsOptions);
                }
                catch (Exception ex)
                {
                    string mistake = "Document Save error\n" + ex.Message;
                    WriteToLogFile(mistake, filePath);
                    try
                    {
                        document.SaveAs(filePath, saveAsOptions);
                    }
                    catch (Exception)
                    {
                        string mistakeRetry = "Document Save error\n" + ex.Message;
                        WriteToLogFile(mistakeRetry, filePath);
                        document.Close(false);
                        _isBuckUp = false;
                        return false;
                    }
                }
                // Clears any backup flag set by a dialog during this save, so it does not carry
                // over to the next file.
                if(_saved || _isBuckUp)
                {
                    _isBuckUp = false;
                }
                // The document is closed without saving again, because it has just been saved.
                document.Close(false);
                return true;
            }
            catch (Exception ex)
            {
                string mistake = "Unexpected error\n" + ex.Message;
                WriteToLogFile(mistake, filePath);
                if (transaction != null)
                {
                    // Rolls back a transaction left open by the exception and closes the document,
                    // so neither stays active in Revit.
                    if (transaction.GetStatus() == TransactionStatus.Started)
                        transaction.RollBack();
                }
                if (document != null)
                {
                    document.Close(false);
                }
                return false;
            }

        }

        /// <summary>
        /// Closes, with saving, every open document whose title differs case-insensitively from the
        /// active document's title. Exceptions from closing are ignored.
        /// </summary>
        private static void CloseAllOtherDocuments(ExternalCommandData commandData)
        {
            foreach(Document doc in commandData.Application.Application.Documents)
            {
                if(!doc.Title.ToLower().Equals(commandData.Application.ActiveUIDocument.Document.Title.ToLower()))
                {
                    try
                    {
                        doc.Close(true);
                    }
                    catch (Exception ex)
                    {
                        string error = ex.Message;
                    }
                }
            }
        }

        /// <summary>
        /// A file counts as a backup when its name has at least three dot-separated parts and the
        /// second-to-last part is four characters that parse as an integer. For example,
        /// Chair.0003.rfa matches; Chair.rfa has only two parts; Door.abcd.rfa fails to parse.
        /// Matching files are deleted. The method always returns true.
        /// </summary>
        internal Boolean DeleteFiles(HashSet<string> rfaFilePathsDelete, ExternalCommandData commandData)
        {
            int filesToDeleteCount = rfaFilePathsDelete.Count;
            for (int i = 0; i < filesToDeleteCount; i++)
            {
                if (File.Exists(rfaFilePathsDelete.ElementAt(i)))
                {
                    // The name is taken after the last backslash, so paths are expected to use
                    // Windows separators.
                    string[] pathParts = rfaFilePathsDelete.ElementAt(i).Split('\\');
                    string fileName = pathParts[pathParts.Length - 1];
                    string[] fileparts = fileName.Split('.');
                    if (fileparts.Length > 2)
                    {
                        object year = null;
                        string yearPart = fileparts[fileparts.Length - 2];
                        if (yearPart.Length == 4)
                        {
                            try
                            {
                                year = Convert.ToInt32(yearPart);
                            }
                            catch (Exception)
                            {
                                year = null;
                            }


                        }
                        if (year != null)
                        {

                            // The backup is counted before the delete attempt, so failed deletions
                            // show up as a gap between the two counts in the summary.
                            buckupFilesCount++;
                            try
                            {
                                if (Tallenex.Gui.Forms.Progress.IsShown)
                                {
                                    Tallenex.Gui.Forms.Progress.SetComment(rfaFilePathsDelete.ElementAt(i));
                                }
                                File.Delete(rfaFilePathsDelete.ElementAt(i));
                                deletedFiles++;
                            }
                            catch (Exception ex)
                            {
                                // Each failed delete is logged and also reported in its own
                                // message box, and the loop carries on.
                                string mistake = "BuckUp file delete error\n" + ex.Message;
                                WriteToLogFile(mistake, rfaFilePathsDelete.ElementAt(i));
                                System.Windows.Forms.MessageBox.Show(ex.Message, Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
            return true;
        }


        private void familyDocument_DocumentSaving(object sender, DocumentSavingEventArgs e)
        {

        }

        /// <summary>
        /// Returns true only when the path is non-empty, the file exists and it is not left
        /// read-only; if the read-only attribute is set, the method tries to clear it. Any
        /// exception gives false.
        /// </summary>
        private static Boolean MakeFileWriteble(string filePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    
                    if (File.Exists(filePath))
                    {
                        FileInfo fileInfo = new FileInfo(filePath);
                        if (fileInfo.IsReadOnly)
                        {
                            try
                            {
                                fileInfo.IsReadOnly = false;
                            }
                            catch
                            {
                                return false;
                            }

                        }
                        FileInfo fileInfo1 = new FileInfo(filePath);
                        // If the attribute is still set, the user is told the file is locked and
                        // it is skipped.
                        if (fileInfo.IsReadOnly)
                        {
                            System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageFileIsLocked"), filePath), Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            return false;
                            
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else

                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a parameter to the family and sets it on every type, unless a parameter with that
        /// name already exists. An existing parameter is left with its current value. Returns true
        /// when the parameter exists or was created, even if setting the values failed, since those
        /// failures are only logged. Returns false for a family with no types, a failed creation or
        /// an unexpected error.
        /// </summary>
        private Boolean CreateVersionParameters(Document familyDocument, string parameterName, object parameterValue)
        {

            try
            {
                FamilyManager familyManager = familyDocument.FamilyManager;
                try
                {
                    // A family without types cannot hold the values, and any exception while
                    // reading the types is treated the same way.
                    if (familyManager.Types.Size == 0)
                    {
                        string mistake = "Family does not have any type";
                        WriteToLogFile(mistake, familyDocument.PathName);
                        return false;
                    }
                }
                catch (Autodesk.Revit.Exceptions.ObjectAccessException ex)
                {
                    string mistake = "Family does not have any type. " + ex.Message;
                    WriteToLogFile(mistake, familyDocument.PathName);
                    return false;
                }
                catch (AccessViolationException ex)
                {
                    string mistake = "Family does not have any type. " + ex.Message;
                    WriteToLogFile(mistake, familyDocument.PathName);
                    return false;
                }
                catch (System.SystemException ex)
                {
                    string mistake = "Family does not have any type. " + ex.Message;
                    WriteToLogFile(mistake, familyDocument.PathName);
                    return false;
                }
                catch (Exception ex)
                {
                    string mistake = "Family does not have any type. " + ex.Message;
                    WriteToLogFile(mistake, familyDocument.PathName);
                    return false;
                }

                Boolean createParameter = true;
                foreach (FamilyParameter p in familyManager.Parameters)
                {
                    // The name match is exact and case-sensitive.
                    if (p.Definition.Name.Equals(parameterName))
                    {
                        createParameter = false;
                        break;
                    }
                }

                if (createParameter)
                {
                    FamilyParameter familyParameter = null;
                    try
                    {
                        // Double values become a Length parameter in the Data group; every other
                        // value becomes a Text parameter in Identity Data. The update date is
                        // passed as a string, so it is stored as text.
                        if (parameterValue is double)
                        {
                            familyParameter = familyManager.AddParameter(parameterName, BuiltInParameterGroup.PG_DATA, ParameterType.Length, false);

                        }
                        else
                        {
                            familyParameter = familyManager.AddParameter(parameterName, BuiltInParameterGroup.PG_IDENTITY_DATA, ParameterType.Text, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        string mistake = "Parameter" + parameterName + " creation error\n" + ex.Message;
                        WriteToLogFile(mistake, familyDocument.PathName);
                    }
                    if (familyParameter != null)
                    {
                        try
                        {

                            if (parameterValue is double)
                            {
                                familyManager.Set(familyParameter, (double)parameterValue);
                            }

                            else
                            {
                                // Values that are not doubles are cast to string; any other type
                                // throws, and the exception is caught and logged.
                                familyManager.Set(familyParameter, (string)parameterValue);
                            }

                        }
                        catch (Exception ex)
                        {
                            string mistake = "Parameter " + parameterName + " set error\n" + ex.Message;
                            WriteToLogFile(mistake, familyDocument.PathName);
                        }
                    }
                    else
                    {
                        // Returning false here makes the caller roll back the transaction.
                        string mistake = "Parameter " + parameterName + "was not created";
                        WriteToLogFile(mistake, familyDocument.PathName);
                        return false;


                    }

                    // Family parameter values are stored per type, so each type is made current in
                    // turn and given the value.
                    FamilyTypeSet types = familyManager.Types;
                    if (types.Size > 0)
                    {
                        foreach (FamilyType famType in types)
                        {
                            familyManager.CurrentType = famType;
                            try
                            {
                                if (parameterValue is double)
                                {
                                    familyManager.Set(familyParameter, (double)parameterValue);
                                }

                                else
                                {
                                    familyManager.Set(familyParameter, (string)parameterValue);
                                }
                            }
                            catch (Exception ex)
                            {
                                string mistake = "Parameter " + parameterName + " set error\n" + ex.Message;
                                WriteToLogFile(mistake, familyDocument.PathName);
                            }

                        }
                    }
                }




                return true;




            }
            catch (Exception ex)
            {
                string mistake = "Parameter creation and set error\n" + ex.Message;
                WriteToLogFile(mistake, familyDocument.PathName);
                return false;
            }
        }
        /// <summary>
        /// Subscribed to each opened document's DocumentSavedAs event.
        /// </summary>
        private static void familyDoc_DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            _saved = true;
        }


        /// <summary>
        /// Only task dialogs are handled. The save-location confirmation is answered with Cancel
        /// and marks the save as a backup case. A dialog whose message contains the corrupt-file
        /// phrase, matched case-insensitively, is also cancelled, and errors from that override are
        /// ignored. All other dialogs are left untouched.
        /// </summary>
        public static void Application_DialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
        {
            TaskDialogShowingEventArgs dialog = e as TaskDialogShowingEventArgs;
            string taskDialogName = string.Empty;
            
            if (dialog != null)
            {
                Boolean DialogId_Confirm_Save_Location = dialog.DialogId.ToLower().Equals("TaskDialog_Confirm_Save_Location".ToLower());
                if (DialogId_Confirm_Save_Location)
                {
                    dialog.OverrideResult((int)TaskDialogResult.Cancel);
                    _isBuckUp = true;
                    return;
                }
                else
                {
                    if(dialog != null && !string.IsNullOrEmpty(dialog.Message) && dialog.Message.ToLower().Contains("is corrupt and needs to be manually recovered".ToLower()))
                    {
                        try
                        {
                            dialog.OverrideResult((int)TaskDialogResult.Cancel);
                        }
                        catch(Exception ex)
                        {
                            string exm = ex.Message;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one entry: a timestamp, the family path and the message, each on its own line,
        /// followed by a blank line.
        /// </summary>
        private static void WriteToLogFile(string logFileMessage, string rfaFilePath)
        {
            StreamWriter sw = new StreamWriter(logFile, true);
            try
            {
                sw.WriteLine(DateTime.Now.ToString() + "\r\n" + rfaFilePath + "\r\n" + logFileMessage + "\r\n");
                sw.Close();
            }
            catch (Exception)
            {
                if (sw != null)
                {
                    sw.Dispose();
                }
            }
        }


    }
}
