/*
 * Force-closes the separate family browser and DWFx viewer processes by finding every running
 * process with the matching name and killing it.
 */
using System;

namespace Tallenex.Revit.SmartBrowser
{
    public class Utilities
    {
        public static void FamilyBrowserFormShutDown()
        {
            try
            {
                // GetProcessesByName matches the process name without the .exe extension and
                // returns an empty array when none is running, so the loop just does nothing.
                System.Diagnostics.Process[] processeslist = System.Diagnostics.Process.GetProcessesByName("Tallenex.Revit.SmartBrowserExternal");
                foreach (System.Diagnostics.Process proc in processeslist)
                {
                    // The try wraps the whole loop, so if one Kill throws, the remaining processes
                    // are left running and the error is discarded.
                    proc.Kill();
                }
            }
            catch (Exception) { }
        }

        public static void DWFViewerFormShutDown()
        {
            try
            {
                System.Diagnostics.Process[] processeslist = System.Diagnostics.Process.GetProcessesByName("Tallenex.Revit.SmartBrowserDwfxViewer");
                foreach (System.Diagnostics.Process proc in processeslist)
                {
                    proc.Kill();
                }
            }
            catch (Exception) { }
        }
    }
}
