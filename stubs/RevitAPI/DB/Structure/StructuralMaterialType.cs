// Stand-in for the CAD host's API type StructuralMaterialType.
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralMaterialType { Undefined = 0, Steel = 1, Concrete = 2, Wood = 3, Other = 4 }
}
