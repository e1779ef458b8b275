// Stand-in for the CAD host's API type GeometryInstance.
namespace Autodesk.Revit.DB
{
    /// <summary>A family's geometry placed by a transform; elements here carry none.</summary>
    public abstract class GeometryInstance : GeometryObject
    {
        public abstract Transform Transform { get; }
        public abstract GeometryElement GetInstanceGeometry();
        public abstract GeometryElement GetSymbolGeometry();

        /// <summary>Older API: the geometry of the family.</summary>
        public GeometryElement SymbolGeometry => GetSymbolGeometry();
    }
}
