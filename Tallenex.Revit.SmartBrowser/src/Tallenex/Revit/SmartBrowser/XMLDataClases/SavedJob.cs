/*
 * Holds the names and paths of one saved job and shows its change history in a read-only dialog.
 * The three-argument constructor derives both file-name fields from originalFilePath. The object
 * is stored as an element of SavedJobsData.SavedJobs when that list is written through
 * ApplicationData.SerializeXml. ShowHistory runs as a chain of overloads: job folder, then history
 * folder, then backup file list, then parsed file details, then the dialog. Each step shows the
 * same not-found warning and stops when it has nothing to pass on.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.ModifyManager;

namespace Tallenex.Revit.SmartBrowser.XMLDataClases
{
    /// <summary>
    /// One saved job
    /// </summary>
    public class SavedJob
    {
        public string JobName = string.Empty;
        public string JobOriginalFilePath = string.Empty;
        public string OriginalFilePath = string.Empty;
        public string OriginalFileNameWithoutExt = string.Empty;
        public string OriginalFileName = string.Empty;
        /// <summary>
        /// Neither constructor sets this field.
        /// </summary>
        public string ModificationRunDate = string.Empty;

        #region constructors
        public SavedJob()
        {
        }

        public SavedJob(string jobName, string jobOriginalFilePath, string originalFilePath)
        {
            JobName = jobName;
            JobOriginalFilePath = jobOriginalFilePath;
            OriginalFilePath = originalFilePath;
            // For example, "C:\jobs\plan.dat" gives "plan" here and "plan.dat" on the next line.
            OriginalFileNameWithoutExt = Path.GetFileNameWithoutExtension(originalFilePath);
            OriginalFileName = Path.GetFileName(originalFilePath);
        }
        #endregion

        //show the history system
        #region showHistory
        internal void ShowHistory()
        {
            // The history folder is looked for beside the job file, not beside OriginalFilePath.
            string jobFolderPath = Path.GetDirectoryName(JobOriginalFilePath);
            string folderHistory = Path.Combine(jobFolderPath, ModifyGlobalConstants.Folder_History);
            if (Directory.Exists(folderHistory))
            {
                ShowHistory(folderHistory);
            }
            else
            {
                MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageJobHistoryNotFound"), JobName), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        internal void ShowHistory(string folderHistory)
        {
            // Only top-level .xml files whose names pass the backup-name rule in GetAllBackUpFiles
            // are considered.
            List<string> jobHistoryFiles = SavedJobsData.GetAllBackUpFiles(folderHistory);
            if (jobHistoryFiles != null && jobHistoryFiles.Count > 0)
            {
                ShowHistory(jobHistoryFiles);
            }
            else
            {
                MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageJobHistoryNotFound"), JobName), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        internal void ShowHistory(List<string> jobHistoryFiles)
        {
            Dictionary<string, XMLInformation> xmlInformationsDic = new Dictionary<string, XMLInformation>();
            foreach (string one in jobHistoryFiles)
            {
                if (File.Exists(one))
                {
                    // Each entry is keyed by its file name without extension; paths that no longer
                    // exist, or that yield no XMLInformation, are skipped.
                    string key = Path.GetFileNameWithoutExtension(one);
                    XMLInformation xmlInformation = Families.GetXMLInformationFromXMLByLinque(one);
                    if (xmlInformation != null && !xmlInformationsDic.ContainsKey(key))
                    {
                        xmlInformationsDic.Add(key, xmlInformation);
                    }
                }
            }

            if (xmlInformationsDic != null && xmlInformationsDic.Count > 0)
            {
                ShowHistory(xmlInformationsDic);
            }
            else
            {
                MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageJobHistoryNotFound"), JobName), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        internal void ShowHistory(Dictionary<string, XMLInformation> xmlInformationsDic)
        {
            FormXMLInformation formJobInfo = new FormXMLInformation();
            formJobInfo.InitializeHistoryControl(JobName, xmlInformationsDic);

            // The dialog is used for display only: OK is hidden and the editable fields are
            // disabled, while the description stays enabled but read-only, so its text can still
            // be scrolled and selected.
            formJobInfo.ButtonOK.Visible = false;
            formJobInfo.TextBoxCompanyName.Enabled = false;
            formJobInfo.TextBoxDateCreated.Enabled = false;
            formJobInfo.TextBoxDateModified.Enabled = false;
            formJobInfo.TextBoxNewDate.Enabled = false;
            formJobInfo.TextBoxPersonCreated.Enabled = false;
            formJobInfo.TextBoxPersonModified.Enabled = false;
            formJobInfo.TextBoxShortDescription.Enabled = false;
            formJobInfo.RichTextBoxDescription.ReadOnly = true;
            formJobInfo.RichTextBoxDescription.Enabled = true;

            formJobInfo.ShowDialog();
        }

        #endregion

    }
}
