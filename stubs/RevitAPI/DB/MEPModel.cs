// Stand-in for the CAD host's API type MEPModel.
namespace Autodesk.Revit.DB
{
    /// <summary>The building-services side of a family instance.</summary>
    public abstract class MEPModel
    {
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
    }
}
