/*
 * Holds one named normative value together with its source, file name, calculation unit, and an
 * optional Revit built-in parameter and display unit type. Value is nullable, so a missing value
 * stays distinct from zero.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.FormulaCalculator
{
    public class NormativeDataItem
    {
        public string Name;
        public double? Value;
        public NormativeDataItemSource Source;
        public string FileName;
        public string CalculationUnit;
        public BuiltInParameter? BuiltInParameter;
        public DisplayUnitType? CalculationDisplayUnitType;

        public NormativeDataItem()
        {
        }

        /// <summary>
        /// Copies the same seven fields that Clone copies; passing a null item throws
        /// NullReferenceException.
        /// </summary>
        public NormativeDataItem(NormativeDataItem item)
        {
            Name = item.Name;
            Value = item.Value;
            Source = item.Source;
            FileName = item.FileName;
            CalculationUnit = item.CalculationUnit;
            BuiltInParameter = item.BuiltInParameter;
            CalculationDisplayUnitType = item.CalculationDisplayUnitType;
        }

        /// <summary>
        /// Both enum fields are nullable value types and the rest are strings, so the copy does not
        /// change when the original does.
        /// </summary>
        public NormativeDataItem Clone()
        {
            NormativeDataItem normativeDataItem = new NormativeDataItem();
            normativeDataItem.Name = Name;
            normativeDataItem.Value = Value;
            normativeDataItem.Source = Source;
            normativeDataItem.FileName = FileName;
            normativeDataItem.CalculationUnit = CalculationUnit;
            normativeDataItem.BuiltInParameter = BuiltInParameter;
            normativeDataItem.CalculationDisplayUnitType = CalculationDisplayUnitType;
            return normativeDataItem;
        }
    }

}
