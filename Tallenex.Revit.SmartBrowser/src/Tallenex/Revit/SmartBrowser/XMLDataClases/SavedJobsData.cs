/*
 * Keeps the list of saved jobs, persisted as one XML file through ApplicationData. Static helpers
 * load, append to and overwrite that list, and find or delete a job's files on disk. The appending
 * SaveJobs goes through GetExistingSavedJobs, which always returns a usable object, so a load
 * failure becomes an empty list rather than an exception. The history helpers share one rule for
 * spotting backup files among the top-level .xml files of a job folder: no underscore in the name,
 * and exactly six parts when it is split on hyphens. Many steps sit inside empty catch blocks, so
 * their failures produce no message.
 */
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.XMLDataClases
{
    /// <summary>
    /// Classes for Save Jobs Data
    /// </summary>
    public class SavedJobsData
    {
        /// <summary>
        /// Starts as an empty list; the second constructor replaces it only with a non-null list.
        /// </summary>
        public List<SavedJob> SavedJobs = new List<SavedJob>();

        #region Constructors
        public SavedJobsData()
        {
        }

        public SavedJobsData(List<SavedJob> savedJobs)
        {
            if (savedJobs != null)
                SavedJobs = savedJobs;
        }
        #endregion

        /// <summary>
        /// Method for Save Jobs
        /// </summary>
        #region SaveJobs
        public static void SaveJobs(string jobName, string originalJobPath, string originalFilePath)
        {
            try
            {
                // The whole stored list is loaded and rewritten with the new job appended. No
                // check is made for an existing job with the same name or paths, so saving the
                // same job twice adds two entries. Any failure while loading, building or writing
                // is swallowed.
                SavedJobsData existingData = GetExistingSavedJobs();
                SavedJob newJob = new SavedJob(jobName, originalJobPath, originalFilePath);
                existingData.SavedJobs.Add(newJob);
                ApplicationData.SerializeXml(existingData, ModifyGlobalConstants.File_SavedJobs);
            }
            catch
            {
            }
        }

        public static void SaveJobs(SavedJobsData savedJobs)
        {
            try
            {
                // Nothing is written for a null argument or null list, and the stored file then keeps
                // whatever it held before.
                if (savedJobs != null && savedJobs.SavedJobs != null)
                {
                    ApplicationData.SerializeXml(savedJobs, ModifyGlobalConstants.File_SavedJobs);
                }
            }
            catch
            {
            }
        }

        public static SavedJobsData GetExistingSavedJobs()
        {
            SavedJobsData result = new SavedJobsData();

            try
            {
                // The throwaway instance only supplies the type to deserialise. Any exception, or
                // a result that is not a SavedJobsData, leaves null here, and null is replaced
                // just below.
                result = ApplicationData.DeserializeXml(result.GetType(), ModifyGlobalConstants.File_SavedJobs) as SavedJobsData;
            }
            catch
            {
                result = null;
            }

            if (result == null)
                result = new SavedJobsData();

            // Neither the returned object nor its list is ever null, so callers can add to
            // SavedJobs directly.
            if (result.SavedJobs == null)
                result.SavedJobs = new List<SavedJob>();

            return result;
        }

        public static List<string> GetAllBackUpFiles(string jobFolder)
        {
            List<string> result = new List<string>();
            try
            {
                // A missing folder makes GetFiles throw, and the catch then returns an empty list,
                // so callers always get a non-null result.
                string[] files = Directory.GetFiles(jobFolder, "*.xml", SearchOption.TopDirectoryOnly);
                if (files != null && files.Count() > 0)
                {
                    foreach (string one in files)
                    {
                        string oneJustFileName = one.Split('\\').Last();
                        // A file counts as a backup only if its name, extension included, has no
                        // underscore and splits into exactly six parts on hyphens, which means
                        // five hyphens. So "a-b-c-d-e-f.xml" passes, while "a-b-c.xml" and
                        // "a_b-c-d-e-f-g.xml" do not. The name is cut at backslashes, so this
                        // expects Windows-style paths.
                        string[] splitName = oneJustFileName.Split('_');
                        if (splitName != null && splitName.Count() == 1)
                        {
                            string onelastName = one.Split('\\').Last();
                            string[] lastName = onelastName.Split('-');
                            if (lastName != null && lastName.Count() == 6)
                            {
                                result.Add(one);
                            }
                        }
                    }
                }

            }
            catch
            {
                result = new List<string>();
            }

            return result;
        }


        //method delete all not original modify files
        public static void DeleteAllByFileName(string filePath)
        {
            #region delete top files

            // The companion folder and the prefixed files are all derived from the job file's name
            // without extension.
            string folderJob = Path.GetDirectoryName(filePath);
            string jobName = Path.GetFileNameWithoutExtension(filePath);

            //delete job file
            InputOutputUtilities.DeleteFile(filePath);
            //delete multiconfig folder
            string path_folderMC = Path.Combine(folderJob, jobName);
            if (Directory.Exists(path_folderMC))
            {
                // Folder removal errors are ignored, so a locked folder is left in place while the
                // steps after it still run.
                try { Directory.Delete(path_folderMC, true); }
                catch { }
            }

            //delete p+jobname file
            string filePath_p = ModifyGlobalConstants._prefix_sp + jobName + ".xml";
            // The prefixed name is resolved through ApplicationData.GetFileName rather than
            // combined with the job folder, so it need not sit beside the job file.
            filePath_p = ApplicationData.GetFileName(filePath_p, ApplicationData.FileExistsAction.NoActionIfFileExists);
            InputOutputUtilities.DeleteFile(filePath_p);

            //delete g+jobname file
            string filePath_g = ModifyGlobalConstants._prefix_sg + jobName + ".xml";
            filePath_g = ApplicationData.GetFileName(filePath_g, ApplicationData.FileExistsAction.NoActionIfFileExists);
            InputOutputUtilities.DeleteFile(filePath_g);

            #endregion
        }

        //delete all top files location
        public static void DeleteAllTopFilesofSavedJob(string jobFolder, string jobName)
        {
            string filePath = Path.Combine(jobFolder, jobName + ".xml");

            #region delete top files
            //delete p+jobname file
            string filePath_p = ModifyGlobalConstants._prefix_sp + jobName + ".xml";
            // This removes only the prefixed companion files, for the job itself and for each
            // backup-named file in jobFolder; the job file, the backups and any folders stay.
            filePath_p = ApplicationData.GetFileName(filePath_p, ApplicationData.FileExistsAction.NoActionIfFileExists);
            InputOutputUtilities.DeleteFile(filePath_p);

            //delete g+jobname file
            string filePath_g = ModifyGlobalConstants._prefix_sg + jobName + ".xml";
            filePath_g = ApplicationData.GetFileName(filePath_g, ApplicationData.FileExistsAction.NoActionIfFileExists);
            InputOutputUtilities.DeleteFile(filePath_g);
            #endregion

            //delete back up files
            #region history files
            try
            {
                string[] files = Directory.GetFiles(jobFolder, "*.xml", SearchOption.TopDirectoryOnly);
                if (files != null && files.Count() > 0)
                {
                    foreach (string one in files)
                    {
                        string oneJustFileName = one.Split('\\').Last();
                        string[] splitName = oneJustFileName.Split('_');
                        if (splitName != null && splitName.Count() == 1)
                        {
                            string onelastName = one.Split('\\').Last();
                            string[] lastName = onelastName.Split('-');
                            if (lastName != null && lastName.Count() == 6)
                            {
                                // The backup's own name without .xml takes the place of the job
                                // name when the companion file names are built.
                                string historyFileName = one.Split('\\').Last().Replace(".xml", "");
                                //delete p+jobname file
                                filePath_p = ModifyGlobalConstants._prefix_sp + historyFileName + ".xml";
                                filePath_p = ApplicationData.GetFileName(filePath_p, ApplicationData.FileExistsAction.NoActionIfFileExists);
                                InputOutputUtilities.DeleteFile(filePath_p);

                                //delete g+jobname file
                                filePath_g = ModifyGlobalConstants._prefix_sg + historyFileName + ".xml";
                                filePath_g = ApplicationData.GetFileName(filePath_g, ApplicationData.FileExistsAction.NoActionIfFileExists);
                                InputOutputUtilities.DeleteFile(filePath_g);
                            }
                        }
                    }
                }

            }
            catch
            {
            }
            #endregion
        }

        //delete all the files location
        public static void DeleteAllFilesofSavedJob(string jobFolder, string jobName)
        {
            string filePath = Path.Combine(jobFolder, jobName + ".xml");

            #region delete top files
            //delete p+jobname file
            string filePath_p = ModifyGlobalConstants._prefix_sp + jobName + ".xml";
            // Removes the job's companion files, the job file and the MultiConfig folder, then
            // every top-level .xml in jobFolder, together with the companions and same-named
            // folders of those that match the backup rule.
            filePath_p = ApplicationData.GetFileName(filePath_p, ApplicationData.FileExistsAction.NoActionIfFileExists);
            InputOutputUtilities.DeleteFile(filePath_p);

            //delete g+jobname file
            string filePath_g = ModifyGlobalConstants._prefix_sg + jobName + ".xml";
            filePath_g = ApplicationData.GetFileName(filePath_g, ApplicationData.FileExistsAction.NoActionIfFileExists);
            InputOutputUtilities.DeleteFile(filePath_g);

            //delete job file
            if (File.Exists(filePath))
            {
                InputOutputUtilities.DeleteFile(filePath);
            }

            // Here the multi-config folder has a fixed name under jobFolder, whereas
            // DeleteAllByFileName removes a folder named after the job.
            string path_folderMC = Path.Combine(jobFolder, ModifyGlobalConstants.Folder_MultiConfig);
            //delete multiconfig folder
            if (Directory.Exists(path_folderMC))
            {
                try { Directory.Delete(path_folderMC, true); }
                catch { }
            }
            #endregion

            //delete back up files
            #region history files
            try
            {
                string[] files = Directory.GetFiles(jobFolder, "*.xml", SearchOption.TopDirectoryOnly);
                if (files != null && files.Count() > 0)
                {
                    // Every .xml file in the folder is deleted, whether or not it matches the
                    // backup rule. The name checks that follow only use the path string, so they
                    // still work after the file is gone.
                    foreach (string one in files)
                    {
                        //delete job file
                        InputOutputUtilities.DeleteFile(one);

                        string oneJustFileName = one.Split('\\').Last();
                        string[] splitName = oneJustFileName.Split('_');
                        if (splitName != null && splitName.Count() == 1)
                        {
                            string onelastName = one.Split('\\').Last();
                            string[] lastName = onelastName.Split('-');
                            if (lastName != null && lastName.Count() == 6)
                            {
                                string historyFileName = one.Split('\\').Last().Replace(".xml", "");
                                //delete p+jobname file
                                filePath_p = ModifyGlobalConstants._prefix_sp + historyFileName + ".xml";
                                filePath_p = ApplicationData.GetFileName(filePath_p, ApplicationData.FileExistsAction.NoActionIfFileExists);
                                InputOutputUtilities.DeleteFile(filePath_p);

                                //delete g+jobname file
                                filePath_g = ModifyGlobalConstants._prefix_sg + historyFileName + ".xml";
                                filePath_g = ApplicationData.GetFileName(filePath_g, ApplicationData.FileExistsAction.NoActionIfFileExists);
                                InputOutputUtilities.DeleteFile(filePath_g);

                                //delete history folder
                                string path_historyFolder = Path.Combine(jobFolder, historyFileName);
                                // A folder named after the backup, beside it in jobFolder, is
                                // removed as well.
                                if (Directory.Exists(path_historyFolder))
                                {
                                    try { Directory.Delete(path_historyFolder, true); }
                                    catch { }
                                }
                            }
                        }
                    }
                }

            }
            catch
            {
            }
            #endregion
        }

        //get latest mofified file path
        public static string GetLatestFileofSavedJob(string jobFolder, string jobName)
        {
            // Falls back to jobName.xml in jobFolder when no backup-named file exists or listing
            // fails; jobName has no other use here.
            string result = Path.Combine(jobFolder, jobName + ".xml");
            List<string> fileList = new List<string>();

            #region history files
            try
            {
                string[] files = Directory.GetFiles(jobFolder, "*.xml", SearchOption.TopDirectoryOnly);
                if (files != null && files.Count() > 0)
                {
                    foreach (string one in files)
                    {
                        string oneJustFileName = one.Split('\\').Last();
                        string[] splitName = oneJustFileName.Split('_');
                        if (splitName != null && splitName.Count() == 1)
                        {
                            string onelastName = one.Split('\\').Last();
                            string[] lastName = onelastName.Split('-');
                            if (lastName != null && lastName.Count() == 6)
                            {
                                fileList.Add(one);
                            }
                        }
                    }
                }

                if (fileList.Count > 0)
                {
                    // Picks the backup with the newest last-write time, and because the test is
                    // strict, a tie keeps the file listed first. For example, of files last
                    // written at 10:00 and 11:00, the 11:00 one is returned.
                    DateTime latestFile = DateTime.MinValue;
                    foreach (string one in fileList)
                    {
                        DateTime lastDate = File.GetLastWriteTime(one);
                        if (latestFile < lastDate)
                        {
                            latestFile = lastDate;
                            result = one;
                        }
                    }
                }
            }
            catch
            {
            }
            #endregion

            // If an error occurs partway through, whatever path was chosen up to that point is
            // returned, which may be the fallback.
            return result;
        }
        #endregion
    }
}
