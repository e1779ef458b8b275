namespace Tallenex.Revit.LorroZo.Common.FormulaCalculator
{
    using System;
    using System.Linq;

    public class NormativeDataItem
    {
        public String Name;
        /// <summary>
        /// When Value is null, the value is to be read from the BuiltInParameter instead.
        /// </summary>
        public Double? Value; // if value is null => should be obtained from BuiltInParameter
        public NormativeDataItemSource Source; // Source type
        public String FileName; // If Normative Data is from file -> File name
        public Autodesk.Revit.DB.BuiltInParameter? BuiltInParameter; //BuiltInParameter (Revit internal Parameter)
        public Autodesk.Revit.DB.DisplayUnitType? CalculationDisplayUnitType; // DisplayUnitType from revit internal Parameter (used in Length type conversion)
        public String CalculationUnit; // Measurement unit ( from file metric / imperial)

        public NormativeDataItem() { }
        /// <summary>
        /// Copy constructor; it copies the same fields as Clone, so any new field must be added to
        /// both.
        /// </summary>
        public NormativeDataItem(NormativeDataItem item)
        {
            this.Name = item.Name;
            this.Value = item.Value;
            this.Source = item.Source;
            this.FileName = item.FileName;
            this.CalculationUnit = item.CalculationUnit;
            this.BuiltInParameter = item.BuiltInParameter;
            this.CalculationDisplayUnitType = item.CalculationDisplayUnitType;
        }
        public NormativeDataItem Clone()
        {
            NormativeDataItem item = new NormativeDataItem();
            item.Name = this.Name;
            item.Value = this.Value;
            item.Source = this.Source;
            item.FileName = this.FileName;
            item.CalculationUnit = this.CalculationUnit;
            item.BuiltInParameter = this.BuiltInParameter;
            item.CalculationDisplayUnitType = this.CalculationDisplayUnitType;
            return item;
        }
    }
}
