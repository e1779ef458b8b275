/*
 * Keeps per-wall split information in Revit extensible storage. A write goes from
 * SetWallSplitsInformation to SetSchemaEntity, which finds the schema by its fixed GUID or builds
 * it, then stores a numeric version and the split dictionary serialized to an XML string on the
 * wall. A read finds the schema by name through MySchema, reads both fields back and deserializes
 * the XML into a dictionary keyed by wall end. The field names "SchemaVersion" and
 * "WallEndsSplits" must be identical in CreateSchema, SetSchemaEntity and
 * GetWallSplitsInformation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Common;
using Autodesk.Revit.DB.ExtensibleStorage;
using ElementState = Tallenex.Revit.LorroZo.Common.ElementWorkingState.ElementState;
using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;
using Tallenex.Revit.LorroZo.Common.FormSettings;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.BID.WallSplits
{
    public static class WallSplitsGlobalParameters
    {
        public const string SchemaField = "WallSplitsInformation";
        public const string SchemaName = "evbeVik_WallSplitsSchema";
        /// <summary>
        /// Writes parse this string with new Guid, so it must stay a well-formed GUID or the
        /// constructor throws a FormatException; reads and deletes look the schema up by SchemaName
        /// instead, so both values must describe the same schema.
        /// </summary>
        public static string SchemaGuid = "50FD6FBB-B490-4D92-A9FA-AEA91372C018";
    }

    public class WallSplitPersistance
    {
        public static void SetWallSplitsInformation(Wall wall, WallSplitPersitInformation information)
        {
            SetSchemaEntity(wall, information);
        }

        /// <summary>
        /// Returns null when no schema is found or the wall carries no valid entity for it; only in
        /// the found case is the new information object filled and returned.
        /// </summary>
        public static WallSplitPersitInformation GetWallSplitsInformation(Wall wall)
        {

            WallSplitPersitInformation information = new WallSplitPersitInformation();

            string schemaName = WallSplitsGlobalParameters.SchemaName;
            Schema schema = MySchema.GetSchemaByNameAndValidEntityByElements(schemaName, new List<Element>() { wall });
            if (schema != null)
            {
                Entity ent = wall.GetEntity(schema);
                if (ent.IsValid())
                {
                    // The field was built with UT_Number, which is why it is read with DUT_FIXED,
                    // matching the write in SetSchemaEntity.
                    information.SchemaVersion = ent.Get<double>("SchemaVersion", DisplayUnitType.DUT_FIXED);
                    string wallEndsSplitsInformation = ent.Get<string>("WallEndsSplits");
                    // The as cast yields null instead of throwing if the deserialized object is
                    // not the expected dictionary type.
                    information.WallEndsSplits = Serializer.DeserializeXml(wallEndsSplitsInformation, typeof(SerializableDictionary<WallEndType, WallSplitPersitInfo>)) as SerializableDictionary<WallEndType, WallSplitPersitInfo>;
                    return information;
                }
            }
            return null;
        }

        /// <summary>
        /// Any exception, for example when the wall has nothing to delete or no transaction is
        /// open, is caught and discarded, so callers get no signal that nothing was removed.
        /// </summary>
        public static void DeleteWallSplitsInformation(Wall wall)
        {
            try
            {
                string schemaName = WallSplitsGlobalParameters.SchemaName;
                Schema schema = MySchema.GetSchemaByNameAndValidEntityByElements(schemaName, new List<Element>() { wall });
                if (schema != null)
                {
                    wall.DeleteEntity(schema);
                }
            }
            catch { }
        }

        /// <summary>
        /// An element holds at most one entity per schema, so SetEntity replaces whatever split
        /// information the wall had before; like other model changes it needs an open transaction.
        /// </summary>
        public static void SetSchemaEntity(Wall wall, WallSplitPersitInformation information)
        {

            Schema schema = CreateAccesSchema(WallSplitsGlobalParameters.SchemaName, new Guid(WallSplitsGlobalParameters.SchemaGuid), information);

            if (schema != null)
            {
                Entity wallSplitsInfo = new Entity(schema);               
                wallSplitsInfo.Set<double>("SchemaVersion", information.SchemaVersion, DisplayUnitType.DUT_FIXED);
                wallSplitsInfo.Set<string>("WallEndsSplits", Serializer.SerializeXml(information.WallEndsSplits));
                wall.SetEntity(wallSplitsInfo);
            }
        }

        /// <summary>
        /// Schema.Lookup returns null when no schema with this GUID exists in the session, and only
        /// then is a new one built, so an existing schema's fields are never altered here.
        /// </summary>
        public static Schema CreateAccesSchema(string schemaName, Guid guid, WallSplitPersitInformation information)
        {
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                schema = CreateSchema(schemaName, guid, information);
            }
            return schema;
        }

        public static Schema CreateSchema(string SchemaName, Guid guid, WallSplitPersitInformation information)
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetVendorId("XMPL");
            // UT_Number is the unit type that makes the double field readable and writable with
            // DUT_FIXED.
            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField("SchemaVersion", typeof(double));
            fieldBuilder.SetUnitType(UnitType.UT_Number);
            // The split dictionary is stored as one XML string, so its shape can change without
            // changing the schema, as long as old XML still deserializes.
            schemaBuilder.AddSimpleField("WallEndsSplits", typeof(string));
            schemaBuilder.SetSchemaName(SchemaName);
            Schema res = schemaBuilder.Finish();
            return res;
        }

    }
}
