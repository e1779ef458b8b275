/*
 * Holds a list of insert rules, each pairing an ElementInserRulesType with an mlCode string. Rules
 * stays null until assigned.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.InsertElements.InsertElements
{
    public class RulesList
    {
        public List<RulesListItem> Rules;

        public RulesList()
        {
        }
    }
    public class RulesListItem
    {
        public ElementInserRulesType Rule;
        public string mlCode;
    }
}
