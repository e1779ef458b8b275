/*
 * Defines and writes a Revit extensible-storage schema that records grouping data on elements.
 * CreateAccesSchema reuses a schema already registered under the GUID and builds one through
 * CreateSchema only when lookup finds none. SetSchemaEntity writes one field per call, starting
 * from any entity the element already holds so earlier fields are kept. SetSchemaFieldsXY calls it
 * repeatedly to store group name, space, type and a serialized grid record. The field-name
 * constants link the schema definition to these writes.
 */
namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;

    using System;
    using InEnt = Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
    using InBind = Binding;
    using InUt = Utilities;    

    public class GroupingSchema
    {

        public const string groupName = "GroupName";
        public const string spaceID = "SpaceID";
        public const string typeID = "TypeID";
        public const string typeName = "TypeName";

        public const string FlowValue = "FlowValue";

        public const string xIndex = "XIndex";
        public const string yIndex = "YIndex";

        /// <summary>
        /// Creating schema for grouping data.
        /// </summary>
        public static Schema CreateSchema( string SchemaName, Guid guid )
        {
            // Any code may read the data, but only code registered under the set vendor id may
            // write it.
            SchemaBuilder builder = new SchemaBuilder( guid );

            builder.SetReadAccessLevel( AccessLevel.Public );
            builder.SetWriteAccessLevel( AccessLevel.Vendor );
            builder.SetVendorId( "VENDORID" );

            builder.AddSimpleField( groupName, typeof( string ) );
            builder.AddSimpleField( spaceID, typeof( ElementId ) );
            builder.AddSimpleField( typeID, typeof( ElementId ) );
            builder.AddSimpleField( typeName, typeof( string ) );

            // FlowValue is the only numeric field; giving it a length unit type is what lets
            // SetSchemaEntity store doubles together with a display unit.
            FieldBuilder fieldBuilder = builder.AddSimpleField( FlowValue, typeof( double ) );
            fieldBuilder.SetUnitType( UnitType.UT_Length );
            
            builder.SetSchemaName( SchemaName );
            return builder.Finish();
        }

        /// <summary>
        /// Getting existing schema or creating a new one.
        /// </summary>
        public static Schema CreateAccesSchema( string SchemaName, Guid guid )
        {
            // Lookup comes first because Revit refuses to build a second schema with a GUID that
            // is already registered.
            Schema s = Schema.Lookup( guid );
            if ( s == null )
            {
                s = CreateSchema( SchemaName, guid );
            }

            return s;
        }

        /// <summary>
        /// Setting Schema to Element.
        /// </summary>
        public static void SetSchemaEntity( Element element, string schemaField, object fieldData, string schemaName = "GroupingSchemaV01", string schemaGuid = "AC2D1A6E-012E-487D-A751-B81D63F92ADC" )
        {
            Schema s = CreateAccesSchema( schemaName, new Guid( schemaGuid ) );
            Entity entity = new Entity( s );

            if ( s != null )
            {
                // An existing valid entity replaces the empty one, so setting one field keeps the
                // other fields the element already stores; without this, each call would erase the
                // fields written before it.
                Entity ent = element.GetEntity( s );
                if ( ent.IsValid() )
                {
                    // Schema is from new version of plagin
                    entity = ent;
                }
            }

            Field schemaEntry = s.GetField( schemaField );

            // Analizing type of incoming parameter.
            if ( fieldData is int )
            {
                // The runtime type of fieldData picks the typed Set call, and Revit requires it to
                // match the field's declared type, for example a string for groupName or an
                // ElementId for spaceID.
                entity.Set<Int32>( schemaField, (int)fieldData );
            }
            else if ( fieldData is Int16 )
            {
                entity.Set<Int16>( schemaField, (Int16)fieldData );
            }
            else if ( fieldData is Byte )
            {
                entity.Set<Byte>( schemaField, (Byte)fieldData );
            }
            else if ( fieldData is double )
            {
                // Doubles are taken as meters and converted by Revit to its internal length unit
                // before they are stored.
                entity.Set<double>( schemaField, (double)fieldData, DisplayUnitType.DUT_METERS );
            }
            else if ( fieldData is float )
            {
                entity.Set<float>( schemaField, (float)fieldData );
            }
            else if ( fieldData is bool )
            {
                entity.Set<bool>( schemaField, (bool)fieldData );
            }
            else if ( fieldData is string )
            {
                entity.Set<string>( schemaField, (string)fieldData );
            }
            else if ( fieldData is Guid )
            {
                entity.Set<Guid>( schemaField, (Guid)fieldData );
            }
            else if ( fieldData is ElementId )
            {
                entity.Set<ElementId>( schemaField, (ElementId)fieldData );
            }
            else if ( fieldData is XYZ )
            {
                entity.Set<XYZ>( schemaField, (XYZ)fieldData );
            }
            else if ( fieldData is UV )
            {
                entity.Set<UV>( schemaField, (UV)fieldData );
            }

            // Reached for every input, including types that match no branch, in which case the
            // entity is stored unchanged; like any model change, it needs an open transaction.
            element.SetEntity( entity );
        }

        /// <summary>
        /// Setting schema fields for particular element
        /// </summary>
        public static void SetSchemaFieldsXY( FamilyInstance newFi, string xParameterName, int x, int y, InBind.GroupToGroupBinding binding,
            SpatialElement spatialElement, string groupName = "", IVirtualGridManager vgManager = null )
        {
            // Each call rereads the entity written by the previous call, so all of these fields
            // accumulate on the same entity.
            SetSchemaEntity( newFi, GroupingSchema.groupName, groupName );

            // The space id is written only when a spatial element is given; otherwise any space id
            // stored earlier stays.
            if ( null != spatialElement )
                SetSchemaEntity( newFi, spaceID, spatialElement.Id );

            SetSchemaEntity( newFi, typeID, newFi.GetTypeId() );

            VirtualGridInfo gridInfo = null;
            LockedGroupExtendInfo extendInfo = null;
            // Without a manager, the grid record is built with null grid info and null extend
            // info.
            if ( null != vgManager )
            {
                gridInfo = vgManager.GridInfo;
                extendInfo = vgManager.ExtendedInfo;
            }

            InEnt.MepSchemaSubclass subSchClass = new InEnt.MepSchemaSubclass( x, y, false, gridInfo, extendInfo );
            subSchClass.binding = binding;

            // The record, including its binding, is serialized to XML and stored as a string in
            // the typeName field.
            string jsonStr = InUt.Serializer.SerializeXml( subSchClass );
            SetSchemaEntity( newFi, typeName, jsonStr );
        }

        /// <summary>
        /// Возвращает схему по умолчанию
        /// </summary>
        public static Schema GetSchema()
        {
            // Uses the same GUID as SetSchemaEntity's default, so it addresses the schema that
            // those writes use.
            return Common.MySchema.GetSchema( new Guid( "AC2D1A6E-012E-487D-A751-B81D63F92ADC" ) );
        }
    }
}
