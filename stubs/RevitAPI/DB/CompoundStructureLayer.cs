// Stand-in for the CAD host's API type CompoundStructureLayer.
namespace Autodesk.Revit.DB
{
    public class CompoundStructureLayer
    {
        public MaterialFunctionAssignment Function { get; set; }
        public double Width { get; set; }
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
    }
}
