namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations
{
    /// <summary>
    /// The place of a filter field within one of its groups.
    /// </summary>
    public class FieldOrderParameter
    {
        public string FieldName;
        public string GroupName;
        public int Index;

        public FieldOrderParameter()
        {
        }

        public FieldOrderParameter(string fieldName, string groupName, int index)
        {
            FieldName = fieldName;
            GroupName = groupName;
            Index = index;
        }
    }
}
