// Stand-in for the CAD host's API type RoutingPreferenceManager.
namespace Autodesk.Revit.DB
{
    /// <summary>Which fittings a pipe or duct type uses; no rules are set here, so no part is found.</summary>
    public class RoutingPreferenceManager
    {
        internal RoutingPreferenceManager() { }

        public PreferredJunctionType PreferredJunctionType { get; set; }
        public ElementId GetMEPPartId(RoutingPreferenceRuleGroupType groupType, RoutingConditions conditions) => ElementId.InvalidElementId;
    }
}
