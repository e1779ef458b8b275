// Stand-in for the CAD host's API type Location.
namespace Autodesk.Revit.DB
{
    /// <summary>Where an element is placed; a point or a curve for most elements.</summary>
    public class Location
    {
    }
}
