/*
 * Holds one insertion rule as a plain set of public fields: an identifier and name, a built-in
 * category, hosting behaviour, numeric values, distribution and layout enums, justification, a
 * grouping flag and a rule parameter set.
 */
using System;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.RulesConfiguration
{
    /// <summary>
    /// There is no constructor or validation, so each field keeps its type default (empty Guid,
    /// null, zero, false, zero-valued enum) until a caller assigns it.
    /// </summary>
    public class RulesConfigurationItem
    {
        public System.Guid RuleUID;
        public string RuleName;
        public BuiltInCategory RelatedCategory;
        public FamilyHostingBehavior HostingBehavior;
        public ElementInserRulesType Rule;
        public double Elevation;
        public double Offset;
        public double SEExtension;
        public DistributionBy DistributionBy;
        public DistributionOn DistributionOn;
        public LayoutDirection LayoutDirection;
        public LayoutRule LayoutRule;
        public double LayoutRuleValue;
        public Justification Justification;
        public bool Group;
        public RuleParameterSet RuleParameters;
    }
}
