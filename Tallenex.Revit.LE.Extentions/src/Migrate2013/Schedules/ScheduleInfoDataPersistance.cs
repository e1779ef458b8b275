/*
 * Defines the Revit extensible-storage schema for extra schedule information: one map field from
 * string keys to string values, readable and writable at public access level. GetSchema only looks
 * the schema up by its GUID and returns null when it is not registered, whereas GetOrCreateSchema
 * builds and registers it on a miss. Both log any exception and return null. FieldName exposes the
 * field name so callers can reach the map field of the returned schema.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;


using Schema = Autodesk.Revit.DB.ExtensibleStorage.Schema;

using Tallenex.Revit.LE.Extentions.Utilities;
using System.Windows.Forms;
using Autodesk.Revit.DB;
namespace Tallenex.Revit.LE.Extentions.Migrate2013.Schedules
{
    public static class ScheduleInfoDataPersistance
    {
        /// <summary>
        /// The GUID identifies the schema, so the name, vendor and field layout built below belong
        /// to it in every document that already stores data under it.
        /// </summary>
        private static  Guid    _schemaGuid = new Guid("0DCC32FB-D56E-458B-9AA1-642019A48480");
        private static  string  _schemaName = "evbeVik_ScheduleInfo";
        private static  string  _documentation = "Schema for Additional Schedule information.";
        private static  string  _fieldName  = "ScheduleInfo";
        public static string FieldName
        {
            get { return _fieldName; }
        }

        private static Schema CreateSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaGuid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetVendorId("AGAC");
            schemaBuilder.SetSchemaName(_schemaName);

            if (_documentation != null)
                schemaBuilder.SetDocumentation(_documentation);

            FieldBuilder fieldBuilder = schemaBuilder.AddMapField(_fieldName, typeof(String), typeof(String));
            fieldBuilder.SetDocumentation(_documentation);

            return schemaBuilder.Finish();
        }
        public static Schema GetSchema()
        {
            try
            {
                Schema schema = Schema.Lookup(_schemaGuid);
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
                Schema schema = Schema.Lookup(_schemaGuid);
                if (schema == null)
                    schema = CreateSchema();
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
