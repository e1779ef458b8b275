// Stand-in for the CAD host's API type MechanicalFitting.
namespace Autodesk.Revit.DB.Mechanical
{
    public class MechanicalFitting : MEPModel
    {
        public PartType PartType { get; set; }
    }
}
