/*
 * Chooses the WPF item container style for each item: a RuleParameter whose KeyValues holds at
 * least one entry gets ComoboxStyle, and any other item gets DefaultStyle.
 */
namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.Converters {
    using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
    using System.Windows;
    using System.Windows.Controls;
    public class ItemContainerStyleSelector : StyleSelector {
        // Properties
        public Style ComoboxStyle { get; set; }

        public Style DefaultStyle { get; set; }

        // Methods
        public override Style SelectStyle(object item, DependencyObject container) {
            RuleParameter o = item as RuleParameter;
            if ((o.KeyValues != null) && (o.KeyValues.Count > 0)) {
                return this.ComoboxStyle;
            }
            return this.DefaultStyle;
        }

    }
}
