namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// Where a rule parameter's list of values comes from.
    /// </summary>
    public enum DataSourceDataType
    {
        DataSet
    }
}
