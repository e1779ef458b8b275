/*
 * Carries a configuration UID and stores itself, serialized to XML, in a schedule's extensible
 * storage. PersistOn gets or creates the schema and reuses the schedule's existing entity and
 * string dictionary when there is one. It writes the serialized object under a key equal to the
 * schema's field name and sets the entity back on the schedule.
 * ScheduleUtilities.GetScheduleByExtendedDataScheduleInfo reads that same key to find a schedule
 * by its UID.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Migrate2013.Schedules
{
    public class ScheduleInfo
    {
        private string _configurationUID;

        public string ConfigurationUID
        {
            get { return _configurationUID; }
            set { _configurationUID = value; }
        }

	    public ScheduleInfo() { }
        public ScheduleInfo(string configurationUID)
        {
            _configurationUID = configurationUID;
        }

        public void PersistOn(ViewSchedule viewSchedule)
        {
            Schema schema = ScheduleInfoDataPersistance.GetOrCreateSchema();

            if (schema != null)
            {
                Entity entityTemplate = new Entity(schema);

                Entity entityElement = viewSchedule.GetEntity(schema);

                IDictionary<string, string> scheduleInfoDictionary = new Dictionary<string, string>();

                Field scheduleInfoField = schema.GetField(ScheduleInfoDataPersistance.FieldName);

                // Without a stored entity, the new template and an empty dictionary are used.
                // Otherwise the stored dictionary is kept, so any other keys in it survive.
                if (entityElement.IsValid())
                {
                    entityTemplate = entityElement;

                    scheduleInfoDictionary = entityTemplate.Get<IDictionary<string, string>>(scheduleInfoField);
                }

                // The key is updated or added, so calling this twice replaces the value instead of
                // throwing on a duplicate key.
                if (scheduleInfoDictionary.ContainsKey(ScheduleInfoDataPersistance.FieldName))
                {
                    scheduleInfoDictionary[ScheduleInfoDataPersistance.FieldName] = Serializer.SerializeXml(this);
                }
                else
                {
                    scheduleInfoDictionary.Add(ScheduleInfoDataPersistance.FieldName, Serializer.SerializeXml(this));
                }

                entityTemplate.Set<IDictionary<string, string>>(scheduleInfoField, scheduleInfoDictionary);

                // SetEntity modifies the document, so Revit requires an open transaction around
                // this call.
                viewSchedule.SetEntity(entityTemplate);
            }
        }
    }
}
