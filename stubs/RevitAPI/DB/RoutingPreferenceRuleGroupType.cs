// Stand-in for the CAD host's API type RoutingPreferenceRuleGroupType.
namespace Autodesk.Revit.DB
{
    public enum RoutingPreferenceRuleGroupType { Undefined = -1, Segments = 0, Elbows = 1, Junctions = 2, Crosses = 3, Transitions = 4, Unions = 5 }
}
