// Stand-in for the CAD host's API type RoutingPreferenceManager.
namespace Autodesk.Revit.DB
{
    /// <summary>Which fittings a pipe or duct type uses; no rules are set here, so no part is found.</summary>
    public class RoutingPreferenceManager
    {
        private readonly System.Collections.Generic.Dictionary<RoutingPreferenceRuleGroupType, System.Collections.Generic.List<RoutingPreferenceRule>> rules = new System.Collections.Generic.Dictionary<RoutingPreferenceRuleGroupType, System.Collections.Generic.List<RoutingPreferenceRule>>();

        /// <summary>The rules of a group, in the order they were added.</summary>
        public int GetNumberOfRules(RoutingPreferenceRuleGroupType groupType) => rules.TryGetValue(groupType, out var list) ? list.Count : 0;
        public RoutingPreferenceRule GetRule(RoutingPreferenceRuleGroupType groupType, int index) => rules[groupType][index];
        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule)
        {
            if (!rules.ContainsKey(groupType))
                rules[groupType] = new System.Collections.Generic.List<RoutingPreferenceRule>();
            rules[groupType].Add(rule);
        }

        internal RoutingPreferenceManager() { }

        public PreferredJunctionType PreferredJunctionType { get; set; }
        public ElementId GetMEPPartId(RoutingPreferenceRuleGroupType groupType, RoutingConditions conditions) => ElementId.InvalidElementId;
    }
}
