using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// Finds the extensible storage schemas the tools keep their data in.
    /// </summary>
    public partial class MySchema
    {
        /// <summary>
        /// The schema of the guid, null when none is made in this session.
        /// </summary>
        public static Schema GetSchema(Guid guid)
        {
            return Schema.Lookup(guid);
        }

        /// <summary>
        /// The schema of the name that holds a valid entity on at least one of the elements; null
        /// when none does.
        /// </summary>
        public static Schema GetSchemaByNameAndValidEntityByElements(string schemaName, List<Element> elements)
        {
            foreach (Schema schema in Schema.ListSchemas())
            {
                if (schema.SchemaName == schemaName && elements.Any(e => e != null && e.GetEntity(schema).IsValid()))
                {
                    return schema;
                }
            }
            return null;
        }
   
        /// <summary>
        /// The string the element keeps in the schema's field; null when it has no such data.
        /// </summary>
        public static string GetEntityValueString(Schema schema, Element element, string fieldName)
        {
            Entity entity = element.GetEntity(schema);
            return entity.IsValid() ? entity.Get<string>(fieldName) : null;
        }

        /// <summary>
        /// Keeps the string in the schema's field on the element, beside its other fields there.
        /// </summary>
        public static void SetSchemaEntity(Schema schema, Element element, string fieldName, string value)
        {
            Entity entity = element.GetEntity(schema);
            if (!entity.IsValid())
                entity = new Entity(schema);
            entity.Set<string>(fieldName, value);
            element.SetEntity(entity);
        }

        /// <summary>
        /// The schema of the guid with one string field, made when there is none yet.
        /// </summary>
        public static Schema GetOrCreateSchema(string schemaName, Guid guid, string fieldName, string documentation)
        {
            return Persistence.ProjectInfoSchema.GetOrCreateSchema(schemaName, guid, fieldName, documentation);
        }

        /// <summary>
        /// Erases the schema of the guid (as text) with the data all elements keep in it; nothing
        /// when no such schema is made.
        /// </summary>
        public static void EraseSchemaAndAllEntities(string guid)
        {
            Schema schema = GetSchema(new Guid(guid));
            if (schema != null)
                Schema.EraseSchemaAndAllEntities(schema, false);
        }
    }
}
