// Stand-in for the CAD host's API type Domain.
namespace Autodesk.Revit.DB
{
    public enum Domain { DomainUndefined = 0, DomainHvac = 1, DomainElectrical = 2, DomainPiping = 3, DomainCableTrayConduit = 4 }
}
