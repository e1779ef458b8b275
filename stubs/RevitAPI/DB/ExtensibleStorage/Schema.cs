// Stand-in for the CAD host's API type Schema.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>The layout of data an add-in stores on elements; schemas live in memory while the
    /// host runs.</summary>
    public class Schema
    {
        public static IList<Schema> ListSchemas() => new List<Schema>(registered.Values);

        internal static readonly Dictionary<Guid, Schema> registered = new Dictionary<Guid, Schema>();
        internal readonly Dictionary<string, Field> fields = new Dictionary<string, Field>();

        internal Schema(Guid guid, string schemaName)
        {
            GUID = guid;
            SchemaName = schemaName;
        }

        public Guid GUID { get; }
        public string SchemaName { get; }

        /// <summary>As the builder set them.</summary>
        public string Documentation { get; internal set; }
        public string VendorId { get; internal set; }
        public AccessLevel WriteAccessLevel { get; internal set; }

        /// <summary>Removes the schema from the session: Lookup and ListSchemas no longer give it, so
        /// the data elements keep in it can no longer be read.</summary>
        public static void EraseSchemaAndAllEntities(Schema schema, bool overrideWriteAccessWithUserPermission) => registered.Remove(schema.GUID);

        /// <summary>The schema of the guid, null when none was made.</summary>
        public static Schema Lookup(Guid guid) => registered.TryGetValue(guid, out Schema schema) ? schema : null;

        /// <summary>Access levels restrict nothing here, as the builder says: every schema can be
        /// read.</summary>
        public bool ReadAccessGranted() => true;

        public Field GetField(string fieldName) => fields.TryGetValue(fieldName, out Field field) ? field : null;
    }
}
