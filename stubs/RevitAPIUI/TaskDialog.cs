// Stand-in for the CAD host's API type TaskDialog.
using System;

namespace Autodesk.Revit.UI
{
    /// <summary>Prints the dialog to the console instead of showing it.</summary>
    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine("task dialog: " + title + ": " + mainInstruction);
            return TaskDialogResult.Close;
        }
    }
}
