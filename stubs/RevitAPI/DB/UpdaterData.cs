// Stand-in for the CAD host's API type UpdaterData.
namespace Autodesk.Revit.DB
{
    /// <summary>What changed, handed to an updater; nothing triggers updaters here.</summary>
    public class UpdaterData
    {
        private UpdaterData() { }
    }
}
