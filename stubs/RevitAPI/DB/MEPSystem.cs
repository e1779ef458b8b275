// Stand-in for the CAD host's API type MEPSystem.
namespace Autodesk.Revit.DB
{
    /// <summary>A building-services system; none is made here (elements have no connectors).</summary>
    public abstract class MEPSystem : Element
    {
        protected MEPSystem(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }

        public abstract ElementSet Elements { get; }
        public abstract ConnectorManager ConnectorManager { get; }
        public abstract void Add(ConnectorSet connectors);
        public abstract void Remove(System.Collections.Generic.ICollection<ElementId> elementIds);
    }
}
