// Stand-in for the CAD host's API type TaskDialogShowingEventArgs.
namespace Autodesk.Revit.UI.Events
{
    public class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        public TaskDialogShowingEventArgs(string dialogId, string message) : base(dialogId) { Message = message; }

        public string Message { get; }
    }
}
