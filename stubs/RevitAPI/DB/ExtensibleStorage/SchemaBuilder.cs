// Stand-in for the CAD host's API type SchemaBuilder.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>Lays out a schema; Finish registers it for the session.</summary>
    public class SchemaBuilder
    {
        private readonly Guid guid;
        private readonly List<string> fieldNames = new List<string>();
        private string schemaName;

        public SchemaBuilder(Guid guid) { this.guid = guid; }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            this.schemaName = schemaName;
            return this;
        }

        /// <summary>Access levels, vendor and documentation restrict nothing here.</summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel accessLevel) => this;
        public SchemaBuilder SetWriteAccessLevel(AccessLevel accessLevel) => this;
        public SchemaBuilder SetVendorId(string vendorId) => this;
        public SchemaBuilder SetDocumentation(string documentation) => this;

        /// <summary>
        /// The field type is ignored here, so any type is taken; the host accepts only its
        /// supported field types and keeps the type on the field.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            fieldNames.Add(fieldName);
            return new FieldBuilder();
        }

        public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType) => AddSimpleField(fieldName, typeof(System.Collections.Generic.IDictionary<,>).MakeGenericType(keyType, valueType));

        public Schema Finish()
        {
            Schema schema = new Schema(guid, schemaName);
            foreach (string name in fieldNames)
                schema.fields[name] = new Field(schema, name);
            return Schema.registered[guid] = schema;
        }
    }
}
