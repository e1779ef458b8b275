// Stand-in for the CAD host's API type PlanarFace.
namespace Autodesk.Revit.DB
{
    public abstract class PlanarFace : Face
    {
    }
}
