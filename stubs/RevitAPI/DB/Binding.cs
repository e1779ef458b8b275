// Stand-in for the CAD host's API type Binding.
namespace Autodesk.Revit.DB
{
    /// <summary>How a parameter is bound to categories.</summary>
    public abstract class Binding
    {
    }
}
