/*
 * Chooses an editor template for a RuleParameter by testing it in a fixed priority order. A bool
 * DataType wins first. Non-empty KeyValues come next, and pick the image variant when the caption
 * mentions "Wall End" or "Connection". Then a name containing "ruleWidth", then "SPLM", then a
 * Label DataType. Anything else gets DefaultnDataTemplate. Because the first match returns, a bool
 * parameter that also has KeyValues still gets the boolean editor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.RP;

using Image = System.Windows.Controls.Image;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.Converters
{
    public class PropertyDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultnDataTemplate { get; set; }
        public DataTemplate BooleanDataTemplate { get; set; }
        public DataTemplate EnumDataTemplate { get; set; }
        public DataTemplate EnumImageDataTemplate { get; set; }
        public DataTemplate DefaultDimensionDataTemplate { get; set; }
        public DataTemplate DefaultDataTemplateSLMP { get; set; }
        public DataTemplate VerticalSpacingVMDataTemplate { get; set; }
        public DataTemplate LabelDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            RuleParameter rp = (item as RuleParameter);
            if (rp.DataType == typeof(bool))
            {
                return BooleanDataTemplate;
            }
            else if (rp.KeyValues != null && rp.KeyValues.Count > 0)
            {
                // Contains is case-sensitive and matches anywhere: a caption "Left Wall End Type"
                // with key values picks EnumImageDataTemplate, while "wall end" does not.
                if (rp.Caption.Contains("Wall End") || rp.Caption.Contains("Connection"))
                {
                    return EnumImageDataTemplate;
                }
                else
                {
                    return EnumDataTemplate;
                }
            }
            else if (rp.Name.Contains("ruleWidth"))
            {
                return DefaultDimensionDataTemplate;
            }
            else if(rp.Name.Contains("SPLM"))
            {
                return DefaultDataTemplateSLMP;
            }
            else if(rp.DataType == typeof(Label))
            {
                return LabelDataTemplate;
            }
            return DefaultnDataTemplate;
        }
    }
}
