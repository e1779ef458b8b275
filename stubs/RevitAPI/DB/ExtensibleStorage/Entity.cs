// Stand-in for the CAD host's API type Entity.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>The values of a schema's fields, as stored on one element.</summary>
    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }

        public Schema Schema { get; }

        /// <summary>Stand-in only: an entity of the same schema holding the same values.</summary>
        internal Entity Copy()
        {
            Entity copy = new Entity(Schema);
            foreach (KeyValuePair<string, object> value in values)
                copy.values[value.Key] = value.Value;
            return copy;
        }

        /// <summary>An empty entity (of no schema) is what elements give for a schema they lack.</summary>
        public bool IsValid() => Schema != null;

        public T Get<T>(Field field) => values.TryGetValue(field.FieldName, out object value) ? (T)value : default(T);
        public T Get<T>(string fieldName) => Get<T>(Schema.GetField(fieldName));
        public void Set<T>(Field field, T value) => values[field.FieldName] = value;
        public void Set<T>(string fieldName, T value) => Set(Schema.GetField(fieldName), value);

        /// <summary>Values are kept as given, so the unit of a number changes nothing here.</summary>
        public T Get<T>(string fieldName, DisplayUnitType unit) => Get<T>(fieldName);
        public void Set<T>(string fieldName, T value, DisplayUnitType unit) => Set(fieldName, value);
    }
}
