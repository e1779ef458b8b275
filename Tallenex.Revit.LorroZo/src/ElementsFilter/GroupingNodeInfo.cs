/*
 * A level in a chain of grouping levels: a filter-type string plus a link to the next level's
 * object of the same type.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common.Serializations;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.ElementsFilter
{
    public class GroupingNodeInfo
    {
        public GroupingNodeInfo NextLevelInfo { get; set; }
        public string filterTypeString { get; set; }
    }
}
