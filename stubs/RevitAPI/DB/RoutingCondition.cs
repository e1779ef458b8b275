// Stand-in for the CAD host's API type RoutingCondition.
namespace Autodesk.Revit.DB
{
    public class RoutingCondition
    {
        public RoutingCondition(double size) { Size = size; }

        public double Size { get; }
    }
}
