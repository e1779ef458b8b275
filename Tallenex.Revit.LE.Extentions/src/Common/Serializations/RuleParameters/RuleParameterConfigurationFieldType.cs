namespace Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters
{
    /// <summary>
    /// How a field of a rule configuration is edited in its grid.
    /// </summary>
    public enum RuleParameterConfigurationFieldType
    {
        Text,
        TextBox,
        String,
        Boolean,
        ComboBox,
        ComboBoxCell,
        ComboBoxWithoutInitData,
        DataSource,
        Elements
    }
}
