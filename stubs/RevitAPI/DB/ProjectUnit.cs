// Stand-in for the CAD host's API type ProjectUnit.
namespace Autodesk.Revit.DB
{
    /// <summary>Older API: a document's units.</summary>
    public class ProjectUnit : Units
    {
    }
}
