// Stand-in for the CAD host's API type Segment.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A pipe segment (material and schedule) with its sizes.</summary>
    public class Segment : Element
    {
        private readonly List<MEPSize> sizes = new List<MEPSize>();

        /// <summary>Stand-in only: makes the segment inside the document.</summary>
        public Segment(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }

        public ICollection<MEPSize> GetSizes() => new List<MEPSize>(sizes);
        public void AddSize(MEPSize size) => sizes.Add(size);
    }
}
