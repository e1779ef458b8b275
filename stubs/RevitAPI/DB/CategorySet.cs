// Stand-in for the CAD host's API type CategorySet.
namespace Autodesk.Revit.DB
{
    public class CategorySet
    {
    }
}
