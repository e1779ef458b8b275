// Stand-in for the CAD host's API type Floor.
namespace Autodesk.Revit.DB
{
    public class Floor : CeilingAndFloor
    {
        private readonly SlabShapeEditor slabShapeEditor = new SlabShapeEditor();
        public SlabShapeEditor GetSlabShapeEditor() => slabShapeEditor;

        /// <summary>Stand-in only: makes the floor inside the document.</summary>
        public Floor(Document document, string name) : base(document, name, BuiltInCategory.OST_Floors) { }

        public FloorType FloorType => Document.GetElement(GetTypeId()) as FloorType;
    }
}
