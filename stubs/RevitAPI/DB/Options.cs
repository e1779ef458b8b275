// Stand-in for the CAD host's API type Options.
namespace Autodesk.Revit.DB
{
    /// <summary>What to extract when asking an element for its geometry.</summary>
    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
        public View View { get; set; }
    }
}
