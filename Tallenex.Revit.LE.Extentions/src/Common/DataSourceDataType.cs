namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// Where a rule parameter's list of values comes from: one value chosen from a table (the
    /// default), or several chosen into the data set's table of selected rows.
    /// </summary>
    public enum DataSourceDataType
    {
        DataTable,
        DataSet
    }
}
