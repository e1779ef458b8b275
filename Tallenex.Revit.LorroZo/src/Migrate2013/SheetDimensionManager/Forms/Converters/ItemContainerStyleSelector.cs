/*
 * Picks the container style for each list item: a RuleParameter with at least one entry in
 * KeyValues gets ComoboxStyle, and every other item gets DefaultStyle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using Tallenex.Revit.LorroZo.Common.Serializations;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Forms.Converters
{
    public class ItemContainerStyleSelector : StyleSelector
    {
        public Style ComoboxStyle { get; set; }
        public Style DefaultStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            RuleParameter tt = item as RuleParameter;

            // A null KeyValues list and an empty one are treated the same way, and both lead to
            // DefaultStyle.
            if (tt.KeyValues != null && tt.KeyValues.Count > 0)
            {
                return this.ComoboxStyle;
            }
            return this.DefaultStyle;
        }
    }
}
