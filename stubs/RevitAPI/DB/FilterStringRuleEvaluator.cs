// Stand-in for the CAD host's API type FilterStringRuleEvaluator.
namespace Autodesk.Revit.DB
{
    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Evaluate(string value, string ruleString);
    }
}
