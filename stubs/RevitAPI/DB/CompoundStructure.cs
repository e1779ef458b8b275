// Stand-in for the CAD host's API type CompoundStructure.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>The layers of a wall, floor or roof type, from exterior to interior.</summary>
    public class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> layers;

        /// <summary>Stand-in only: the structure of the layers.</summary>
        public CompoundStructure(IEnumerable<CompoundStructureLayer> layers) { this.layers = new List<CompoundStructureLayer>(layers); }

        public IList<CompoundStructureLayer> GetLayers() => new List<CompoundStructureLayer>(layers);
    }
}
