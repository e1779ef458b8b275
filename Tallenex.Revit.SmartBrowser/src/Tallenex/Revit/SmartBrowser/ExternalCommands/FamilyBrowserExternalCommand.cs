/*
 * Launches a separate executable found next to this assembly and returns at once without waiting
 * for it.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using System.Diagnostics;
using Autodesk.Revit.ApplicationServices;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    [Regeneration(RegenerationOption.Manual), Transaction(TransactionMode.Automatic)]
    public class FamilyBrowserExternalCommand
    {
        public Autodesk.Revit.UI.Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //New Process doesn't need create new revit session
            Process familyBrowserXml = new Process();

            string dllFile = this.GetType().Assembly.Location;
            // Example: "...\Tallenex.Revit.SmartBrowser.dll" becomes
            // "...\Tallenex.Revit.SmartBrowserExternal.exe" in the same folder. If the assembly
            // file has another name, the path is left unchanged.
            dllFile = dllFile.Replace("Tallenex.Revit.SmartBrowser.dll", "Tallenex.Revit.SmartBrowserExternal.exe");

            familyBrowserXml.StartInfo.FileName = dllFile;
            familyBrowserXml.StartInfo.CreateNoWindow = true;
            // Start does not wait for the process, but it throws if the file cannot be started, so
            // Succeeded is reached only after a launch.
            familyBrowserXml.Start();

            return Result.Succeeded;
        }
    }
}
