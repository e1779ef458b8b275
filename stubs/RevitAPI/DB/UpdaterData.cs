// Stand-in for the CAD host's API type UpdaterData.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>What changed, handed to an updater; nothing triggers updaters here.</summary>
    public class UpdaterData
    {
        private readonly Document document;
        private readonly ICollection<ElementId> added, modified, deleted;

        private UpdaterData() { }

        /// <summary>Stand-in only: the changes to the document, as a host would hand them over.</summary>
        public UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            this.document = document;
            this.added = added;
            this.modified = modified;
            this.deleted = deleted;
        }

        public Document GetDocument() => document;
        public ICollection<ElementId> GetAddedElementIds() => new List<ElementId>(added);
        public ICollection<ElementId> GetModifiedElementIds() => new List<ElementId>(modified);
        public ICollection<ElementId> GetDeletedElementIds() => new List<ElementId>(deleted);
    }
}
