// Stand-in for the CAD host's API type DialogBoxShowingEventArgs.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class DialogBoxShowingEventArgs : EventArgs
    {
        public DialogBoxShowingEventArgs(string dialogId) { DialogId = dialogId; }

        public string DialogId { get; }

        /// <summary>Older API: the dialog's help id (none here).</summary>
        public int HelpId => -1;

        /// <summary>The host here shows no dialogs of its own, so there is nothing to answer.</summary>
        public bool OverrideResult(int resultCode) => true;
    }
}
