// Stand-in for the CAD host's API type BindingMap.
namespace Autodesk.Revit.DB
{
    /// <summary>The document's parameters and the categories they are bound to.</summary>
    public class BindingMap
    {
    }
}
