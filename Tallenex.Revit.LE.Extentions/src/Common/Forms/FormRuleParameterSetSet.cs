/*
 * Builds a tabbed editor over a RuleParameterSetSet. The constructor creates one
 * RuleParameterSetControl per set, in Items order, each on a tab named after its set. RefreshSets
 * later copies each control's values back into its set by matching position.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;

namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    /// <summary>
    /// The rule parameter sets of a set of sets, one tab each.
    /// </summary>
    public class FormRuleParameterSetSet : Form
    {
        private readonly Document _document;
        /// <summary>
        /// Kept in the same order as RuleParameterSetSet.Items, so index i pairs a control with its
        /// set.
        /// </summary>
        private readonly List<RuleParameterSetControl> _controls = new List<RuleParameterSetControl>();

        public RuleParameterSetSet RuleParameterSetSet { get; }

        public FormRuleParameterSetSet(RuleParameterSetSet ruleParameterSetSet, Document document)
        {
            RuleParameterSetSet = ruleParameterSetSet;
            _document = document;
            Text = ruleParameterSetSet.Caption;
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (RuleParameterSet ruleParameterSet in ruleParameterSetSet.Items)
            {
                RuleParameterSetControl control = new RuleParameterSetControl { Dock = DockStyle.Fill };
                control.Init(ruleParameterSet);
                TabPage page = new TabPage(ruleParameterSet.Caption);
                page.Controls.Add(control);
                tabs.TabPages.Add(page);
                _controls.Add(control);
            }
            Controls.Add(tabs);
        }

        /// <summary>
        /// Takes the values shown in the tabs into their sets.
        /// </summary>
        public void RefreshSets()
        {
            // Index i is the control built for Items[i] in the constructor; each set's Refresh
            // reads its values from that control.
            for (int i = 0; i < _controls.Count; i++)
                RuleParameterSetSet.Items[i].Refresh(_controls[i], _document);
        }
    }
}
