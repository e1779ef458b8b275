// Stand-in for the CAD host's API type CompoundStructureLayer.
namespace Autodesk.Revit.DB
{
    public class CompoundStructureLayer
    {
        public MaterialFunctionAssignment Function { get; set; }
        public double Width { get; set; }
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The layer's index in its structure.</summary>
        public int LayerId { get; internal set; }

        public CompoundStructureLayer() { }

        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }
    }
}
