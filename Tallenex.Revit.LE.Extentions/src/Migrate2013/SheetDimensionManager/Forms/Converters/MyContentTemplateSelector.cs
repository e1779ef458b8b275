/*
 * Picks the WPF template for a content item by comparing it, as a string, with four fixed keys:
 * "MARK", "ASSEMBLY_VIEWS", "FRAME_DIMENSION" and "COMMON_OP_INFO". Null, a non-string, or any
 * other text falls back to DefaultTemplate. The tab builders in MainWindow put these same strings
 * into TabItem.Content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.Converters
{
    public class MyContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate MarkDefinitionsTemplate { get; set; }

        public DataTemplate AssemblyViewConfigTemplate { get; set; }

        public DataTemplate FrammeDimensionConfigTemplate { get; set; }

        public DataTemplate CommonOpeningInfoTemplate { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The comparison is exact and case-sensitive, so "mark" gets DefaultTemplate. If the
            // matching template property was never set, null is returned.
            if (item != null && item is string && ((string)item) == "MARK")
                return MarkDefinitionsTemplate;
            else if (item != null && item is string && ((string)item) == "ASSEMBLY_VIEWS")
                return AssemblyViewConfigTemplate;
            else if (item != null && item is string && ((string)item) == "FRAME_DIMENSION")
                return FrammeDimensionConfigTemplate;
            else if (item != null && item is string && ((string)item) == "COMMON_OP_INFO")
                return CommonOpeningInfoTemplate;
            else
                return DefaultTemplate;
        }
    }
}
