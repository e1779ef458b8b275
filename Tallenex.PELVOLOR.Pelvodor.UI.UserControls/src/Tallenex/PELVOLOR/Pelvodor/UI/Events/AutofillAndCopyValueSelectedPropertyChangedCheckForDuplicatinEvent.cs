using Prism.Events;

namespace Tallenex.PELVOLOR.Pelvodor.UI.Events
{
    /// <summary>Published when a target property of a row changes, so the dialog checks for duplicates.</summary>
    public class AutofillAndCopyValueSelectedPropertyChangedCheckForDuplicatinEvent : PubSubEvent
    {
    }
}
