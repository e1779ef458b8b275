// Stand-in for the CAD host's API type SlabShapeEditor.
namespace Autodesk.Revit.DB
{
    /// <summary>Edits the shape of a slab; slabs here keep their shape unless Enable is called.</summary>
    public class SlabShapeEditor
    {
        internal SlabShapeEditor() { }

        public bool IsEnabled { get; private set; }
        public void Enable() => IsEnabled = true;
        public void ResetSlabShape() => IsEnabled = false;
    }
}
