// Stand-in for the CAD host's API type TrussMemberType.
namespace Autodesk.Revit.DB.Structure
{
    public enum TrussMemberType { Web = 0, TopChord = 1, BottomChord = 2 }
}
