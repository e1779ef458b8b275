using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MySchema
    {
        /// <summary>
        /// The schema of the parameters' tool tips kept on the project information.
        /// </summary>
        public static class ParameterDataManagerSchemaData
        {
            public const string SchemaName = "ParameterDataManagerSchemaData";
        }

        /// <summary>
        /// The schema of RvtPersistence's key-value data kept on the project information.
        /// </summary>
        public static class RvtPersistenceSchemaData
        {
            public const string SchemaName = "RvtPersistenceSchemaData";
        }

        /// <summary>
        /// The schema of the name that already holds data on one of the elements, else the one of
        /// the name made in this session, else a new one with one field of the type.
        /// </summary>
        public static Schema GetOrCreateSchema(string schemaName, Element[] elements, UnitType unitType, string fieldName, string documentation, Type fieldType)
        {
            Schema schema = GetSchemaByNameAndValidEntityByElements(schemaName, elements.ToList())
                ?? Schema.ListSchemas().FirstOrDefault(s => s.SchemaName == schemaName);
            return schema ?? Persistence.ProjectInfoSchema.GetOrCreateSchema(schemaName, Guid.NewGuid(), unitType, fieldName, documentation, fieldType);
        }
    }
}
