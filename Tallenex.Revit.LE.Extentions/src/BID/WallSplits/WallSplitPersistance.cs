/*
 * Stores and reads per-wall split information in Revit extensible storage. The schema is looked up
 * by the GUID in WallSplitsGlobalParameters, or created on first write, and has two fields:
 * SchemaVersion, a double, and WallEndsSplits, a string holding the end-type-to-split dictionary
 * serialized as XML. Writing replaces the wall's entity. Reading returns null when the schema is
 * not found or the wall has no valid entity. Deleting removes the entity and swallows every error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.Revit.LE.Extentions.BID.WallSplits
{
	using Tallenex.Mui;
	using Common;
	using Extentions;
	using Utilities;
	using WallJoins.Enums;

	public class WallSplitPersistance
	{
		public static void SetWallSplitsInformation(Wall wall, WallSplitPersitInformation information)
		{
			SetSchemaEntity(wall, information);
		}

		public static WallSplitPersitInformation GetWallSplitsInformation(Wall wall)
		{
			WallSplitPersitInformation information = new WallSplitPersitInformation();
			String schemaName = WallSplitsGlobalParameters.SchemaName;
			List<Element> l = new List<Element>();
			l.Add(wall);
			// Reading and deleting find the schema by name through MySchema using this wall, while
			// writing finds it by GUID.
			Schema s = MySchema.GetSchemaByNameAndValidEntityByElements(schemaName, l);
			if (s != null)
			{
				Entity e = wall.GetEntity(s);
				if (e.IsValid())
				{
					// The double field was built with unit type UT_Number, so Revit requires a
					// display unit when reading it; DUT_GENERAL matches that.
					information.SchemaVersion = e.Get<double>("SchemaVersion", DisplayUnitType.DUT_GENERAL);
					String serial = e.Get<String>("WallEndsSplits");
					// The as-cast leaves WallEndsSplits null when the XML does not deserialize to
					// this dictionary type.
					information.WallEndsSplits=Serializer.DeserializeXml(serial, typeof(Tallenex.Revit.LE.Extentions.Common.FormSettings.SerializableDictionary<Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums.WallEndType, WallSplitPersitInfo>)) as Extentions.Common.FormSettings.SerializableDictionary<Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums.WallEndType, WallSplitPersitInfo>;

					return information;
				}
			}
			return null;
		}

		public static void DeleteWallSplitsInformation(Wall wall)
		{
            try
            {
                String schemaName = WallSplitsGlobalParameters.SchemaName;
                List<Element> l = new List<Element>();
                l.Add(wall);
                Schema s = MySchema.GetSchemaByNameAndValidEntityByElements(schemaName, l);
                if (s != null)
                {
                    wall.DeleteEntity(s);
                }
            }
            catch
            {
            }
		}

		/// <summary>
		/// Revit accepts SetEntity only inside an open transaction.
		/// </summary>
		public static void SetSchemaEntity(Wall wall, WallSplitPersitInformation information)
		{
			Schema s = CreateAccesSchema(WallSplitsGlobalParameters.SchemaName, new Guid(WallSplitsGlobalParameters.SchemaGuid), information);
			if (s != null)
			{
				Entity e = new Entity(s);
				e.Set<double>("SchemaVersion", information.SchemaVersion, DisplayUnitType.DUT_GENERAL);
                e.Set<String>("WallEndsSplits", Serializer.SerializeXml(information.WallEndsSplits));
				
                wall.SetEntity(e);
			}
		}

		public static Schema CreateAccesSchema(String schemaName, Guid guid, WallSplitPersitInformation information)
		{
			// Lookup comes first because a schema GUID can be built only once per session; later
			// writes reuse that schema.
			Schema s = Schema.Lookup(guid);
			if (s == null)
			{
				s = CreateSchema(schemaName, guid, information);
			}
			return s;
		}

		public static Schema CreateSchema(String SchemaName, Guid guid, WallSplitPersitInformation information)
		{
			// The field names here must match the strings used in Get and Set above.
			SchemaBuilder builder = new SchemaBuilder(guid);
			builder.SetReadAccessLevel(AccessLevel.Public);
			builder.SetWriteAccessLevel(AccessLevel.Public);
			builder.SetVendorId("NORSATIA");

			FieldBuilder fSchemaVersion = builder.AddSimpleField("SchemaVersion", typeof(double));
			fSchemaVersion.SetUnitType(UnitType.UT_Number);
			builder.AddSimpleField("WallEndsSplits", typeof(String));
			

			builder.SetSchemaName(SchemaName);
			Schema myAccessSchema = builder.Finish();

			return myAccessSchema;
		}
	}
}
