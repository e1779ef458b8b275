namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// What a data file's column header says of its values: the parameter type, the unit type
    /// and the display unit (each null when the header does not say).
    /// </summary>
    public class DataReaderParameterInfo
    {
        public object parameterType;
        public object unitType;
        public object displayUnitType;

        public DataReaderParameterInfo(object parameterType, object unitType, object displayUnitType)
        {
            this.parameterType = parameterType;
            this.unitType = unitType;
            this.displayUnitType = displayUnitType;
        }
    }
}
