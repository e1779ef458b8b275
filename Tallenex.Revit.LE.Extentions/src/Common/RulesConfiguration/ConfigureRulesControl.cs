using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.RulesConfiguration
{
    /// <summary>
    /// The rules grid, beside the rule parameter set of the selected rule; its controller fills
    /// both.
    /// </summary>
    public class ConfigureRulesControl : UserControl
    {
        public DataGridView dgData = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
        public RuleParameterSetControl ruleParameterSetControlMain = new RuleParameterSetControl { Dock = DockStyle.Right, Width = 300 };
        public RuleParameterConfigurationController Controller;

        public ConfigureRulesControl()
        {
            Controls.Add(dgData);
            Controls.Add(ruleParameterSetControlMain);
        }
    }
}
