// Stand-in for the CAD host's API type FamilyHostingBehavior.
namespace Autodesk.Revit.DB
{
    public enum FamilyHostingBehavior { None = 0, Wall = 1, Floor = 2, Ceiling = 3, Roof = 4, Face = 5, Generic = 6, RoofSoffit = 7 }
}
