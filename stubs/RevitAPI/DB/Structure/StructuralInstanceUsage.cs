// Stand-in for the CAD host's API type StructuralInstanceUsage.
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralInstanceUsage { Undefined = 0, Girder = 3, Joist = 4, TrussChord = 10, TrussWeb = 11 }
}
