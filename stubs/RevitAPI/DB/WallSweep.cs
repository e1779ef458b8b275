// Stand-in for the CAD host's API type WallSweep.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A sweep or reveal placed along walls.</summary>
    public class WallSweep : HostObject
    {
        private readonly List<ElementId> hostIds;

        /// <summary>Stand-in only: makes the sweep on the walls inside the document.</summary>
        public WallSweep(Document document, IEnumerable<ElementId> hostIds) : base(document, "Wall Sweep", BuiltInCategory.OST_Cornices)
        {
            this.hostIds = new List<ElementId>(hostIds);
        }

        public IList<ElementId> GetHostIds() => new List<ElementId>(hostIds);
    }
}
