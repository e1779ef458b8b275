/*
 * Holds one element-insertion rule as plain public fields: its identity, target Revit category and
 * hosting behavior, placement distances, distribution and layout settings, a grouping flag and a
 * parameter set. It has no logic or validation, so callers fill and read the fields directly.
 */
using System;

using Autodesk.Revit.DB;

using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;

namespace Tallenex.Revit.LorroZo.InsertElements.ByCategory.RulesConfiguration
{
    public class RulesConfigurationItem
    {
        #region Public data

        public Guid RuleUID;
        public string RuleName;

        public BuiltInCategory RelatedCategory;
        public FamilyHostingBehavior HostingBehavior;

        public ElementInserRulesType Rule;
        public double Elevation;
        public double Offset;
        public double SEExtension;
        //---------------------------
        public DistributionBy DistributionBy;
        public DistributionOn DistributionOn;
        public LayoutDirection LayoutDirection;
        public LayoutRule LayoutRule;
        /// <summary>
        /// No range or units are enforced for this value.
        /// </summary>
        public double LayoutRuleValue;
        public Justification Justification;

        public bool Group;               //  Create Group.
        public RuleParameterSet RuleParameters; // By parameters - Xml

        #endregion // Public data
    }
}
