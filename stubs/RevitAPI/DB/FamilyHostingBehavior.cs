// Stand-in for the CAD host's API type FamilyHostingBehavior.
namespace Autodesk.Revit.DB
{
    /// <summary>What a family's instances are hosted by; Generic (level-based) and RoofSoffit are
    /// other names of None and Roof.</summary>
    public enum FamilyHostingBehavior { None = 0, Wall = 1, Floor = 2, Ceiling = 3, Roof = 4, Face = 5, Generic = None, RoofSoffit = Roof }
}
