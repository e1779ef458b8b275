/*
 * Writes the browser's text logs. ShowCreatedLog writes a timestamped error log under application
 * data and asks the user whether to open it. WriteEntryOfLoadedFamily appends a record of loaded
 * families, placed beside a company XML file when the install parameters name one. The exception
 * and message writers append to GlobalParameters.logFile, and DeleteLogFile removes that file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Linq;
using Tallenex.Mui;
using Tallenex.Products;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.CgTraderWeb;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.LE.NetworkLicense.Classes;

namespace Tallenex.Revit.SmartBrowser.LoggerUtilities
{
    public class LoggingUtilities
    {
        public static void ShowCreatedLog(string logName, string message)
        {
            string FamilyCreatedLog = string.Empty;
            // The message gets a leading timestamp plus a blank line, and WriteToLogFile adds the
            // current date and time again above it.
            FamilyCreatedLog = CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now,false) + "\r\n\r\n";
            FamilyCreatedLog +=message;

            string path = ApplicationData.GetFileName(logName, ApplicationData.FileExistsAction.Overwrite);
   
            try
            {
                LoggingUtilities.WriteToLogFile(FamilyCreatedLog, path);
                if (File.Exists(path))
                {
                    //inform user of created status and option to open the file
                    if (MessageBox.Show("During family modifications some errors occured. Do you want to see log file?", CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // The file is opened on a thread-pool thread, so this method does not wait
                        // for the associated program to start.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(LoggingUtilities.OpenLogFile), path);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while writing or opening the log are reported to the user rather than
                // thrown.
                MessageBox.Show("Log file show error:\n" + ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds one line from a localized template filled with a timestamp, the machine name and
        /// the family names, then appends it. Any error, including a missing target folder, is
        /// ignored silently.
        /// </summary>
        public static void WriteEntryOfLoadedFamily(string loadedFamilyNames)
        {
            try
            {
                string currentMachine = System.Environment.MachineName;
                string familyLoadedLog = string.Format(Localization.GetString("messageLoadedFamily"),
                    CgTraderWeb.Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true),currentMachine,loadedFamilyNames);

                string path = ApplicationData.GetFileName("Log_LoadedFamilies.txt", ApplicationData.FileExistsAction.Overwrite);
  
                try
                {
                    var parseInstall =  new InstallArgsParser(CurrentPackage.InstalledPackage);
                    if(parseInstall.Parameters != null)
                    {
                        // When the install parameters hold a CompanyXmlPath, the log moves next to
                        // that file; "D:\Shared\company.xml" gives
                        // "D:\Shared\Log_LoadedFamilies.txt". The first matching parameter wins.
                        if(parseInstall.Parameters.Any(x => x != null && x.Key != null && x.Key == "CompanyXmlPath"))
                        {
                            var companyXML = parseInstall.Parameters.Find(x => x != null && x.Key == "CompanyXmlPath").Value;
                            companyXML = System.IO.Path.GetDirectoryName(companyXML);
                            path = System.IO.Path.Combine(companyXML, "Log_LoadedFamilies.txt");
                        }
                    }
                }
                catch{}

                // Nothing is written if the chosen folder does not exist; the folder is never
                // created.
                if (!string.IsNullOrWhiteSpace(path) && System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path)))
                {
                    // StreamWriter with append true keeps earlier entries and creates the file if
                    // it is absent.
                    using (StreamWriter sw = new StreamWriter(path, true))
                    {
                        sw.WriteLine(familyLoadedLog);
                    }
                }
            }
            catch {}
        }

        /// <summary>
        /// Thread-pool callback: stateInfo must be the log path string. Starting a process with a
        /// file path opens it with the program associated with that file type.
        /// </summary>
        static void OpenLogFile(Object stateInfo)
        {
            String logPath = (String)stateInfo;
            System.Diagnostics.Process.Start(logPath);
        }

        private static void WriteToLogFile(string logFileMessage, string logFile)
        {
            using (StreamWriter sw = new StreamWriter(logFile, true))
            {
                sw.WriteLine("\r\n" + DateTime.Now.ToString() + "\r\n" + logFileMessage);
            }
        }

        /// <summary>
        /// Appends an entry to the shared log in this order: "Exception Caught", the families
        /// count, the time, the .rfa path and the message.
        /// </summary>
        public static void WriteToLogFile(string logFileMessage, string rfaFilePath, int familiesCount)
        {
            StreamWriter sw = new StreamWriter(GlobalParameters.logFile, true);
            sw.WriteLine("\r\n" + "Exception Caught" + "\r\n" + familiesCount + "\r\n" +
                DateTime.Now.ToString() + "\r\n" + rfaFilePath + "\r\n" + logFileMessage + "\r\n");
            sw.Close();
        }

        /// <summary>
        /// Same shared log, but the message comes before the .rfa path and no count is written.
        /// </summary>
        public static void WriteToLogFileMessage(string logFileMessage, string rfaFilePath)
        {
            StreamWriter sw = new StreamWriter(GlobalParameters.logFile, true);
            sw.WriteLine("\r\n" + DateTime.Now.ToString() + "\r\n" + logFileMessage + "\r\n" + rfaFilePath + "\r\n");
            sw.Close();
        }

        /// <summary>
        /// Errors while deleting are ignored, so a locked or missing log simply stays as it is.
        /// </summary>
        public static void DeleteLogFile()
        {
            try
            {
                if (File.Exists(GlobalParameters.logFile))
                {
                    InputOutputUtilities.DeleteFile(GlobalParameters.logFile);
                }
            }
            catch
            { 
            }
        }
    }
}
