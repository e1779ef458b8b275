// Stand-in for the CAD host's API type RoutingPreferenceRule.
namespace Autodesk.Revit.DB
{
    /// <summary>A rule naming the part (segment or fitting) a routing preference uses.</summary>
    public class RoutingPreferenceRule
    {
        public RoutingPreferenceRule(ElementId mepPartId, string description)
        {
            MEPPartId = mepPartId;
            Description = description;
        }

        public ElementId MEPPartId { get; }

        private readonly System.Collections.Generic.List<object> criteria = new System.Collections.Generic.List<object>();
        public int NumberOfCriteria => criteria.Count;
        public object GetCriterion(int index) => criteria[index];
        public void AddCriterion(object criterion) => criteria.Add(criterion);
        public string Description { get; }
    }
}
