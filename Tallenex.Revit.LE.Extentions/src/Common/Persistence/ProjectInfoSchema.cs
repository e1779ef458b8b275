/*
 * Builds and looks up Revit extensible-storage schemas. GetOrCreateSchema first asks Schema.Lookup
 * for the GUID and calls CreateSchema only when none is registered. CreateSchema configures a
 * SchemaBuilder with public read and write access, a name, optional documentation and at most one
 * simple field, then finishes it.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using SchemaBuilder = Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Persistence;

namespace Tallenex.Revit.LE.Extentions.Common.Persistence
{
    public class ProjectInfoSchema
    {


        /// <summary>
        /// A field is added only when both fieldName and type are given; otherwise the schema has
        /// no fields. Any documentation text is set on both the schema and the field.
        /// </summary>
        public static Schema CreateSchema(string schemaName, Guid schemaGuid, UnitType unitType = UnitType.UT_Number, string fieldName = null,
                                          string documentation = null, Type type = null)
        {

            SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetVendorId(@"NORSATIA");
            schemaBuilder.SetSchemaName(schemaName);

            if (documentation != null)
            {
                schemaBuilder.SetDocumentation(documentation);
            }

            if (fieldName != null && type != null)
            {
                FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField(fieldName, type);

                if (documentation != null)
                {
                    fieldBuilder.SetDocumentation(documentation);
                }

                // String fields get no unit type, so unitType only matters for non-string field
                // types.
                if (type != typeof(string))
                {
                    fieldBuilder.SetUnitType(unitType);
                }
            }
            Schema mySchema = schemaBuilder.Finish();

            return mySchema;
        }



        public static Schema GetOrCreateSchema(string schemaName, Guid guid, string fieldName, string documentation)
        {
            // Because type is fixed to string, the UT_Length passed here never reaches
            // SetUnitType.
            return GetOrCreateSchema(schemaName, guid, UnitType.UT_Length, fieldName, documentation, typeof(string));
        }


        /// <summary>
        /// An existing schema is returned as registered, even if its name or field differ from the
        /// arguments. Any exception is logged and yields null, so callers must check for null.
        /// </summary>
        public static Schema GetOrCreateSchema(string schemaName, Guid guid, UnitType unitType, string fieldName, string documentation, Type type)
        {
            try
            {
                Schema mySchema = Schema.Lookup(guid);
                if (mySchema == null)
                {
                    mySchema = CreateSchema(schemaName, guid, unitType, fieldName, documentation, type);
                }
                return mySchema;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetOrCreateSchema(string schemaName, Guid guid)  ", ex);
            }
            return null;
        }







    }
}
