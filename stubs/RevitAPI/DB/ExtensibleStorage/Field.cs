// Stand-in for the CAD host's API type Field.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Field
    {
        internal Field(Schema schema, string fieldName)
        {
            Schema = schema;
            FieldName = fieldName;
        }

        public Schema Schema { get; }
        public string FieldName { get; }
    }
}
