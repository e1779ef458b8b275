// Stand-in for the CAD host's API type RegenerationOption.
namespace Autodesk.Revit.Attributes
{
    public enum RegenerationOption { Manual = 1, Automatic = 0 }
}
