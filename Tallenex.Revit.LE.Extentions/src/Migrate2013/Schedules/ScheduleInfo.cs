/*
 * Stores a configuration identifier on a Revit schedule view through extensible storage. PersistOn
 * serializes the whole object to XML and writes it under a fixed key in a string-dictionary field
 * of the schema entity. It reuses the view's existing entity and dictionary when present, so other
 * keys survive.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.Schedules
{

    public class ScheduleInfo
    {
        private string _configurationUID;
        public string ConfigurationUID
        {
            get { return _configurationUID; }
            set { _configurationUID = value; }
        }
        /// <summary>
        /// Parameterless constructor used by XML serialization.
        /// </summary>
        public ScheduleInfo()
        {
        }
        public ScheduleInfo(string configurationUID)
        {
            _configurationUID = configurationUID;
        }
        public void PersistOn(Autodesk.Revit.DB.ViewSchedule viewSchedule)
        {
            Schema schema = ScheduleInfoDataPersistance.GetOrCreateSchema();
            if (schema != null)
            {
                Entity entity = new Entity(schema);
                Entity EntityInView = viewSchedule.GetEntity(schema);
                System.Collections.Generic.IDictionary<string, string> oDict = new System.Collections.Generic.Dictionary<string, string>();
                Field field = schema.GetField(ScheduleInfoDataPersistance.FieldName);
                // Invalid when the view has no entity for this schema. The new entity and an empty
                // dictionary are then used.
                if (EntityInView.IsValid())
                {
                    entity = EntityInView;
                    oDict = entity.Get<System.Collections.Generic.IDictionary<string, string>>(field);
                }
                if (oDict.ContainsKey(ScheduleInfoDataPersistance.FieldName))
                    oDict[ScheduleInfoDataPersistance.FieldName] = Serializer.SerializeXml(this);
                else
                    oDict.Add(ScheduleInfoDataPersistance.FieldName, Serializer.SerializeXml(this));
                entity.Set<System.Collections.Generic.IDictionary<string, string>>(field, oDict);
                // Writing the entity changes the document, so Revit requires an open transaction
                // here.
                viewSchedule.SetEntity(entity);
            }
        }
    }
}
