/*
 * Lets the user pick a family job, either a saved job or an XML file listed in the configuration,
 * and opens it in the modify-families form. ModifyFamilies builds two tables of candidates and
 * shows them in a selection form. It takes the first checked row, then either creates a job copy
 * of the source XML in the job folder or reloads the latest saved copy of an existing job. When a
 * non-empty family set is loaded, it sets static folder and job values on FormModifyFamilies and
 * ModifyGlobalConstants, then shows that form modally. Every path returns Result.Cancelled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.CgTraderWeb;
using System.Linq;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandModifyFamilies
    {
        internal static Result ModifyFamilies(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            DataLoadConfigurationFields configurationFields = CommonFunctions.CommonFunctions.GetXMLConfiguration();

            Dictionary<string, DataTable> filesDictionary = new Dictionary<string, DataTable>();

            //SAVED JOBS
            SavedJobsData savedJobsData = SavedJobsData.GetExistingSavedJobs();

            // Saved jobs become a tab only when the table has at least one row.
            DataTable dataTableSavedJobs = FormSelectItem.FormDataTableForSavedJobsForFormSelectItem(savedJobsData);

            if (dataTableSavedJobs != null && dataTableSavedJobs.Rows.Count > 0)
            {
                filesDictionary.Add(Localization.GetString("globalCaptionSavedJobs"), dataTableSavedJobs);
            }

            //READ FILES
            DataTable tableReadFiles = new DataTable();
            // Columns are added in a fixed order because the visibility, width and header arrays
            // passed to FormSelectItem are matched to them by position.
            tableReadFiles.Columns.Add(ModifyGlobalConstants.column_SavedJob, typeof(SavedJob));
            tableReadFiles.Columns.Add(ModifyGlobalConstants.column_FullPath, typeof(string));
            tableReadFiles.Columns.Add(ModifyGlobalConstants.column_JobFolder, typeof(string));
            tableReadFiles.Columns.Add(ModifyGlobalConstants.column_OriginailFilePath, typeof(string));
            tableReadFiles.Columns.Add(ModifyGlobalConstants.column_Select, typeof(bool));
            tableReadFiles.Columns.Add(ModifyGlobalConstants.column_OriginalFileName, typeof(string));
            tableReadFiles.Columns.Add(ModifyGlobalConstants.column_JobName, typeof(string));
            tableReadFiles.Columns.Add(ModifyGlobalConstants.column_Date, typeof(string));
            tableReadFiles.Columns.Add(ModifyGlobalConstants.column_ModificationRunDate, typeof(string));
            if (configurationFields != null &&
                configurationFields.Paths != null &&
                configurationFields.Paths.Count > 0)
            {
                foreach (string xmlFile in configurationFields.Paths)
                {
                    if (File.Exists(xmlFile))
                    {
                        // Builds InitialDirectory\name\name. For example, "C:\cfg\Doors.xml" gives
                        // a job folder of InitialDirectory\Doors\Doors.
                        string topFolder = Path.Combine(ModifyGlobalConstants.InitialDirectory, Path.GetFileNameWithoutExtension(xmlFile));
                        topFolder = Path.Combine(topFolder, Path.GetFileNameWithoutExtension(xmlFile));
                        string date = Functions.GetTimestampWithHoursAndMinutes(File.GetLastWriteTime(xmlFile), false);

                        // Eight values for nine columns: the saved-job cell is null, Select starts
                        // unchecked, full path and original path are both the XML file, and the
                        // ninth column, the modification run date, gets no value.
                        tableReadFiles.Rows.Add(null, xmlFile, topFolder, xmlFile, false, Path.GetFileName(xmlFile),
                            Path.GetFileNameWithoutExtension(xmlFile), date);
                    }
                }
            }
            // As with saved jobs, an empty table adds no tab. With no saved jobs and no existing
            // configured files, the dialog gets an empty dictionary.
            if (tableReadFiles.Rows.Count > 0)
            {
                filesDictionary.Add(Localization.GetString("globalCaptionReadFiles"), tableReadFiles);
            }

            // An empty table with the same columns, whose DefaultView is given to the form as its
            // starting view. It is disposed right after the form is built.
            DataTable dt = new DataTable();
            dt.Columns.Add(ModifyGlobalConstants.column_SavedJob, typeof(SavedJob));
            dt.Columns.Add(ModifyGlobalConstants.column_FullPath, typeof(string));
            dt.Columns.Add(ModifyGlobalConstants.column_JobFolder, typeof(string));
            dt.Columns.Add(ModifyGlobalConstants.column_OriginailFilePath, typeof(string));
            dt.Columns.Add(ModifyGlobalConstants.column_Select, typeof(bool));
            dt.Columns.Add(ModifyGlobalConstants.column_OriginalFileName, typeof(string));
            dt.Columns.Add(ModifyGlobalConstants.column_JobName, typeof(string));
            dt.Columns.Add(ModifyGlobalConstants.column_Date, typeof(string));
            dt.Columns.Add(ModifyGlobalConstants.column_ModificationRunDate, typeof(string));

            // In the three arrays, position n refers to the nth column. The first four columns are
            // hidden with width 10, the checkbox column has a blank header, and the job-name
            // column uses the column_Name header.
            FormSelectItem frm = new FormSelectItem(filesDictionary, dt.DefaultView,
                Localization.GetString("FormSelectItem"),
                DataGridViewSelectionMode.FullRowSelect,
                new bool[]
                    {
                        false, false, false, false, true, true, true, true, true
                    },
                new int[]
                    {
                        10, 10,
                        10, 10, 50, 160, 120,
                        120, 180
                    },
                new string[]
                    {
                        ModifyGlobalConstants.column_SavedJob, ModifyGlobalConstants.column_FullPath,
                        ModifyGlobalConstants.column_JobFolder, ModifyGlobalConstants.column_OriginailFilePath,
                        " ", ModifyGlobalConstants.column_OriginalFileName, ModifyGlobalConstants.column_Name,
                        ModifyGlobalConstants.column_Date, ModifyGlobalConstants.column_ModificationRunDate
                    });

            dt.Dispose();
            frm.ButtonShowHistory.Visible = true;

            if (frm.ShowDialog() == DialogResult.OK)
            {
                string fullPath = string.Empty;
                string selectedJobFolder = string.Empty;
                string selectedJobName = string.Empty;
                string originalFilePath = string.Empty;

                // The cast to bool assumes every row's Select cell holds a boolean. Both tables
                // create that column as bool and fill it with false.
                List<DataGridViewRow> rows = frm.dataGrid.GetDataGridViewRows();
                IEnumerable<DataGridViewRow> multipleRows =
                        rows.Select(item => new { item, select = (bool)item.Cells[ModifyGlobalConstants.column_Select].Value })
                            .Where(a => a.select)
                            .Select(a => a.item);

                if (multipleRows != null)
                {
                    // Only the first checked row is used. The break stops after it, so any further
                    // checked rows are ignored.
                    foreach (DataGridViewRow row in multipleRows)
                    {
                        try
                        {
                            fullPath = row.Cells[ModifyGlobalConstants.column_FullPath].Value as string;
                            selectedJobFolder = row.Cells[ModifyGlobalConstants.column_JobFolder].Value as string;
                            selectedJobName = row.Cells[ModifyGlobalConstants.column_JobName].Value as string;
                            originalFilePath = row.Cells[ModifyGlobalConstants.column_OriginailFilePath].Value as string;
                            break;
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                // If nothing was checked, fullPath stays empty and the method falls through to
                // Result.Cancelled without opening anything.
                if (!string.IsNullOrEmpty(fullPath))
                {
                    Families families;

                    string jobName = Path.GetFileNameWithoutExtension(fullPath);
                    // The job is registered later only when no saved job already has this name and
                    // this original path. For example, reopening Doors.xml from the same path does
                    // not add a second entry.
                    bool saveJobs = true;
                    if (savedJobsData != null && savedJobsData.SavedJobs != null && savedJobsData.SavedJobs.Count > 0)
                    {
                        IEnumerable<SavedJob> savedJobCollections =
                            savedJobsData.SavedJobs.Where(s => s.JobName.Equals(jobName) && s.JobOriginalFilePath.Equals(fullPath));
                        if (savedJobCollections != null && savedJobCollections.Count() > 0)
                        {
                            saveJobs = false;
                        }
                    }

                    // The job's working copy is selectedJobFolder\selectedJobName.xml. Its
                    // existence decides whether this is a first run or a reopened job.
                    string savejobFile = Path.Combine(selectedJobFolder, selectedJobName + ".xml");

                    if (!Directory.Exists(selectedJobFolder))
                    {
                        Directory.CreateDirectory(selectedJobFolder);
                    }

                    families = new Families();

                    string currentFilePath = string.Empty;
                    // First run: the source library is read, rejected if empty or in the old XML
                    // format, then serialized into the job folder, which becomes the file passed
                    // on to the form.
                    if (!File.Exists(savejobFile))
                    {
                        families = Families.OpenFamiliesLibraryFromPath(fullPath, true);

                        if (families == null)
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageFileIsEmpty"), fullPath),
                                CurrentComponent.Component.DisplayName,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return Result.Cancelled;
                        }
                        else
                        {
                            if (families != null && CommonFunctions.CommonFunctions.CheckIfXmlIsOldVersion(families.XmlInformation))
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageOldVersion"),
                                    originalFilePath, CurrentComponent.Component.DisplayName),
                                    CurrentComponent.Component.DisplayName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                return Result.Cancelled;
                            }

                            ApplicationData.SerializeXmlWithPath(families, savejobFile);
                            currentFilePath = savejobFile;

                            if (saveJobs)
                            {
                                SavedJobsData.SaveJobs(jobName, savejobFile, fullPath);
                            }

                        }
                    }
                    else
                    {
                        // Reopened job: the latest file of the saved job is tried first. If it
                        // fails or yields null, the base job file is tried next, and only if both
                        // fail does the user see the empty-file message.
                        string lastFilePath = SavedJobsData.GetLatestFileofSavedJob(selectedJobFolder, selectedJobName);
                        try
                        {
                            // families.GetType() needs a non-null instance. That is why families
                            // is set to a new Families before this branch.
                            families = (Families)ApplicationData.DeserializeXmlFromPath(families.GetType(), lastFilePath);
                            if (families == null)
                            {
                                if (File.Exists(lastFilePath))
                                {
                                    // When deserialization gives null, the same file is parsed
                                    // again with ParseXMLByXDocumentAndLinque, provided it exists.
                                    families = Families.ParseXMLByXDocumentAndLinque(lastFilePath);
                                }
                            }
                            currentFilePath = lastFilePath;
                        }
                        catch (Exception)
                        {
                            families = null;
                        }

                        if (families == null)
                        {
                            try
                            {
                                // Reset to a fresh instance, because GetType is called on families
                                // and the earlier attempt may have left it null.
                                families = new Families();
                                families = (Families)ApplicationData.DeserializeXmlFromPath(families.GetType(), savejobFile);
                                if (families == null)
                                {
                                    if (File.Exists(savejobFile))
                                    {
                                        families = Families.ParseXMLByXDocumentAndLinque(savejobFile);
                                    }
                                }
                                currentFilePath = savejobFile;
                            }
                            catch (Exception ex)
                            {
                                // The exception text is shown, but execution continues. If
                                // families is still null, the check below cancels the command.
                                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }

                        if (families == null)
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageFileIsEmpty"), fullPath),
                                CurrentComponent.Component.DisplayName,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return Result.Cancelled;
                        }
                    }


                    if (families != null)
                    {
                        // A loaded file with no OFamily entries shows a message instead of the
                        // modify form.
                        if (families.OFamily != null && families.OFamily.Count > 0)
                        {
                            bool isSubjob = false;
                            // The category is the name of the file actually loaded, which for a
                            // reopened job may be a later file rather than the base job file.
                            string xmlCategory = Path.GetFileNameWithoutExtension(currentFilePath);

                            string xmlFile = selectedJobName + ".xml";

                            string sistemType = Path.GetFileNameWithoutExtension(originalFilePath);
                            // Unlike the job folder above, this is relative. For example, original
                            // path ".../Doors.xml" and job "Doors" give "Doors\Doors".
                            string topFolder = sistemType + "\\" + selectedJobName;
                            FormModifyFamilies.TopFolder = topFolder;
                            FormModifyFamilies.JobName = selectedJobName;
                            string jobFolder = topFolder;
                            // A file name that splits into exactly six dash-separated parts, such
                            // as "a-b-c-d-e-f", is treated as a subjob. The subjob gets its own
                            // subfolder, a "/name" suffix in the window title, and is preselected
                            // in the form.
                            string[] jobProperties = xmlCategory.Split(new[] { '-' });

                            //in case it is subjob
                            if (jobProperties != null && jobProperties.Count() == 6)
                            {
                                jobFolder = string.Concat(jobFolder, "\\", xmlCategory);

                                xmlFile = string.Concat(xmlFile, "/", xmlCategory);
                                isSubjob = true;

                            }

                            // These static folder paths are rebuilt on each run from the job
                            // folder, so they follow the job chosen this time.
                            ModifyGlobalConstants.Folder_CurrentMultiConfig = jobFolder + "\\" + ModifyGlobalConstants.Folder_MultiConfig;
                            ModifyGlobalConstants.Folder_CurrentSortFilter = jobFolder + "\\" + ModifyGlobalConstants.Folder_SortFilter;

                            FormModifyFamilies formModify = new FormModifyFamilies(commandData, xmlCategory, families);
                            formModify.OriginalFilePath = fullPath;
                            formModify.bidBrowser.OriginalFilePath = fullPath;
                            FormModifyFamilies.JobDirectory = selectedJobFolder;
                            formModify.Text = formModify.Text + " - " + xmlFile;
                            formModify.XmlInformation = families.XmlInformation;
                            // Configuration is initialized before the subjob is selected.
                            // SetSelected is only called when XmlController was created.
                            formModify.InitializeConfiguration();

                            //in case it is subjob
                            if (isSubjob)
                            {
                                if (formModify.XmlController != null)
                                {
                                    formModify.XmlController.SetSelected(xmlCategory);
                                }
                            }

                            // The dialog result is not used. The command returns Cancelled after
                            // the form closes.
                            formModify.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show(Localization.GetString("messageNoFamilyFile"),
                                ConfigAppDomain.GetComponentDisplayName(),
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }

            return Result.Cancelled;
        }

        private static void FillDictionaryWithJobs(DataLoadConfigurationFields dataLoadConfiguration, Dictionary<string, DataTable> filesDictionary)
        {
        }
    }
}
