// Stand-in for the CAD host's API type ImageExportOptions (and the enums it takes).
namespace Autodesk.Revit.DB
{
    public enum ExportRange { CurrentView, VisibleRegionOfCurrentView, SetOfViews }
    public enum ZoomFitType { FitToPage, Zoom }
    public enum ImageResolution { DPI_72, DPI_150, DPI_300, DPI_600 }
    public enum ImageFileType { BMP, JPEGLossless, JPEGMedium, JPEGSmallest, PNG, TARGA, TIFF }

    public class ImageExportOptions : System.IDisposable
    {
        public void Dispose() { }
        public ExportRange ExportRange { get; set; }
        public string FilePath { get; set; }
        public ZoomFitType ZoomType { get; set; }
        public ImageResolution ImageResolution { get; set; }
        public ImageFileType ShadowViewsFileType { get; set; }
        public ImageFileType HLRandWFViewsFileType { get; set; }
        public int PixelSize { get; set; }
    }
}
