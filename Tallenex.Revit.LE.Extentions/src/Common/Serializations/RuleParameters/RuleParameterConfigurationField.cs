/*
 * Plain data holder for one rule-parameter configuration field: a name, caption, two flags and a
 * field type, with no behavior.
 */
using Autodesk.Revit.DB;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters
{
    public class RuleParameterConfigurationField
    {
        public string Name;

        public string Caption;

        public bool Hidden;

        public bool Serialize;

        public RuleParameterConfigurationFieldType FieldType;
    }
}
