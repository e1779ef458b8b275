/*
 * Stores and reads a wall's join data as a Revit extensible-storage entity with three fields: a
 * double version, an ElementId and the wall-end dictionary serialized to an XML string. Writing
 * looks up the schema by a fixed GUID, builds it if none is registered, then sets a freshly built
 * entity on the wall. Reading and deleting find the schema by name through MySchema, passing the
 * wall in a one-element list. Reading returns null when no schema or no valid entity is found, and
 * deleting does nothing in that case.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    using Tallenex.Revit.LE.Extentions.BID.WallJoins;
    using Tallenex.Revit.LE.Extentions.Common.FormSettings;
    using Tallenex.Revit.LE.Extentions.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;
    using System;
    using System.Collections.Generic;

    public class WallJoinsPersistance
    {


        /// <summary>
        /// Delegates entirely to SetSchemaEntity, so whatever entity of this schema the wall
        /// already holds is replaced rather than merged.
        /// </summary>
        public static void SetWallJoinInformation(Wall wall, WallEnds information)
        {
            SetSchemaEntity(wall, information);
        }

        public static WallEnds GetWallJoinInformation(Wall wall)
        {
            var wallJoinsInfo = new WallEnds();
            var schemaName = "WallJoinsSchema";
            var schema = MySchema.GetSchemaByNameAndValidEntityByElements(schemaName,new List<Element>{wall});
            if (schema != null)
            {
                var entity = wall.GetEntity(schema);
                // An invalid entity means the wall carries no data under this schema, so control
                // falls through to the null return.
                if (entity.IsValid())
                {
                    wallJoinsInfo.Ver = entity.Get<double>("SchemaVersion", DisplayUnitType.DUT_GENERAL);
                    wallJoinsInfo.Id = entity.Get<ElementId>("WallId");
                    // The stored XML string is turned back into the dictionary keyed by
                    // WallEndType; the as cast yields null if the deserialized object is of
                    // another type.
                    wallJoinsInfo.wallEnds = Serializer.DeserializeXml(entity.Get<string>("WallEnds"), typeof(SerializableDictionary<Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums.WallEndType, WallEndInformation>)) as SerializableDictionary<Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums.WallEndType, WallEndInformation>;

                    return wallJoinsInfo;
                }
            }
           
            return null;
        }

        public static void DeleteWallJoinsInformation(Wall wall)
        {
            // Every exception from the lookup or the deletion is swallowed, so callers get no
            // signal whether anything was removed.
            try
            {
                var schemaName = "WallJoinsSchema";
                var schema = MySchema.GetSchemaByNameAndValidEntityByElements(schemaName, new List<Element> { wall });
                if(schema!=null)
                {
                wall.DeleteEntity(schema);
                }
            }
            catch
            {
            }
        }
        public static void SetSchemaEntity(Wall wall, WallEnds information)
        {
            Schema schema = null;
            schema = CreateAccesSchema("WallJoinsSchema", new Guid(WallJoinsGlobalParameters.SchemaGuid), information);
            if (schema != null)
            {
                // Field names and types here must match those declared in CreateSchema; the double
                // field needs a display unit because the schema gives it a number unit type.
                Entity ent = new Entity(schema);
                ent.Set<double>("SchemaVersion", information.Ver, DisplayUnitType.DUT_GENERAL); 
                ent.Set<ElementId>("WallId", information.Id);
                ent.Set<string>("WallEnds", Serializer.SerializeXml(information.wallEnds));


                wall.SetEntity(ent);
            }
            
        }

        public static Schema CreateAccesSchema(string schemaName, Guid guid, WallEnds information)
        {
            // The schema is built only when no schema with this GUID is already registered in the
            // session.
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                schema = CreateSchema(schemaName, guid, information);

            }

            return schema;
        }

        public static Schema CreateSchema(string SchemaName, Guid guid, WallEnds information)
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(guid);

            // set read/write access levels
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // Vendor write access limits writing entities of this schema to add-ins whose vendor
            // id matches the one set below.
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

            // set vendor id
            schemaBuilder.SetVendorId("NORSATIA");
            FieldBuilder ver = schemaBuilder.AddSimpleField("SchemaVersion", typeof(double));
            // This number unit type is why the version field is read and written with DUT_GENERAL.
            ver.SetUnitType(UnitType.UT_Number);
            schemaBuilder.AddSimpleField("WallId", typeof(ElementId));

            schemaBuilder.AddSimpleField("WallEnds", typeof(string));
            schemaBuilder.SetSchemaName(SchemaName);
            return schemaBuilder.Finish();
        }
    }

   
}
