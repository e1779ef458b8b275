// Stand-in for the CAD host's API type ParameterFilterRuleFactory.
namespace Autodesk.Revit.DB
{
    public static class ParameterFilterRuleFactory
    {
        public static FilterRule CreateEqualsRule(ElementId parameter, int value) => new EqualsRule(parameter, value);
        public static FilterRule CreateEqualsRule(ElementId parameter, ElementId value) => new EqualsRule(parameter, value);

        /// <summary>An element passes when it has the parameter and its value equals the value.</summary>
        private class EqualsRule : FilterRule
        {
            private readonly ElementId parameter;
            private readonly object value;

            internal EqualsRule(ElementId parameter, object value)
            {
                this.parameter = parameter;
                this.value = value;
            }

            internal override bool Passes(Element element)
            {
                foreach (Parameter p in element.Parameters)
                {
                    if (p.Id == parameter)
                        return value is int i ? p.StorageType == StorageType.Integer && p.AsInteger() == i : p.AsElementId() == (ElementId)value;
                }
                return false;
            }
        }
    }
}
