// Stand-in for the CAD host's API type Solid.
namespace Autodesk.Revit.DB
{
    /// <summary>A closed volume; elements here carry no solids, so none is ever made.</summary>
    public class Solid : GeometryObject
    {
        private Solid() { }
    }
}
