/*
 * Launches and locates a separate DWFX viewer executable that sits next to this add-in's DLL. The
 * start and show methods build its command line from four localized strings and any DWFX paths,
 * then start the process without waiting for it. The other methods find the running viewer by its
 * process name and report whether it runs, whether it has a main window, or return that window's
 * handle as a boxed int. Each lookup uses only the first process with that name. Failures in
 * starting or finding the process are caught and become null, false or nothing rather than
 * exceptions.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows.Forms;

using System.IO;

using System.Diagnostics;
using System.Reflection;


using LoadFamily.XMLDataClases;
using Tallenex.Gui.Forms;

namespace Tallenex.Revit.SmartBrowser.DwfxManager
{
    public class DwfxExternalFormManager
    {
        #region Dwfx Functions
        /// <summary>
        /// Starts the external DWFX viewer process.
        /// </summary>
        public static void StartHiddenDwfxViewForm()
        {
            try
            {
                // The viewer's first argument is one quoted token of four localized labels joined
                // by "+++++", e.g. "Viewer+++++Select file+++++Select view+++++Close".
                string parametersString = "\"" + Mui.Localization.GetString("DdwfForm") + "+++++" +
                                                Mui.Localization.GetString("labelSelectDWFXFile") + "+++++" +
                                                Mui.Localization.GetString("labelSelectView") + "+++++" +
                                                Mui.Localization.GetString("buttonClose") + "\"";

                Process startExternal = new Process();
                string assemblyPath = Assembly.GetExecutingAssembly().Location;
                // The viewer path comes from this assembly's location, e.g.
                // C:\Addins\Tallenex.Revit.SmartBrowser.dll becomes
                // C:\Addins\Tallenex.Revit.SmartBrowserDwfxViewer.exe. Both files must keep these names.
                assemblyPath = assemblyPath.Replace("Tallenex.Revit.SmartBrowser.dll", "Tallenex.Revit.SmartBrowserDwfxViewer.exe");
                startExternal.StartInfo.FileName = assemblyPath;

                startExternal.StartInfo.Arguments = parametersString;

                startExternal.StartInfo.CreateNoWindow = true;
                // With UseShellExecute true the system shell starts the viewer, and CreateNoWindow
                // has no effect; the show methods below set it to false.
                startExternal.StartInfo.UseShellExecute = true;

                // Start does not wait for the viewer; a caller that needs its window polls with
                // GetStartedProcessWithProceseCountCheckLoopHWND or GetStartedProcessHWND.
                startExternal.Start();
            }
            catch { }
        }

        /// <summary>
        /// Sleeps threadSleepTime ms, then checks repeatedly with no delay for up to another
        /// threadSleepTime ms. It returns the boxed handle once a viewer window exists, or null
        /// when none comes in that time or on an exception.
        /// </summary>
        public static object GetStartedProcessWithProceseCountCheckLoopHWND(int threadSleepTime)
        {
            try
            {
                System.Threading.Thread.Sleep(threadSleepTime);
                Process[] explorerProcess;
                DateTime giveUpTime = DateTime.Now.AddMilliseconds(threadSleepTime);
                while (true)
                {
                    if (DateTime.Now > giveUpTime)
                    {
                        return null;
                    }
                    // Only the first process named Tallenex.Revit.SmartBrowserDwfxViewer is used,
                    // so with several viewers running, the handle comes from whichever the system
                    // lists first.
                    explorerProcess = Process.GetProcessesByName("Tallenex.Revit.SmartBrowserDwfxViewer");
                    if (explorerProcess.Count() > 0)
                    {
                        // WaitForInputIdle(-1) waits with no time limit until the viewer is idle
                        // for input; the deadline is checked only at the top of each pass.
                        explorerProcess[0].WaitForInputIdle(-1);
                        int mainDwgHWND = explorerProcess[0].MainWindowHandle.ToInt32();

                        if (mainDwgHWND > 0)
                        {
                            break;
                        }
                    }
                }

                // The handle is read again and boxed as an int, so a caller must unbox it to int.
                return explorerProcess[0].MainWindowHandle.ToInt32();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes one look: it waits at most 1 ms for the first viewer to be idle, then returns its
        /// non-zero main window handle boxed as an int, or else null. Unlike the polling loop, any
        /// non-zero value counts here, including negative ones.
        /// </summary>
        public static object GetStartedProcessHWND()
        {
            try
            {
                Process[] explorerProcess = Process.GetProcessesByName("Tallenex.Revit.SmartBrowserDwfxViewer");
                if (explorerProcess.Count() > 0)
                {
                    explorerProcess[0].WaitForInputIdle(1);
                    int mainDwgHWND = explorerProcess[0].MainWindowHandle.ToInt32();
                    if (mainDwgHWND != 0)
                    {
                        return explorerProcess[0].MainWindowHandle.ToInt32();
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        public static void ShowDwfxViewForm(oFamily SelectedFamily)
        {
            if (!Progress.IsShown)
            {
                Progress.Show(Mui.Localization.GetString("messageBoxCaptionPreparingContent"), true);
            }

            try
            {
                Process startExternal = new Process();
                string assemblyPath = Assembly.GetExecutingAssembly().Location;
                assemblyPath = assemblyPath.Replace("Tallenex.Revit.SmartBrowser.dll", "Tallenex.Revit.SmartBrowserDwfxViewer.exe");
                startExternal.StartInfo.FileName = assemblyPath;

                string parametersString = "\"" + Mui.Localization.GetString("DdwfForm") + "+++++" + 
                                                Mui.Localization.GetString("labelSelectDWFXFile") + "+++++" + 
                                                Mui.Localization.GetString("labelSelectView") + "+++++" + 
                                                Mui.Localization.GetString("buttonClose") + "\"";

                // An explicit oPathDWFX wins. Otherwise a local family (fromWeb false) uses a file
                // next to its family file if one exists: oPath C:\Lib\Door.rfa gives
                // C:\Lib\Door.rfa.dwfx. A web family with no oPathDWFX gets no path here.
                if (!string.IsNullOrEmpty(SelectedFamily.oPathDWFX) || (!SelectedFamily.fromWeb && string.IsNullOrEmpty(SelectedFamily.oPathDWFX) && File.Exists(SelectedFamily.oPath + ".dwfx")))
                {
                    if (!string.IsNullOrEmpty(SelectedFamily.oPathDWFX))
                    {
                        parametersString += " \"" + SelectedFamily.oPathDWFX + "\"";
                    }
                    else
                    {
                        parametersString += " \"" + SelectedFamily.oPath + ".dwfx\"";
                    }
                }

                // Every entry of DWFXFiles follows as its own quoted argument, after the path
                // chosen above if there is one.
                if ((SelectedFamily.DWFXFiles != null) && (SelectedFamily.DWFXFiles.Count > 0))
                {
                    for (int i = 0; i < SelectedFamily.DWFXFiles.Count; i++)
                    {
                        parametersString += (" \"" + SelectedFamily.DWFXFiles[i] + "\"");
                    }
                }

                startExternal.StartInfo.Arguments = parametersString;

                startExternal.StartInfo.CreateNoWindow = true;
                // UseShellExecute false starts the exe directly, so CreateNoWindow applies here.
                startExternal.StartInfo.UseShellExecute = false;

                startExternal.Start();
                
            }
            catch { }

            // Progress is hidden whenever it is shown at this point, including when it was already
            // shown before the call and when starting the viewer failed.
            if (Progress.IsShown)
            {
                Progress.Hide(true);
            }

        }

        /// <summary>
        /// Does the same launch for a single path; a null or empty path starts the viewer with only
        /// the label argument.
        /// </summary>
        public static void ShowDwfxViewForm(string dwfxPath)
        {
            if (!Progress.IsShown)
            {
                Progress.Show(Mui.Localization.GetString("messageBoxCaptionPreparingContent"), true);
            }

            try
            {
                Process startExternal = new Process();
                string assemblyPath = Assembly.GetExecutingAssembly().Location;
                assemblyPath = assemblyPath.Replace("Tallenex.Revit.SmartBrowser.dll", "Tallenex.Revit.SmartBrowserDwfxViewer.exe");
                startExternal.StartInfo.FileName = assemblyPath;

                string parametersString = "\"" + Mui.Localization.GetString("DdwfForm") + "+++++" + 
                                                Mui.Localization.GetString("labelSelectDWFXFile") + "+++++" + 
                                                Mui.Localization.GetString("labelSelectView") + "+++++" + 
                                                Mui.Localization.GetString("buttonClose") + "\"";

                if (!string.IsNullOrEmpty(dwfxPath))
                {
                    parametersString += " \"" + dwfxPath + "\"";
                }
                
                startExternal.StartInfo.Arguments = parametersString;

                startExternal.StartInfo.CreateNoWindow = true;
                startExternal.StartInfo.UseShellExecute = false;

                startExternal.Start();

            }
            catch { }

            if (Progress.IsShown)
            {
                Progress.Hide(true);
            }

        }

        /// <summary>
        /// Returns true only when the first viewer process has not exited and has a non-zero main
        /// window handle; a process still creating its window gives false.
        /// </summary>
        internal static bool CheckForDwfViewerProcesVisible()
        {
            try
            {
                Process[] explorerProcess = Process.GetProcessesByName("Tallenex.Revit.SmartBrowserDwfxViewer");
                if (explorerProcess.Count() > 0)
                {
                    if (!explorerProcess[0].HasExited)
                    {
                        int mainDwgHWND = explorerProcess[0].MainWindowHandle.ToInt32();
                        if (mainDwgHWND != 0)
                        {
                            return true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Works like CheckForDwfViewerProcesVisible, but returns the handle boxed as an int when
        /// it is above zero, and null otherwise.
        /// </summary>
        internal static object CheckForDwfViewerProcesVisibleAndReturnHWND()
        {
            try
            {
                Process[] explorerProcess = Process.GetProcessesByName("Tallenex.Revit.SmartBrowserDwfxViewer");
                if (explorerProcess.Count() > 0)
                {
                    if (!explorerProcess[0].HasExited)
                    {
                        int mainDwgHWND = explorerProcess[0].MainWindowHandle.ToInt32();
                        
                        if (mainDwgHWND > 0)
                        {
                            return mainDwgHWND;
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
            return null;
        }

        /// <summary>
        /// Returns true when the first viewer process has not exited, whatever its window state. If
        /// HasExited throws, for example for a process this one cannot open, the catch gives false.
        /// </summary>
        internal static bool CheckForDwfViewerProces()
        {
            try
            {
                Process[] explorerProcess = Process.GetProcessesByName("Tallenex.Revit.SmartBrowserDwfxViewer");
                if (explorerProcess.Count() > 0)
                {
                    if (!explorerProcess[0].HasExited)
                    {
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {

            }
            return false;
        }
	    #endregion
    }
}
