// Stand-in for the CAD host's API type FilterRule.
namespace Autodesk.Revit.DB
{
    /// <summary>A test of an element's parameter value.</summary>
    public abstract class FilterRule
    {
        internal abstract bool Passes(Element element);
    }
}
