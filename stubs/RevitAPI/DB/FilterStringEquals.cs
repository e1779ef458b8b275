// Stand-in for the CAD host's API type FilterStringEquals.
namespace Autodesk.Revit.DB
{
    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string value, string ruleString) => value == ruleString;
    }
}
