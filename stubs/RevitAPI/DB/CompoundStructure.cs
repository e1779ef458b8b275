// Stand-in for the CAD host's API type CompoundStructure.
using System.Collections.Generic;
using System.Linq;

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
        public CompoundStructure(IEnumerable<CompoundStructureLayer> layers)
        {
            this.layers = new List<CompoundStructureLayer>(layers);
            for (int i = 0; i < this.layers.Count; i++)
                this.layers[i].LayerId = i;
        }

        public IList<CompoundStructureLayer> GetLayers() => new List<CompoundStructureLayer>(layers);

        /// <summary>The sum of the layers' widths.</summary>
        public double GetWidth() => layers.Sum(l => l.Width);

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) => new CompoundStructure(layers);

        /// <summary>Stand-in only: a copy with copies of the layers.</summary>
        internal CompoundStructure Copy() => new CompoundStructure(layers.ConvertAll(l => new CompoundStructureLayer(l.Width, l.Function, l.MaterialId)));

        /// <summary>Stand-in only: the structure's core is its structural layers.</summary>
        public bool IsCoreLayer(int layerIdx) => layers[layerIdx].Function == MaterialFunctionAssignment.Structure;
        public void SetLayerWidth(int layerIdx, double width) => layers[layerIdx].Width = width;
        public void SetMaterialId(int layerIdx, ElementId materialId) => layers[layerIdx].MaterialId = materialId;
        public void SetLayerFunction(int layerIdx, MaterialFunctionAssignment function) => layers[layerIdx].Function = function;
    }
}
