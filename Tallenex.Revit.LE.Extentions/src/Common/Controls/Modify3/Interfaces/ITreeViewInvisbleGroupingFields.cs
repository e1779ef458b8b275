using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces
{
    /// <summary>
    /// Grouping fields that drive the tree but are not shown as grid columns.
    /// </summary>
    public interface ITreeViewInvisbleGroupingFields
    {
        List<string> InvisibleGroupingFields { get; set; }
    }
}
