/*
 * Finds schedule views in a Revit document and gathers what is needed to build their fields. The
 * three lookups each scan the ViewSchedule elements with a FilteredElementCollector. They match by
 * name, by unique id, or by a ScheduleInfo stored through extensible storage, and an error is
 * logged and turned into null. The remaining helpers pick an existing non-calculated field, a
 * category id for single-category schedules, and an ordered list of parameter ids. In that list
 * grouping fields come first, and shared parameters are mapped to ids from the full parameter set
 * through ParameterInfoUtilities labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.Schedules
{
    public static class ScheduleUtilities
    {
	    public static ViewSchedule GetScheduleByName(Document document, string scheduleName)
	    {
		    try
		    {
			    var eFilter = new ElementClassFilter(typeof (ViewSchedule));
			    var eCollector = new FilteredElementCollector(document);
			    eCollector.WherePasses(eFilter);

			    IEnumerable<Element> eList = eCollector.Where(element => element.Name == scheduleName);			
			    // First throws when no schedule has this exact name; the catch logs that and the
			    // method returns null. With duplicate names the first in collector order wins.
			    return eList.Cast<ViewSchedule>().First();
		    }
		    catch (Exception exception)
		    {
			    DebugUtilities.WriteLine("  GetScheduleByName(Autodesk.Revit.DB.Document document, string scheduleName)  ", exception);
		    }
            return null;
	    }

        public static ViewSchedule GetScheduleByUID(Document document, string scheduleUID)
        {
            try
            {
                var eFilter = new ElementClassFilter(typeof(ViewSchedule));
                var eCollector = new FilteredElementCollector(document);
                eCollector.WherePasses(eFilter);

                IEnumerable<Element> eList = eCollector.Where(element => element.UniqueId == scheduleUID);
                // Same pattern keyed on UniqueId: no match throws inside First, is logged and
                // yields null.
                return eList.Cast<ViewSchedule>().First();
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine("  GetScheduleByName(Autodesk.Revit.DB.Document document, string scheduleName)  ", exception);
            }
            return null;
        }

        public static ViewSchedule GetScheduleByExtendedDataScheduleInfo(Document document, string configurationUID)
        {
            try
            {
                // Without the schema there is nothing to read, so null is returned without
                // scanning.
                Schema schema = ScheduleInfoDataPersistance.GetSchema();
                if (schema != null)
                {
                    var eFilter = new ElementClassFilter(typeof (ViewSchedule));
                    var eCollector = new FilteredElementCollector(document);
                    eCollector.WherePasses(eFilter);

                    foreach (Element element in eCollector)
                    {
                        if (element != null)
                        {
                            Entity entity = element.GetEntity(schema);
                            if (entity != null && entity.IsValid()) 
                            {
                                // The stored map holds the serialized ScheduleInfo XML under a key
                                // equal to the field name.
                                IDictionary<string, string> data = entity.Get<IDictionary<string, string>>(
                                    ScheduleInfoDataPersistance.FieldName);

                                // The first schedule whose deserialized ConfigurationUID equals
                                // the argument is returned. A missing key, or XML that does not
                                // yield a ScheduleInfo, throws here and ends the whole scan. Later
                                // schedules are then not checked and null comes back.
                                if ((Serializer.DeserializeXml(data[ScheduleInfoDataPersistance.FieldName], typeof(ScheduleInfo)) as ScheduleInfo).ConfigurationUID == configurationUID) {
                                    return element as ViewSchedule;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine("  GetScheduleByExtendedDataScheduleInfo(Autodesk.Revit.DB.Document document, string configurationUID)  ", exception);
            }
            return null;
        }

        public static ScheduleField GetExistingScheduleField(ViewSchedule schedule, SchedulableField schedulableField)
        {
            ScheduleField scheduleField = null;
            try
            {
                if (schedule != null && schedulableField != null)
                {
                    IList<ScheduleFieldId> scheduleFieldIds =
                        schedule.Definition.GetFieldOrder();
                    foreach (var scheduleFieldId in scheduleFieldIds)
                    {
                        // Each field is tried on its own, so one field that throws does not stop
                        // the search over the rest.
                        try
                        {
                            ScheduleField tempScheduleField = schedule.Definition.GetField(scheduleFieldId);
                            // Calculated fields are skipped; the rest are compared with == against
                            // the requested schedulable field, and null is returned when none
                            // matches.
                            if (tempScheduleField != null && !tempScheduleField.IsCalculatedField)
                            {
                                if (tempScheduleField.GetSchedulableField() == schedulableField)
                                {
                                    return tempScheduleField;
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine("  GetExistingScheduleField(ViewSchedule schedule, SchedulableField schedualableField)  ", exception);
            }
            return scheduleField;
        }

        public static ElementId GetCategoryIdForSchedule(List<Category> categories)
        {
            ElementId catId = ElementId.InvalidElementId;
            try
            {
                // Only a single category gives an id; none or several, for example two categories,
                // give InvalidElementId.
                if (categories != null && categories.Count == 1)
                {
                    return categories[0].Id;
                }
            }
            catch { }
            return catId;
        }

        /// <summary>
        /// Builds the column order for a schedule: first one id per entry of groupFields, in that
        /// order, then every selected parameter whose id is not yet listed. Example: groupFields is
        /// ["Level"], a grouping entry named Level has ParameterId 7, and the selected parameters
        /// have ids 7 and 9 with no shared match; the result is [7, 9]. The grouping part is
        /// skipped if groupFields is null. A null selectedParameters throws from the second loop,
        /// which has no catch.
        /// </summary>
        public static List<ElementId> GetFieldsParametrIds(List<string> groupFields,
            Dictionary<string, ParameterInfo> groupingParameters,
            List<ParameterInfo> selectedParameters,
            Dictionary<string, ParameterInfo> allParametersDic)
        {
            List<ParameterInfo> allParameters = null;
            if (allParametersDic != null)
            {
                allParameters = allParametersDic.Values.ToList();
            }
            var allParameterHeaders = new List<ElementId>();
            try
            {
                foreach (string groupField in groupFields)
                {
                    // An exception for one group field, such as from a null groupingParameters,
                    // drops only that field.
                    try
                    {
                        bool groupFieldExist = false;
                        foreach (var item in groupingParameters)
                        {
                            // Grouping parameters match on the plain Name, while selected
                            // parameters below match on the label from GetParameterInfoName.
                            if (item.Value.Name == groupField)
                            {
                                allParameterHeaders.Add(new ElementId(item.Value.ParameterId));
                                groupFieldExist = true;
                                break;
                            }
                        }
                        if (!groupFieldExist)
                        {
                            foreach (ParameterInfo parInfo in selectedParameters)
                            {
                                if (ParameterInfoUtilities.GetParameterInfoName(parInfo) == groupField)
                                {
                                    ElementId elementId = new ElementId(parInfo.ParameterId);
                                    if (allParameters != null)
                                    {
                                        try
                                        {
                                            // A selected shared parameter is replaced by an entry
                                            // of allParameters whose label equals its name and
                                            // which has the same SharedGUID. The ternary makes any
                                            // pair where either side is not shared a non-match. A
                                            // found id of -1 is ignored and the selected id kept.
                                            ParameterInfo parInfoLocal =
                                                allParameters.Find(
                                                    x =>
                                                    ParameterInfoUtilities.GetParameterInfoName(x) == parInfo.Name
                                                    && x.IsShared == true
                                                    && parInfo.IsShared == true
                                                    ? x.SharedGUID == parInfo.SharedGUID
                                                    : false);
                                            if (parInfoLocal != null && parInfoLocal.ParameterId != -1)
                                            {
                                                elementId = new ElementId(parInfoLocal.ParameterId);
                                            }
                                        }
                                        catch { }
                                    }
                                    allParameterHeaders.Add(elementId);
                                    break;
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }

            foreach (ParameterInfo parInfo in selectedParameters)
            {
                ElementId elementId = new ElementId(parInfo.ParameterId);
                if (allParameters != null)
                {
                    try
                    {
                        // Here a match needs only the same label and both sides shared; SharedGUID
                        // is not compared.
                        ParameterInfo parInfoLocal =
                            allParameters.Find(
                                x =>
                                ParameterInfoUtilities.GetParameterInfoName(x) == parInfo.Name && x.IsShared == true
                                ? parInfo.IsShared
                                : false);

                        if (parInfoLocal != null && parInfoLocal.ParameterId != -1)
                        {
                            elementId = new ElementId(parInfoLocal.ParameterId);
                        }
                    }
                    catch { }
                }
                // Ids already added, usually by the grouping pass, are not repeated, so grouping
                // fields keep their leading position.
                if (!allParameterHeaders.Contains(elementId))
                {
                    allParameterHeaders.Add(elementId);
                }
            }
            return allParameterHeaders;
        }
    }
}
