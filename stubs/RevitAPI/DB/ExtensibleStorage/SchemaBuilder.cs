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
        private string documentation;
        private string vendorId;
        private AccessLevel writeAccessLevel = AccessLevel.Public;

        public SchemaBuilder(Guid guid) { this.guid = guid; }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            this.schemaName = schemaName;
            return this;
        }

        /// <summary>Access levels, vendor and documentation restrict nothing here; the schema tells
        /// its write access level, vendor and documentation.</summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel accessLevel) => this;
        public SchemaBuilder SetWriteAccessLevel(AccessLevel accessLevel)
        {
            writeAccessLevel = accessLevel;
            return this;
        }
        public SchemaBuilder SetVendorId(string vendorId)
        {
            this.vendorId = vendorId;
            return this;
        }
        public SchemaBuilder SetDocumentation(string documentation)
        {
            this.documentation = documentation;
            return this;
        }

        /// <summary>
        /// The field type is not checked here, and a repeated name is kept once when Finish runs.
        /// The host's builder rejects field types it does not support.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            fieldNames.Add(fieldName);
            return new FieldBuilder();
        }

        public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType) => AddSimpleField(fieldName, typeof(System.Collections.Generic.IDictionary<,>).MakeGenericType(keyType, valueType));

        public Schema Finish()
        {
            Schema schema = new Schema(guid, schemaName) { Documentation = documentation, VendorId = vendorId, WriteAccessLevel = writeAccessLevel };
            foreach (string name in fieldNames)
                schema.fields[name] = new Field(schema, name);
            return Schema.registered[guid] = schema;
        }
    }
}
