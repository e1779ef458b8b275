// Stand-in for the CAD host's API type HermiteSpline.
namespace Autodesk.Revit.DB
{
    public abstract class HermiteSpline : Curve
    {
    }
}
