// Stand-in for the CAD host's API type DWFXExportOptions (and DWFImageQuality).
namespace Autodesk.Revit.DB
{
    public enum DWFImageQuality { Default, Low, Medium, High }

    public class DWFXExportOptions
    {
        public bool MergedViews { get; set; }
        public DWFImageQuality ImageQuality { get; set; }
    }
}
