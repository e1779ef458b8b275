/*
 * Stores placement-grid data on Revit elements through extensible storage. One schema, looked up
 * by a fixed GUID or built on first use, holds six string fields. SetSchemaEntity writes one field
 * at a time into the element's existing entity. SetSchemaFieldsSubComponents calls it repeatedly
 * to record group, space, grid, element and extend data for a new instance.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas
{
    public class VGridSchema
    {
        /// <summary>
        /// These constants are both the field names in the schema and the keys callers pass to
        /// SetSchemaEntity.
        /// </summary>
        public const string groupName = "GroupName";
        public const string groupID = "GroupID";

        public const string gridInfo = "GridInfo";
        public const string elementInfo = "ElementInfo";
        public const string spaceInfo = "SpaceInfo";

        public const string extendInfo = "ExtendInfo";

        /// <summary>
        /// Any code can read fields of this schema, while only the matching vendor can write them.
        /// Every field is declared as a string.
        /// </summary>
        public static Schema CreateSchema(string SchemaName, Guid guid)
        {
            SchemaBuilder SB = new SchemaBuilder(guid);

            SB.SetReadAccessLevel(AccessLevel.Public);
            SB.SetWriteAccessLevel(AccessLevel.Vendor);

            SB.SetVendorId("NORSATIA");

            SB.AddSimpleField(groupName, typeof(string));
            SB.AddSimpleField(groupID, typeof(string));
            SB.AddSimpleField(gridInfo, typeof(string));
            SB.AddSimpleField(elementInfo, typeof(string));
            SB.AddSimpleField(spaceInfo, typeof(string));
            SB.AddSimpleField(extendInfo, typeof(string));

            SB.SetSchemaName(SchemaName);

            Schema S = SB.Finish();
            
            return S;
        }

        /// <summary>
        /// Lookup runs before creation, so repeated calls return the schema already registered for
        /// the GUID instead of building it a second time.
        /// </summary>
        public static Schema CreateAccesSchema(string SchemaName, Guid guid)
        {
            Schema schema = Schema.Lookup(guid);

            if (schema == null)
            {
                schema = CreateSchema(SchemaName, guid);
            }

            return schema;
        }

        public static void SetSchemaEntity(Element element, string schemaField, object fieldData, string schemaName = "PalcementGrid",
                   string schemaGuid = "580F22B8-8B8D-4C39-B7D4-88547D14CA57")
        {
            // Create schema if only it does not already exist
            Schema schema = CreateAccesSchema(schemaName, new Guid(schemaGuid));
            // A blank entity is created first and is replaced by the element's existing valid
            // entity when there is one. Writing one field therefore keeps the values of the
            // others.
            Autodesk.Revit.DB.ExtensibleStorage.Entity entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);


            // If an entity with this schema already exists
            // add new field to it
            // If there is no entity with this schema
            // create a new one
            if (schema != null)
            {
                Autodesk.Revit.DB.ExtensibleStorage.Entity schemaEntity = element.GetEntity(schema);
                if (schemaEntity.IsValid())
                {
                    entity = schemaEntity;
                }
            }

            Field myField = schema.GetField(schemaField);

            #region fieldDataType
            // The value is written with the Set overload that matches its runtime type. A value of
            // any other type sets no field, but the entity is still written back to the element.
            if (fieldData is int)
            {
                entity.Set<int>(schemaField, (int)fieldData);
            }
            else if (fieldData is short)
            {
                entity.Set<Int16>(schemaField, (Int16)fieldData);
            }
            else if (fieldData is byte)
            {
                entity.Set<byte>(schemaField, (byte)fieldData);
            }
            else if (fieldData is double)
            {
                // Double values are passed with a meters display unit, which Set uses to convert
                // the value.
                entity.Set<Double>(schemaField, (double)fieldData, DisplayUnitType.DUT_METERS);
            }
            else if (fieldData is float)
            {
                entity.Set<float>(schemaField, (float)fieldData);
            }
            else if (fieldData is bool)
            {
                entity.Set<bool>(schemaField, (bool)fieldData);
            }
            else if (fieldData is String)
            {
                entity.Set<String>(schemaField, (String)fieldData);
            }
            else if (fieldData is Guid)
            {
                entity.Set<Guid>(schemaField, (Guid)fieldData);
            }
            else if (fieldData is ElementId)
            {
                entity.Set<ElementId>(schemaField, (ElementId)fieldData);
            }
            else if (fieldData is XYZ)
            {
                entity.Set<XYZ>(schemaField, (XYZ)fieldData);
            }
            else if (fieldData is UV)
            {
                entity.Set<UV>(schemaField, (UV)fieldData);
            }
            #endregion fieldDataType
            // Writing an entity changes the document, so this must run inside an open transaction.
            element.SetEntity(entity);
        }


        /// <summary>
        /// Each call to SetSchemaEntity re-reads the entity, so the fields accumulate on one
        /// entity. spaceInfo is written only when a spatial element is given, and extendInfo only
        /// when extendInfoObj is not null.
        /// </summary>
        public static void SetSchemaFieldsSubComponents(FamilyInstance newFi, string groupId, int x, int y, string xmlGridInfo, SpatialElement spatialElement, GroupToGroupBinding binding, LockedGroupExtendInfo extendInfoObj)
        {
            #region vertex
            SetSchemaEntity(newFi, groupID, groupId, "PalcementGrid", "580F22B8-8B8D-4C39-B7D4-88547D14CA57");

            if (spatialElement != null)
            {
                SetSchemaEntity(newFi, spaceInfo, spatialElement.UniqueId, "PalcementGrid", "580F22B8-8B8D-4C39-B7D4-88547D14CA57");
            }

            SetSchemaEntity(newFi, gridInfo, xmlGridInfo, "PalcementGrid", "580F22B8-8B8D-4C39-B7D4-88547D14CA57");

            // The grid position x, y and the binding are stored together as one XML string in the
            // elementInfo field.
            MepSchemaSubclass simpleSchemaObj = new MepSchemaSubclass(x, y, false, null, null);
            //Binding
            simpleSchemaObj.binding = binding;
            string simpleXmlObj = Serializer.SerializeXml(simpleSchemaObj);

            SetSchemaEntity(newFi, elementInfo, simpleXmlObj, "PalcementGrid", "580F22B8-8B8D-4C39-B7D4-88547D14CA57");

            if (extendInfoObj != null)
            {
                var parameterXmlObj = Serializer.SerializeXml(extendInfoObj);
                SetSchemaEntity(newFi, extendInfo, parameterXmlObj, "PalcementGrid", "580F22B8-8B8D-4C39-B7D4-88547D14CA57");
            }
            #endregion vertex
        }

        public static Autodesk.Revit.DB.ExtensibleStorage.Schema GetSchema()
        {
            // Uses the same GUID as the default in SetSchemaEntity, so it reaches the schema
            // written above.
            return MySchema.GetSchema(new Guid("580F22B8-8B8D-4C39-B7D4-88547D14CA57"));
        }
    }

    /// <summary>
    /// Holds the locked flag of a group. SetSchemaFieldsSubComponents serializes it to XML into the
    /// extendInfo field.
    /// </summary>
    public class LockedGroupExtendInfo
    {
        private bool _groupLocked;
        public bool GroupLocked
        {
            get { return _groupLocked; }
            set { _groupLocked = value; }
        }

        public LockedGroupExtendInfo()
        {
        }

        public LockedGroupExtendInfo(bool lockGroup)
        {
            _groupLocked = lockGroup;
        }
    }
}
