// Stand-in for the CAD host's API type PipingSystem.
namespace Autodesk.Revit.DB.Plumbing
{
    /// <summary>A piping system; none is made here (elements have no connectors).</summary>
    public abstract class PipingSystem : MEPSystem
    {
        protected PipingSystem(Document document, string name) : base(document, name) { }
    }
}
