// Stand-in for the CAD host's API type RoofBase.
namespace Autodesk.Revit.DB
{
    public class RoofBase : HostObject
    {
        /// <summary>Stand-in only: makes the roof inside the document.</summary>
        public RoofBase(Document document, string name) : base(document, name, BuiltInCategory.OST_Roofs) { }

        public RoofType RoofType => Document.GetElement(GetTypeId()) as RoofType;

        private readonly SlabShapeEditor slabShapeEditor = new SlabShapeEditor();
        public SlabShapeEditor GetSlabShapeEditor() => slabShapeEditor;
    }
}
