// Stand-in for the CAD host's API type PartMaker.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class PartMaker
    {
        private readonly List<ElementId> sourceIds;

        internal PartMaker(ICollection<ElementId> sourceIds) { this.sourceIds = new List<ElementId>(sourceIds); }

        public ICollection<ElementId> GetSourceElementIds() => new List<ElementId>(sourceIds);
    }
}
