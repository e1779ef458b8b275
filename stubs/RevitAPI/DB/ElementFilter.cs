// Stand-in for the CAD host's API type ElementFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>A test that a collector keeps the passing elements by.</summary>
    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }
}
