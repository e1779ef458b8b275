/*
 * Finds schedules in a Revit document by name, unique id or stored configuration UID. It also
 * locates existing schedule fields and turns parameter lists into ElementIds for schedule fields.
 * Each lookup scans every ViewSchedule through a FilteredElementCollector, and on an exception it
 * logs through DebugUtilities and returns null. The configuration lookup reads the dictionary that
 * ScheduleInfo.PersistOn writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Electrical;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Migrate2013.Schedules
{
    public static class ScheduleUtilities
    {
        /// <summary>
        /// First() throws when no schedule matches, and the catch turns that into a logged null, so
        /// callers get null for not found. When several schedules share the name, the first one in
        /// collector order is returned.
        /// </summary>
        public static ViewSchedule GetScheduleByName(Document document, string scheduleName)
        {
            try
            {
                ElementClassFilter filter = new ElementClassFilter(typeof(ViewSchedule));

                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WherePasses(filter);

                // The name comparison is exact and case-sensitive.
                IEnumerable<Element> allSchedules = collector.Where(element => element.Name == scheduleName);

                ViewSchedule schedule = allSchedules.Cast<ViewSchedule>().First();

                return schedule;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetScheduleByName(Autodesk.Revit.DB.Document document, string scheduleName)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Follows the same pattern as the name lookup but matches on UniqueId, which is stable for
        /// an element within its document.
        /// </summary>
        public static ViewSchedule GetScheduleByUID(Document document, string scheduleUID)
        {
            try
            {
                ElementClassFilter filter = new ElementClassFilter(typeof(ViewSchedule));

                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WherePasses(filter);

                IEnumerable<Element> allSchedules = collector.Where(element => element.UniqueId == scheduleUID);

                ViewSchedule schedule = allSchedules.Cast<ViewSchedule>().First();

                return schedule;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetScheduleByName(Autodesk.Revit.DB.Document document, string scheduleName)  ", ex);
            }

            return null;
        }

        public static ViewSchedule GetScheduleByExtendedDataScheduleInfo(Document document, string configurationUID)
        {
            try
            {
                // GetSchema is used here, not GetOrCreateSchema, so no schema is created during a
                // lookup. When it yields null, nothing is scanned and null is returned.
                Schema schema = ScheduleInfoDataPersistance.GetSchema();

                if (schema != null)
                {
                    ElementClassFilter filter = new ElementClassFilter(typeof(ViewSchedule));

                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    collector.WherePasses(filter);

                    foreach (Element element in collector)
                    {
                        if (element != null)
                        {
                            Entity entity = element.GetEntity(schema);
                            if (entity != null && entity.IsValid())
                            {
                                // If an entity lacks the key, or its XML does not deserialize to a
                                // ScheduleInfo, the exception ends the whole scan. The only catch
                                // is outside the loop, so null is returned even if a later
                                // schedule would match.
                                IDictionary<string, string> fieldDictionary = entity.Get<IDictionary<string, string>>(ScheduleInfoDataPersistance.FieldName);

                                if ((Serializer.DeserializeXml(fieldDictionary[ScheduleInfoDataPersistance.FieldName], typeof(ScheduleInfo)) as ScheduleInfo).ConfigurationUID == configurationUID)
                                {
                                    return element as ViewSchedule;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetScheduleByExtendedDataScheduleInfo(Autodesk.Revit.DB.Document document, string configurationUID)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Walks the schedule's fields in display order and returns the first non-calculated field
        /// whose schedulable field equals the given one. It returns null when there is no match or
        /// when either argument is null.
        /// </summary>
        public static ScheduleField GetExistingScheduleField(ViewSchedule schedule, SchedulableField schedulableField)
        {
            ScheduleField existingField = null;

            try
            {
                if (schedule != null && schedulableField != null)
                {
                    IList<ScheduleFieldId> fieldsIds = schedule.Definition.GetFieldOrder();
                    foreach (ScheduleFieldId currFieldId in fieldsIds)
                    {
                        // This catch is per field, so one field that throws is skipped and the
                        // search continues.
                        try
                        {
                            ScheduleField currField = schedule.Definition.GetField(currFieldId);
                            // Calculated fields are filtered out before GetSchedulableField is
                            // called on them.
                            if (currField != null && !currField.IsCalculatedField())
                            {
                                SchedulableField currSchFld = currField.GetSchedulableField();
                                {
                                    if (currSchFld == schedulableField)
                                    {
                                        return currField;
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetExistingScheduleField(ViewSchedule schedule, SchedulableField schedualableField)  ", ex);
            }

            return existingField;
        }

        /// <summary>
        /// Only a list with exactly one category yields that category's id. Null, empty or
        /// multi-category lists give InvalidElementId; for example, Walls and Doors together give
        /// InvalidElementId, which ViewSchedule.CreateSchedule takes to mean a multi-category
        /// schedule.
        /// </summary>
        public static ElementId GetCategoryIdForSchedule(List<Category> categories)
        {
            ElementId catId = ElementId.InvalidElementId;

            try
            {
                if (categories != null)
                {
                    if (categories.Count == 1)
                    {
                        return categories[0].Id;
                    }
                }
            }
            catch { }

            return catId;
        }
        /// <summary>
        /// Builds the ordered id list for schedule fields. First come the grouping fields, in
        /// groupFields order, each resolved through groupingParameters or else selectedParameters.
        /// Then every selected parameter not already listed is added. For example, groupFields
        /// ["A"], with grouping A id 10 and selected A (10) and B (300), yields [10, 300].
        /// </summary>
        public static List<ElementId> GetFieldsParametrIds(
            List<string> groupFields,
            Dictionary<string, ParameterInfo> groupingParameters,
            List<ParameterInfo> selectedParameters,
            Dictionary<string, ParameterInfo> allParametersDic)
        {
            // When no dictionary is supplied, the ids come straight from the ParameterInfo objects
            // without any substitution.
            List<ParameterInfo> parameterInfosList = null;
            if (allParametersDic != null)
            {
                parameterInfosList = allParametersDic.Values.ToList();
            }

            List<ElementId> fieldsParametrs = new List<ElementId>();

            // If groupFields or groupingParameters is null, the outer catch skips the first pass,
            // but the second pass still runs.
            try
            {
                foreach (string currFieldName in groupFields)
                {
                    try
                    {
                        bool found = false;

                        foreach (KeyValuePair<string, ParameterInfo> grEl in groupingParameters)
                        {
                            // Grouping parameters are matched on Name, and the first hit wins.
                            if (grEl.Value.Name == currFieldName)
                            {
                                fieldsParametrs.Add(new ElementId(grEl.Value.ParameterId));
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            foreach (ParameterInfo parInfo in selectedParameters)
                            {
                                // Selected parameters are matched on GetParameterInfoName rather
                                // than on Name.
                                if (ParameterInfoUtilities.GetParameterInfoName(parInfo) == currFieldName)
                                {
                                    ElementId parElementId = new ElementId(parInfo.ParameterId);

                                    if (parameterInfosList != null)
                                    {
                                        try
                                        {
                                            // Looks for a dictionary entry with the same name and
                                            // the same shared GUID, where both parameters are
                                            // shared. Its id replaces the selected one. For
                                            // example, selected id 500 and a matching entry id 812
                                            // give 812.
                                            ParameterInfo parInfoEng = parameterInfosList.Find(x =>
                                                (ParameterInfoUtilities.GetParameterInfoName(x) == parInfo.Name) &&
                                                x.IsShared && parInfo.IsShared && x.SharedGUID == parInfo.SharedGUID);

                                            // A ParameterId of -1 is treated as having no id, so
                                            // the original id is kept.
                                            if (parInfoEng != null && parInfoEng.ParameterId != -1)
                                            {
                                                parElementId = new ElementId(parInfoEng.ParameterId);
                                            }
                                        }
                                        catch { }
                                    }

                                    fieldsParametrs.Add(parElementId);
                                    break;
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }

            // selectedParameters must be non-null, because this loop has no try around it.
            foreach (ParameterInfo parInfo in selectedParameters)
            {
                ElementId parElementId = new ElementId(parInfo.ParameterId);
                if (parameterInfosList != null)
                {
                    try
                    {
                        // Unlike the first pass, this match ignores SharedGUID, so the first
                        // shared entry with the same name is taken.
                        ParameterInfo parInfoEng = parameterInfosList.Find(x =>
                            (ParameterInfoUtilities.GetParameterInfoName(x) == parInfo.Name) &&
                            x.IsShared && parInfo.IsShared);

                        if (parInfoEng != null && parInfoEng.ParameterId != -1)
                        {
                            parElementId = new ElementId(parInfoEng.ParameterId);
                        }
                    }
                    catch { }
                }

                // Contains compares ElementIds by value, so a selected parameter already added
                // during grouping is not added again.
                if (!fieldsParametrs.Contains(parElementId))
                {
                    fieldsParametrs.Add(parElementId);
                }
            }

            return fieldsParametrs;
        }
    }
}
