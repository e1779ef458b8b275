// Stand-in for the CAD host's API type RoutingConditions.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class RoutingConditions
    {
        private readonly List<RoutingCondition> conditions = new List<RoutingCondition>();

        public RoutingConditions(RoutingPreferenceErrorLevel errorLevel) { }

        public void AppendCondition(RoutingCondition condition) => conditions.Add(condition);
    }
}
