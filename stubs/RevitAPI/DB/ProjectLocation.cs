// Stand-in for the CAD host's API type ProjectLocation.
namespace Autodesk.Revit.DB
{
    /// <summary>The placement of the project's shared coordinates.</summary>
    public class ProjectLocation
    {
        /// <summary>Stand-in only: the shared coordinates' transform (from shared to project
        /// coordinates); the identity until set.</summary>
        public Transform SharedTransform { get; set; } = Transform.Identity;

        public Transform GetTotalTransform() => SharedTransform;
    }
}
