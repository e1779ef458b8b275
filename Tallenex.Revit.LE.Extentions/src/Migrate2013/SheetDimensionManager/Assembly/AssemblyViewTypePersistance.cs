/*
 * Defines and registers a Revit extensible-storage schema, identified by a fixed GUID, with one
 * map field of string keys to string values. GetSchema only looks the schema up and may return
 * null. GetOrCreateSchema looks it up and builds and registers it when it is missing. Both log any
 * exception and return null.
 */
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Assembly
{
    public static class AssemblyViewTypePersistance
    {
        /// <summary>
        /// Lookup goes through this GUID, so changing it makes data stored under the old schema
        /// unreachable through these methods.
        /// </summary>
        static Guid _schemaGuid = new Guid("CB8935CF-1311-476F-984D-62133C3EAE4B");
        static string _schemaName = "evbeVik_AssemblyViewTypeInfo";
        static string _documentation = "Schema for Assembly View's Type Information.";
        static string _fieldName = "ViewInfo";

        /// <summary>
        /// The name of the map field that callers use to read and write entries through the schema.
        /// </summary>
        public static string FieldName { get { return _fieldName; } }

        /// <summary>
        /// Builds the schema and registers it when Finish is called. GetOrCreateSchema calls it
        /// only after Lookup has returned null.
        /// </summary>
        static Schema CreateSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaGuid);

            // set access levels
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // Public read and write access lets any add-in read or change the stored data.
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

            // required because of update policy
            // must be in the vendor domain and use only alphabetic characters
            schemaBuilder.SetVendorId("AGAC");

            // name of the schema
            schemaBuilder.SetSchemaName(_schemaName);

            // optional
            if (_documentation != null)
                schemaBuilder.SetDocumentation(_documentation);

            // create a field to store a Dictionary
            FieldBuilder dicFieldBuilder = schemaBuilder.AddMapField(_fieldName, typeof(string), typeof(string));
            // The field reuses the schema's documentation text.
            dicFieldBuilder.SetDocumentation(_documentation);

            // and register this schema
            Schema schema = schemaBuilder.Finish(); // register

            return schema;
        }

        public static Schema GetSchema()
        {
            try
            {
                // Unlike GetOrCreateSchema, this never registers anything, so callers must handle
                // null before the schema exists.
                var schema = Schema.Lookup(_schemaGuid); // may be null

                return schema;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetSchema()  ", ex);
            }
            return null;
        }



        public static Schema GetOrCreateSchema()
        {
            try
            {
                var schema = Schema.Lookup(_schemaGuid); // may be null

                // Creates the schema only when the lookup finds nothing, so it is registered once
                // per session and later calls get the registered one.
                if (schema == null)
                    schema = CreateSchema();    // register the schema

                return schema;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetOrCreateSchema()  ", ex);
            }
            return null;
        }
    }
}
