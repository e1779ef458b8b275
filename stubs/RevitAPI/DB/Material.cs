// Stand-in for the CAD host's API type Material.
namespace Autodesk.Revit.DB
{
    public class Material : Element
    {
        /// <summary>Stand-in only: makes the material inside the document.</summary>
        public Material(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }

        public static ElementId Create(Document document, string name) => new Material(document, name).Id;

        public Color Color { get; set; }

        /// <summary>Stand-in only: settable, the element holding the material's structural
        /// properties (its density).</summary>
        public ElementId StructuralAssetId { get; set; } = ElementId.InvalidElementId;
        public Color CutForegroundPatternColor { get; set; }
        public Color SurfaceForegroundPatternColor { get; set; }
    }
}
