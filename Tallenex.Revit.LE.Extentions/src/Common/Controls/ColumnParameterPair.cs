namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// A grid column's name paired with the element's parameter of that name.
    /// </summary>
    internal class ColumnParameterPair<TName, TParam>
    {
        public TName Name;
        public TParam Param;

        public ColumnParameterPair(TName name, TParam param)
        {
            Name = name;
            Param = param;
        }
    }
}
