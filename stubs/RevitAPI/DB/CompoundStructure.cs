// Stand-in for the CAD host's API type CompoundStructure.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>The layers of a wall, floor or roof type, from exterior to interior.</summary>
    public class CompoundStructure
    {
        private readonly System.Collections.Generic.List<WallSweepInfo> wallSweeps = new System.Collections.Generic.List<WallSweepInfo>();

        /// <summary>Stand-in only: settable, whether the layers vary up the wall.</summary>
        public bool IsVerticallyCompound { get; set; }
        public IList<WallSweepInfo> GetWallSweepsInfo(WallSweepType wallSweepType) => wallSweeps.FindAll(w => w.WallSweepType == wallSweepType);
        public void AddWallSweep(WallSweepInfo wallSweepInfo) => wallSweeps.Add(wallSweepInfo);
        public void ClearWallSweeps(WallSweepType wallSweepType) => wallSweeps.RemoveAll(w => w.WallSweepType == wallSweepType);

        private readonly List<CompoundStructureLayer> layers;

        /// <summary>Stand-in only: the structure of the layers.</summary>
        public CompoundStructure(IEnumerable<CompoundStructureLayer> layers) { this.layers = new List<CompoundStructureLayer>(layers); }

        public IList<CompoundStructureLayer> GetLayers() => new List<CompoundStructureLayer>(layers);
    }
}
