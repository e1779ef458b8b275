// Stand-in for the CAD host's API type ViewDuplicateOption.
namespace Autodesk.Revit.DB
{
    public enum ViewDuplicateOption { Duplicate = 0, AsDependent = 1, WithDetailing = 2 }
}
