// Stand-in for the CAD host's API type FilterStringRule.
namespace Autodesk.Revit.DB
{
    public class FilterStringRule : FilterRule
    {
        private readonly ParameterValueProvider valueProvider;
        private readonly FilterStringRuleEvaluator evaluator;
        private readonly string ruleString;

        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString)
        {
            this.valueProvider = valueProvider;
            this.evaluator = evaluator;
            this.ruleString = ruleString;
        }

        internal override bool Passes(Element element)
        {
            string value = valueProvider.GetString(element);
            return value != null && evaluator.Evaluate(value, ruleString);
        }
    }
}
