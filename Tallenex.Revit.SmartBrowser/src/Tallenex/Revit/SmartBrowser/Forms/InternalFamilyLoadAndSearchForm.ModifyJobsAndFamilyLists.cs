/*
 * Lets the user push families from the form's list view into libraries, either by appending them
 * to the library files of an existing saved modification job or by starting a new job that writes
 * them to their own XML file, records it in the saved-jobs list and opens FormModifyFamilies on
 * it. Both entry points gather families the same way, from the selected list items or from every
 * displayed item. Each item is resolved against FoundFamilies when a search result exists and
 * against _currentFamilies otherwise. InvokeElementAddition falls through to InvokeModifyFamilies
 * when no saved jobs exist. The static GetAllFamilies loads a library from an XML path, warns
 * about an outdated format and files out of sync on disk, and can merge in families fetched from
 * the web.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls;

using Newtonsoft.Json;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using LoadFamily.XMLDataClases;
using System.Linq.Expressions;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public partial class InternalFamilyLoadAndSearchForm : Form, Tallenex.Revit.LE.Extentions.Utilities.F1Help
    {
        public bool ViewerOk { get; set; }

        /// <summary>
        /// invoke functionality for setting families into local library
        /// </summary>
        /// <param name="fromSelection"></param>
        private bool InvokeElementAddition(bool fromSelection)
        {
            // Any exception in the whole addition flow, including while building or showing the
            // selection dialog, ends in the outer catch and returns false without a message.
            try
            {
                // Maps a localized caption to the saved-jobs table. It is the only category handed
                // to FormSelectItem, and the category combo box is disabled further down.
                Dictionary<string, DataTable> dict = new Dictionary<string, DataTable>();

                // The persisted saved-jobs list is turned into a table for the selection dialog. A
                // null or empty table means no job can be offered.
                Tallenex.Revit.SmartBrowser.XMLDataClases.SavedJobsData savedJobs = Tallenex.Revit.SmartBrowser.XMLDataClases.SavedJobsData.GetExistingSavedJobs();
                DataTable dt = Tallenex.Revit.SmartBrowser.ModifyManager.FormSelectItem.FormDataTableForSavedJobsForFormSelectItem(savedJobs);

                if (dt != null && dt.Rows.Count > 0)
                {
                    dict.Add(Tallenex.Mui.Localization.GetString("globalCaptionSavedJobs"), dt);
                }
                else
                {
                    // With no saved jobs there is nothing to pick, so a new job is started
                    // instead. It uses the same families source as requested by the caller.
                    return this.InvokeModifyFamilies(fromSelection);
                }

                // Families are collected before the dialog opens. When none are found, the method
                // returns false and no dialog is shown.
                List<oFamily> selectedFamilies = new List<oFamily>();
                if (fromSelection == true)
                    this.GetFamiliesFromSelection(selectedFamilies);
                else
                    this.GetCurrentFamiliesInListView(selectedFamilies);

                if (selectedFamilies != null && selectedFamilies.Count > 0)
                {
                    // dt2 only defines the grid's column layout and carries no rows of its own.
                    DataTable dt2 = new DataTable();
                    dt2.Columns.Add(Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_FullPath, typeof(string));
                    dt2.Columns.Add(Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_JobFolder, typeof(string));
                    dt2.Columns.Add(Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_OriginailFilePath, typeof(string));
                    dt2.Columns.Add(Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_Select, typeof(bool));

                    dt2.Columns.Add(Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_OriginalFileName, typeof(string));
                    dt2.Columns.Add(Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_JobName, typeof(string));
                    dt2.Columns.Add(Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_ModificationRunDate, typeof(string));

                    // The flag array, width array and header array line up with dt2's seven
                    // columns by position. The three path columns get width 10, the select
                    // checkbox column gets width 50 and a blank header, and the file name, job
                    // name and run date columns get 160, 120 and 180.
                    Tallenex.Revit.SmartBrowser.ModifyManager.FormSelectItem frm = new Tallenex.Revit.SmartBrowser.ModifyManager.FormSelectItem(dict, dt2.DefaultView, Tallenex.Mui.Localization.GetString("FormSelectItem"), DataGridViewSelectionMode.FullRowSelect, new bool[] { false, false, false, true, true, true, true }, new int[] { 10, 10, 10, 50, 160, 120, 180 }, new string[] {
                                Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_FullPath
                                , Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_JobFolder
                                , Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_OriginailFilePath
                                , " "
                                , Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_OriginalFileName
                                , Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_Name
                                , Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_ModificationRunDate});
                    dt2.Dispose();
                    // Hiding the delete button leaves the dialog usable only for picking a job.
                    frm.ButtonDelete.Visible = false;
                    if (frm.ComboBoxSelectItemCategory != null)
                        frm.ComboBoxSelectItemCategory.Enabled = false;

                    // Any result other than OK skips the addition and still reaches the final
                    // return true.
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        string pastedFullPath = string.Empty;
                        string selectedJobFolder = string.Empty;
                        string jobName = string.Empty;
                        string originalFilePath = string.Empty;

                        // Each row's select cell is cast straight to bool, so a cell holding a
                        // non-bool value throws here and the outer catch returns false.
                        List<DataGridViewRow> items = FormsUtilities.GetDataGridViewRows(frm.dataGrid);

                        var itemSelection = from item in items
                                            select new
                                            {
                                                item = item,
                                                @select = (bool)item.Cells[Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_Select].Value
                                            };

                        var selectedItems = from a in itemSelection
                                            where a.@select == true
                                            select a.item;

                        if (selectedItems != null)
                        {
                            // Only the first selected row is used, because the loop breaks after
                            // reading its four cells. If reading a row throws, the loop moves on
                            // to the next selected row.
                            foreach (DataGridViewRow item in selectedItems)
                            {
                                try
                                {
                                    pastedFullPath = item.Cells[Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_FullPath].Value as string;
                                    selectedJobFolder = item.Cells[Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_JobFolder].Value as string;
                                    jobName = item.Cells[Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_JobName].Value as string;
                                    originalFilePath = item.Cells[Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.column_OriginailFilePath].Value as string;
                                    break;
                                }
                                catch
                                {

                                }
                            }
                        }

                        // An empty path means no job row was ticked, and the method returns false.
                        if (!string.IsNullOrEmpty(pastedFullPath))
                        {
                            List<string> files = new List<string>();

                            // The target list is every backup file of the chosen job folder plus
                            // the job's own XML file. Each existing file receives the same
                            // families.
                            files = Tallenex.Revit.SmartBrowser.XMLDataClases.SavedJobsData.GetAllBackUpFiles(selectedJobFolder);

                            if (files == null)
                                files = new List<string>();

                            // The job file is added last, so it is processed after all of the
                            // backups.
                            files.Add(pastedFullPath);

                            int count = 0;
                            bool isAddedFileFamilyLibrary = false;
                            foreach (string path in files)
                            {
                                // Paths that no longer exist are skipped without notice.
                                if (File.Exists(path))
                                {
                                    Families families = new Families();
                                    try
                                    {
                                        families = Families.OpenFamiliesLibraryFromPath(path, false);
                                        if (families != null)
                                        {
                                            // Keeps only the selected families whose oPath is not
                                            // already in this library, so a family with the same
                                            // path but different other data counts as already
                                            // present. Example: selected A, B and C against a
                                            // library holding B gives A and C, so count becomes 2.
                                            var selFamilies = from o1 in selectedFamilies
                                                              where
                                                              !(from o2 in families.OFamily
                                                                select o2.oPath).Contains(o1.oPath)
                                                              select o1;

                                            if (selFamilies != null && selFamilies.Count() > 0)
                                            {
                                                // count is overwritten for every file that gains
                                                // families, so the message reports the number added
                                                // to the last such file. It is set before saving, so
                                                // it is kept even if that save fails.
                                                count = selFamilies.Count();
                                                families.OFamily.AddRange(selFamilies);

                                                try
                                                {
                                                    // A failed save is swallowed, and only a successful
                                                    // save sets the flag that selects the success
                                                    // message.
                                                    Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXmlWithPath(families, path);
                                                    if (!isAddedFileFamilyLibrary)
                                                        isAddedFileFamilyLibrary = true;
                                                }
                                                catch
                                                { ; }
                                            }
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {

                                    }
                                }
                            }
                            // More than one family produces the plural message and one or fewer
                            // the singular. When no file was saved, including when every file was
                            // missing, unreadable or already complete, the "already added" message
                            // names the job file instead.
                            if (isAddedFileFamilyLibrary == true)
                            {
                                if (count > 1)
                                    MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageElementsAddedSuccessfully"), count), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                else
                                    MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageElementAdded"), count), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                                MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageElementsAlreadyIsAdded"), Path.GetFileName(pastedFullPath)), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
            // Reached after either message has been shown, and also when the selection dialog was
            // cancelled.
            return true;
        }

        /// <summary>
        /// invoke reserching manager
        /// </summary>
        public bool InvokeModifyFamilies(bool fromSelection = true)
        {
            // Any exception is shown to the user in an error box, and the method returns false.
            try
            {
                // fromSelection defaults to true, so callers that omit it get only the list view's
                // selected items.
                List<oFamily> selectedFamilies = new List<oFamily>();
                if (fromSelection == true)
                    this.GetFamiliesFromSelection(selectedFamilies);
                else
                    this.GetCurrentFamiliesInListView(selectedFamilies);

                if (selectedFamilies != null && selectedFamilies.Count > 0)
                {
                    // The check runs on the form's loaded library. An old-format library blocks
                    // job creation here, whereas GetAllFamilies only warns about it.
                    if (CommonFunctions.CommonFunctions.CheckIfXmlIsOldVersion(_families.XmlInformation))
                    {
                        MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageOldVersion"), XMLFilePath, CurrentComponent.Component.DisplayName), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    string jobName = string.Empty;
                    Tallenex.Revit.LE.Extentions.Common.Controls.FormGetValue frm1 = null;
                    // The name dialog is shown again until a non-empty name is entered. Pressing
                    // OK on the reminder after an empty entry asks again, while cancelling the
                    // reminder or the name dialog returns false.
                    while (true)
                    {
                        frm1 = new Tallenex.Revit.LE.Extentions.Common.Controls.FormGetValue(Tallenex.Mui.Localization.GetString("FormEnterModificationName"), typeof(string), Tallenex.Mui.Localization.GetString("labelEnterModificationName"));
                        if (frm1.ShowDialog() == DialogResult.OK)
                        {
                            if (string.IsNullOrEmpty(frm1.ReturnValue))
                            {
                                if (MessageBox.Show(Tallenex.Mui.Localization.GetString("labelEnterModificationName"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                                    continue;
                                else
                                    return false;
                            }
                            break;
                        }
                        return false;
                    }

                    // The job's header information starts from the form library's information with
                    // its descriptions cleared. FamilyReader.XmlInformationDataFill is then called
                    // on it, and a false result stops job creation.
                    Tallenex.Revit.SmartBrowser.XMLDataClases.XMLInformation xmlInformation = Tallenex.Revit.SmartBrowser.XMLDataClases.XMLInformation.DublicateXMLInformation(_families.XmlInformation);
                    xmlInformation.ModificationDescription = string.Empty;
                    xmlInformation.ShortDescription = string.Empty;
                    xmlInformation.ModificationDescription = string.Empty;

                    if (!FamilyReader.XmlInformationDataFill(ref xmlInformation, false, string.Empty, false, string.Empty, false, false))
                        return false;

                    // Saved jobs are loaded only after a name and header have been settled.
                    Tallenex.Revit.SmartBrowser.XMLDataClases.SavedJobsData savedJobs = Tallenex.Revit.SmartBrowser.XMLDataClases.SavedJobsData.GetExistingSavedJobs();

                    jobName = frm1.ReturnValue;

                    // The prompt loop only breaks on a non-empty value, so this branch is the
                    // normal path. Skipping it falls through to the final return false.
                    if (!string.IsNullOrEmpty(jobName))
                    {
                        Families families = new Families();
                        // The job's family list is the same list instance that was filled from the
                        // list view.
                        families.OFamily = selectedFamilies;

                        // Example: a library at C:\lib\Doors.xml with the job name Fire gives the
                        // folder InitialDirectory\Doors, then InitialDirectory\Doors\Fire, and the
                        // job file InitialDirectory\Doors\Fire\Fire.xml.
                        string xmlFile = Path.GetFileNameWithoutExtension(XMLFilePath);
                        string directoryPath = Path.Combine(Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.InitialDirectory, xmlFile);
                        if (!Directory.Exists(directoryPath))
                            Directory.CreateDirectory(directoryPath);

                        string xmlFileName = jobName + ".xml";
                        directoryPath = Path.Combine(directoryPath, jobName);
                        string filePathForSavedJobs = (Path.Combine(directoryPath, xmlFileName));

                        bool isAdded = true;
                        // A job counts as existing only when both its name and its full job file
                        // path equal the new ones, using case-sensitive string comparison.
                        if (savedJobs != null && savedJobs.SavedJobs != null && savedJobs.SavedJobs.Count > 0)
                        {
                            var query = from s in savedJobs.SavedJobs
                                        where s.JobName.Equals(jobName) && s.JobOriginalFilePath.Equals(filePathForSavedJobs)
                                        select s;

                            if (query != null && query.Count() > 0)
                            {
                                // Answering No cancels. Answering Yes overwrites: isAdded becomes
                                // false so the existing saved-jobs entry is reused rather than
                                // duplicated.
                                if (MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageJobAlreadyExists"), jobName), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                {
                                    return false;
                                }
                                else
                                {
                                    isAdded = false;
                                    // The directory name of the job file is the job folder itself,
                                    // so the whole folder is removed recursively, including any
                                    // backups stored in it.
                                    Directory.Delete(Path.GetDirectoryName(filePathForSavedJobs), true);
                                }
                            }
                        }

                        // Creates the job folder for a new job, or recreates it after the
                        // overwrite deletion above.
                        if (!Directory.Exists(directoryPath))
                            Directory.CreateDirectory(directoryPath);
                        #region Single modification

                        // The header prepared above is attached only now, just before the job file
                        // is written.
                        families.XmlInformation = xmlInformation;

                        // The job file is written before the saved-jobs list is updated, so a save
                        // failure here leaves the list unchanged.
                        Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXmlWithPath(families, filePathForSavedJobs);

                        #endregion

                        SavedJob savedJob = new SavedJob(jobName, filePathForSavedJobs, XMLFilePath);

                        // Only new jobs are appended and persisted. Overwritten jobs keep their
                        // existing entry and file path.
                        if (isAdded == true)
                        {
                            savedJobs.SavedJobs.Add(savedJob);

                            Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXml(savedJobs, Tallenex.Revit.SmartBrowser.ModifyManager.ModifyGlobalConstants.File_SavedJobs);
                        }

                        bool isConfiguration = false;
                        string xmlFile2 = Path.GetFileNameWithoutExtension(XMLFilePath);
                        string xmlFileName2 = jobName + ".xml";
                        // configurationName holds the library name and the job name, for example
                        // Doors\Fire. It becomes FormModifyFamilies.TopFolder and the base of the
                        // multi-config and sort/filter folders.
                        string configurationName = Path.GetFileNameWithoutExtension(XMLFilePath);
                        configurationName = configurationName + "\\" + jobName;

                        // TopFolder, JobName, JobDirectory and the two ModifyGlobalConstants
                        // folders are static values shared with other code. They are reassigned on
                        // every job launch.
                        FormModifyFamilies.TopFolder = configurationName;
                        FormModifyFamilies.JobName = jobName;
                        // A library file name that splits on '-' into exactly six parts, such as
                        // a-b-c-d-e-f, is treated as a configuration. Its name is appended to the
                        // window title after a '/' and passed to XmlController.SetSelected.
                        string[] rmCat = xmlFile2.Split('-');
                        if (rmCat != null && rmCat.Count() == 6)
                        {
                            xmlFileName2 = xmlFileName2 + "/" + xmlFile2;

                            isConfiguration = true;
                        }

                        ModifyGlobalConstants.Folder_CurrentMultiConfig = configurationName + "\\" + ModifyGlobalConstants.Folder_MultiConfig;
                        ModifyGlobalConstants.Folder_CurrentSortFilter = configurationName + "\\" + ModifyGlobalConstants.Folder_SortFilter;

                        // The form is built from the command data, the job name and the selected
                        // families. The job-specific values below are assigned after construction.
                        FormModifyFamilies frm = new FormModifyFamilies(_commandData, jobName, families);

                        frm.OriginalFilePath = filePathForSavedJobs;
                        frm.bidBrowser.OriginalFilePath = filePathForSavedJobs;
                        FormModifyFamilies.JobDirectory = directoryPath;
                        frm.Text = frm.Text + " - " + xmlFileName2;
                        frm.XmlInformation = xmlInformation;
                        // Called only after the file paths, JobDirectory and XmlInformation have
                        // been assigned, so any of them it reads are already in place.
                        frm.InitializeConfiguration();

                        if (isConfiguration == true && frm.XmlController != null)
                        {
                            frm.XmlController.SetSelected(xmlFile2);
                        }
                        // Table drawing and Excel export are hidden for this job window.
                        frm.bidBrowser.buttonDrawTable.Visible = false;
                        frm.bidBrowser.buttonExport2Excel.Visible = false;
                        // The window is modal, and true is returned whatever result it closes
                        // with.
                        frm.ShowDialog();
                        return true;
                    }
                }
                else
                    return false;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Reached when no families were gathered or the job name turned out empty.
            return false;
        }

        /// <summary>
        /// Getting all currently displayed families
        /// </summary>
        /// <param name="selectedFamilies"></param>
        private void GetCurrentFamiliesInListView(List<oFamily> selectedFamilies)
        {
            // Walks every displayed item and fills the caller's list in place without clearing it.
            // Items that GetSelectedFamily cannot match by text and file name are skipped, so the
            // list can end up shorter than the view.
            for (int i = 0; i < acListView1.Items.Count; i++)
            {
                oFamily f = null;
                // A non-empty FoundFamilies means a search result is showing, so items are
                // resolved against it. Otherwise they are resolved against the full
                // _currentFamilies.
                if (FoundFamilies == null || (FoundFamilies != null && FoundFamilies.Count == 0))
                    f = LoadFamily.XMLDataClases.Families.GetSelectedFamily(acListView1.Items[i].Text.ToString(), acListView1.Items[i].FileName, this._currentFamilies);
                else
                    f = LoadFamily.XMLDataClases.Families.GetSelectedFamily(acListView1.Items[i].Text.ToString(), acListView1.Items[i].FileName, this.FoundFamilies);

                if (f != null)
                    selectedFamilies.Add(f);
            }
        }

        /// <summary>
        /// Getting selected famalies from selection list item
        /// </summary>
        /// <param name="selectedFamilies"></param>
        private void GetFamiliesFromSelection(List<oFamily> selectedFamilies)
        {
            // Same resolution as GetCurrentFamiliesInListView, but only for the selected items, in
            // selection order.
            for (int i = 0; i < acListView1.SelectedItems.Count; i++)
            {
                oFamily f = null;
                if (FoundFamilies == null || (FoundFamilies != null && FoundFamilies.Count == 0))
                    f = LoadFamily.XMLDataClases.Families.GetSelectedFamily(acListView1.SelectedItems[i].Text.ToString(), this.acListView1.SelectedItems[i].FileName, this._currentFamilies);
                else
                    f = LoadFamily.XMLDataClases.Families.GetSelectedFamily(acListView1.SelectedItems[i].Text.ToString(), this.acListView1.SelectedItems[i].FileName, this.FoundFamilies);

                if (f != null)
                    selectedFamilies.Add(f);
            }
        }

        /// <summary>
        /// The families argument is replaced by the library opened from XMLFilePath. familiesWeb is
        /// overwritten only when web families are fetched, and only local libraries get the version
        /// and synchronization checks.
        /// </summary>
        public static void GetAllFamilies(string XMLFilePath, ref LoadFamily.XMLDataClases.Families families, ref LoadFamily.XMLDataClases.Families familiesWeb, bool showCg, bool fromLocal)
        {
            if (families == null)
                families = new LoadFamily.XMLDataClases.Families();

            families = LoadFamily.XMLDataClases.Families.OpenFamiliesLibraryFromPath(XMLFilePath, true);

            //check on changes
            if (fromLocal == true && families != null && families.OFamily != null && families.OFamily.Count > 0)
            {
                // An old format only triggers a warning here, and loading continues.
                if (CommonFunctions.CommonFunctions.CheckIfXmlIsOldVersion(families.XmlInformation))
                {
                    // The progress window is hidden so the message box is visible. Afterwards it
                    // is shown again whether or not it was visible before.
                    if (Tallenex.Gui.Forms.Progress.IsShown)
                        Tallenex.Gui.Forms.Progress.Hide(false);

                    MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageOldVersion"), XMLFilePath, CurrentComponent.Component.DisplayName), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    if (!Tallenex.Gui.Forms.Progress.IsShown)
                        Tallenex.Gui.Forms.Progress.Show(false);
                }

                try
                {
                    List<string> rootFolders = new List<string>();
                    string lastRoot = string.Empty;

                    // The root folders found in the library are what the new-file check below
                    // scans against.
                    LoadFamily.XMLDataClases.Families.ExtractRootFoldersAndLastRootFolderFromFamilies(ref lastRoot, ref rootFolders, families);

                    bool isNewFiles = false;
                    LoadFamily.XMLDataClases.Families.CheckRootFoldersAndFamiliesForSynchronization(rootFolders, families, ref isNewFiles);

                    bool isUpdatedFiles = false;
                    bool isNotExistingFiles = false;
                    LoadFamily.XMLDataClases.Families.CheckFamiliesForSynchronization(families, ref isUpdatedFiles, ref isNotExistingFiles);
                    // Builds one notice from the flags, joined with newlines. Example: new and
                    // missing files give the new-files text, a newline, the missing-files text, a
                    // newline and the synchronization prompt. Only a notice is shown, and no
                    // synchronization is started here.
                    if (isNewFiles == true || isUpdatedFiles == true || isNotExistingFiles == true)
                    {
                        string message = string.Empty;
                        if (isNewFiles == true)
                            message += Tallenex.Mui.Localization.GetString("messageNewFilesFound");

                        if (isUpdatedFiles == true)
                        {
                            if (!string.IsNullOrWhiteSpace(message))
                                message += "\n";

                            message += Tallenex.Mui.Localization.GetString("messageUpdatedFilesFound");
                        }

                        if (isNotExistingFiles == true)
                        {
                            if (!string.IsNullOrWhiteSpace(message))
                                message += "\n";

                            message += Tallenex.Mui.Localization.GetString("messageNotExistingFilesFound");
                        }

                        message += "\n" + Tallenex.Mui.Localization.GetString("messageLaunchSynchronization");
                        if (Tallenex.Gui.Forms.Progress.IsShown)
                            Tallenex.Gui.Forms.Progress.Hide(false);

                        MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        if (!Tallenex.Gui.Forms.Progress.IsShown)
                            Tallenex.Gui.Forms.Progress.Show(false);
                    }
                }
                catch
                {

                }
            }

            // Web families are merged only when StartUp.HideSell is false and showCg is true.
            if (Tallenex.Revit.SmartBrowser.Applications.StartUp.HideSell == false)
            {
                if (showCg == true)
                {
                    familiesWeb = RetrieveWebFamilies(familiesWeb);
                    // Web families are appended after the local ones in the same list.
                    families = ConnectUserAndWebFamilies(families, familiesWeb);
                }
            }

        }


        /// <summary>
        /// Retrieve web families from CG
        /// </summary>
        /// <param name="familiesWeb"></param>
        /// <returns></returns>
        private static LoadFamily.XMLDataClases.Families RetrieveWebFamilies(LoadFamily.XMLDataClases.Families familiesWeb)
        {
            // The progress window is shown for the fetch and left visible afterwards.
            if (!Tallenex.Gui.Forms.Progress.IsShown)
                Tallenex.Gui.Forms.Progress.Show(false);

            // The incoming instance is discarded, so each call fetches a fresh set.
            familiesWeb = new LoadFamily.XMLDataClases.Families();
            GetFamiliesFromCGTrader(ref familiesWeb);
            return familiesWeb;
        }

        /// <summary>
        /// Appends web families to the local set without removing duplicates. When the local set is
        /// null and web families exist, a new set holding only the web families is returned. When
        /// there are no web families, the local set comes back unchanged.
        /// </summary>
        private static LoadFamily.XMLDataClases.Families ConnectUserAndWebFamilies(LoadFamily.XMLDataClases.Families families, LoadFamily.XMLDataClases.Families familiesWeb)
        {
            if (families == null && familiesWeb != null && familiesWeb.OFamily != null && familiesWeb.OFamily.Count > 0)
            {
                families = new LoadFamily.XMLDataClases.Families();
            }
            if (families != null && familiesWeb != null && familiesWeb.OFamily != null && familiesWeb.OFamily.Count > 0)
            {
                if (families.OFamily == null)
                    families.OFamily = new List<oFamily>();

                families.OFamily.AddRange(familiesWeb.OFamily);
            }
            return families;
        }


        /// <summary>
        /// Getting all available families from CG trader , for the current bim logic
        /// </summary>
        /// <param name="familiesWeb"></param>
        private static void GetFamiliesFromCGTrader(ref LoadFamily.XMLDataClases.Families familiesWeb)
        {
            try
            {
                // An empty response or any exception sets familiesWeb to null.
                // ConnectUserAndWebFamilies then treats null as having no web families and leaves
                // the local set as it is.
                string jsonString = CgTraderWeb.Functions.GetCgTradeFamiliesJsonString();
                if (!string.IsNullOrEmpty(jsonString))
                {
                    CgTraderWeb.Functions.FillFamiliesFromJsonString(ref familiesWeb, jsonString);
                }
                else
                    familiesWeb = null;
            }
            catch
            {
                familiesWeb = null;
            }
        }

    }
}
