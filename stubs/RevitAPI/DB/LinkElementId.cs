// Stand-in for the CAD host's API type LinkElementId.
namespace Autodesk.Revit.DB
{
    /// <summary>An element of the document itself (a host element id) or of a link.</summary>
    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }

        public ElementId HostElementId { get; }
        public ElementId LinkedElementId => ElementId.InvalidElementId;
        public ElementId LinkInstanceId => ElementId.InvalidElementId;
    }
}
