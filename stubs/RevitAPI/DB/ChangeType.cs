// Stand-in for the CAD host's API type ChangeType.
namespace Autodesk.Revit.DB
{
    /// <summary>The kind of change an updater is triggered by.</summary>
    public class ChangeType
    {
        internal ChangeType(string kind) { Kind = kind; }

        /// <summary>Stand-in only: "Addition", "Deletion" or "Any".</summary>
        public string Kind { get; }
    }
}
