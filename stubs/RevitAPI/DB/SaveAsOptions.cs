// Stand-in for the CAD host's API type SaveAsOptions.
namespace Autodesk.Revit.DB
{
    public class SaveAsOptions
    {
        public ElementId PreviewViewId { get; set; }
        public bool OverwriteExistingFile { get; set; }
        public bool Rename { get; set; }
    }
}
