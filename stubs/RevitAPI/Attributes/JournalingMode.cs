// Stand-in for the CAD host's API type JournalingMode.
namespace Autodesk.Revit.Attributes
{
    public enum JournalingMode { UsingCommandData = 0, NoCommandData = 1 }
}
