/*
 * Builds and refreshes Revit schedule views for one category from a list of parameter ids.
 * CreateShedule asks the user for a name, creates the schedule in one optional transaction, then
 * adds fields and renames it in a second one. UpdateSchedule drops the non-calculated fields whose
 * parameter is not requested, clears filters and sorting, re-adds fields and reorders them, and it
 * starts no transaction of its own. Both go through AddFields2, which hands each field to
 * SetFilter, SetFormating, SetSort and SetHasTotals. Most failures along the way are swallowed or
 * only logged, so a call can leave a schedule partly set up.
 */
#region Namespaces


using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Mui;
using View = Autodesk.Revit.DB.View;

#endregion

namespace Tallenex.Revit.LE.Extentions.Migrate2013.Schedules
{
    /// <summary>
    /// Has no fields; every method works only on the Document and schedule it is given.
    /// </summary>
    public class ScheduleManager
    {

        /// <summary>
        /// Returns null when the name prompt is cancelled. When useTransaction is false, the caller
        /// must already have a transaction open on doc. An exception from CreateSchedule is not
        /// caught here and reaches the caller after the finally block runs.
        /// </summary>
        public ViewSchedule CreateShedule(Document doc, ElementId catId, List<ElementId> parametersIds,
                                                          List<ElementAndParameter> elAndPar, String intendedScheduleName, bool useTransaction = false, List<ElementId> totalParamIds = null)
        {

            bool isCanceled = false;
            // A blank name makes Revit's default name for the category the prefilled value.
            // Otherwise the given name is prefilled, and the user can edit it in both cases.
            if (String.IsNullOrWhiteSpace(intendedScheduleName))
            {
                String defaultScheduleName = ViewSchedule.GetDefaultNameForSchedule(doc, catId);
                intendedScheduleName = PromptForScheduleName(defaultScheduleName, out isCanceled);
            }
            else
            {
                intendedScheduleName = PromptForScheduleName(intendedScheduleName, out isCanceled);
            }

            // Cancelling returns before anything is created in the document.
            if (isCanceled)
                return null;

            bool isValidCat = ViewSchedule.IsValidCategoryForSchedule(catId);

            ViewSchedule newSchedule = null;
            // Declared outside the try block so that the finally block can commit whatever was
            // started.
            Transaction transaction = null;
            try
            {
                if (useTransaction)
                {
                    transaction = new Transaction(doc, Localization.GetString("menuItemCreateUpdateSchedule"));
                    transaction.Start();
                }
                // InvalidElementId is passed as the area scheme, so the schedule is a plain
                // category schedule.
                newSchedule = ViewSchedule.CreateSchedule(doc, catId, ElementId.InvalidElementId);
            }
            finally
            {
                // Commits even when CreateSchedule threw, and a failing commit is ignored, so the
                // caller only sees the original exception.
                if (useTransaction)
                {
                    try
                    {
                        transaction.Commit();
                    }
                    catch
                    {
                    }
                }
            }
            // Fields are set up in a second transaction, so the created schedule stays committed
            // even if this step fails.
            if (newSchedule != null)
            {
                // Stays true only when Revit rejects the name, so the success message does not
                // follow the name-conflict message.
                Boolean scheduleNameIsWrong = false;
                try
                {
                    if (useTransaction)
                    {
                        transaction = new Transaction(doc, Localization.GetString("menuItemCreateUpdateSchedule"));
                        transaction.Start();
                    }
                    // The returned field ids are not needed here; fields keep the order in which
                    // AddFields2 added them.
                    AddFields2(newSchedule, doc, parametersIds, elAndPar, totalParamIds);
                    // Rename the new schedule
                    try
                    {
                        // A blank name, which the prompt also returns after an internal failure,
                        // keeps the name Revit assigned.
                        if (!String.IsNullOrWhiteSpace(intendedScheduleName))
                            newSchedule.Name = intendedScheduleName;
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException)
                    {
                        // Revit rejects a duplicate or invalid name with ArgumentException. The
                        // message shows both the intended name and the name the schedule actually
                        // keeps.
                        scheduleNameIsWrong = true;
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageScheduleNameExists", intendedScheduleName, newSchedule.Name), MessageBoxIcon.Asterisk);
                    }
                    catch (Exception)
                    {
                    }
                }
                catch
                {

                }
                finally
                {
                    // Commits whatever fields were added before any failure, so partial setup is
                    // kept.
                    if (useTransaction)
                    {
                        try
                        {
                            transaction.Commit();
                        }
                        catch
                        {
                        }
                    }
                }
                if (!scheduleNameIsWrong)
                {
                    // Shows the schedule's final name, which may still be Revit's default.
                    MessageBoxUtilities.ShowMessage1(
                               Localization.GetString("globalCaptionScheduleCreated")
                                   + " "
                                   + newSchedule.Name, MessageBoxIcon.Asterisk);
                }

            }
            return newSchedule;
        }

        /// <summary>
        /// Order matters. Stale fields go first so that AddFields2 only refreshes the kept ones.
        /// Clearing sort/group lets SetSort make the first newly added field the grouping, and if
        /// every requested field already existed, the schedule ends with no sort at all. Needs an
        /// open transaction on doc.
        /// </summary>
        public void UpdateSchedule(Document doc, ElementId catId, List<ElementId> paramIds,
                                                List<ElementAndParameter> elAndPar, ViewSchedule scheduleForUpdate, List<ElementId> totalParamIds = null)
        {

            List<ScheduleFieldId> calculatedFields =
                                        RemoveFields(doc, scheduleForUpdate, paramIds, elAndPar);
            scheduleForUpdate.Definition.ClearFilters();
            scheduleForUpdate.Definition.ClearSortGroupFields();
            List<ScheduleFieldId> fieldIdWithSame
                                        = AddFields2(scheduleForUpdate, doc, paramIds, elAndPar, totalParamIds);
            // Calculated fields follow the requested ones. For example, fields A, B and Calc with
            // paramIds [B, C] become [B, C, Calc]: A is removed and C is added.
            fieldIdWithSame.AddRange(calculatedFields);
            IList<ScheduleFieldId> fieldOrder = scheduleForUpdate.Definition.GetFieldOrder();
            // Any field still in the schedule but not yet listed is appended in its current order,
            // so the order passed on covers every field.
            foreach (ScheduleFieldId fieldId in fieldOrder)
            {
                if (!fieldIdWithSame.Contains(fieldId))
                    fieldIdWithSame.Add(fieldId);
            }
            scheduleForUpdate.Definition.SetFieldOrder(fieldIdWithSame);
            MessageBoxUtilities.ShowMessage1(Localization.GetString("globalCaptionScheduleUpdated")
                                                        + " "
                                                        + scheduleForUpdate.Name
                                                        , MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// canceled starts true and turns false only when the dialog returns OK. An exception while
        /// building or showing the form gives "" with canceled still true. On OK the typed value is
        /// returned unchanged, even if it is blank.
        /// </summary>
        public String PromptForScheduleName(String defaultName, out bool canceled,
                                                        string labelText = "")
        {

            String scheduleName = "";
            canceled = true;
            try
            {
                if (String.IsNullOrWhiteSpace(labelText))
                    labelText = Localization.GetString("messageEnterScheduleName");
                FormGetValue form = new FormGetValue(
                                    Localization.GetString("globalCaptionScheduleName"),
                                    typeof(String), labelText);

                form.SetDefaultValueString(defaultName);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    canceled = false;
                    return form.ReturnValue;
                }
            }
            catch
            {
            }
            return scheduleName;
        }

        /// <summary>
        /// Lists the fields a schedule of this category could show, without keeping a schedule. A
        /// temporary schedule is created inside a SubTransaction and rolled back, so the caller
        /// must have a transaction open. Returns null for a category that cannot be scheduled or on
        /// any failure.
        /// </summary>
        public static IList<SchedulableField> GetCategorySchedulableFields(Document doc, ElementId catId)
        {
            IList<SchedulableField> fieldList = null;

            try
            {
                if (ViewSchedule.IsValidCategoryForSchedule(catId))
                {
                    // Create a new schedule with the correct category
                    SubTransaction transaction = new SubTransaction(doc);
                    transaction.Start();
                    try
                    {
                        ViewSchedule schedule = ViewSchedule.CreateSchedule(doc, catId, ElementId.InvalidElementId);
                        fieldList = schedule.Definition.GetSchedulableFields();
                    }
                    finally
                    {
                        transaction.RollBack();
                    }
                }
            }
            catch
            {
            }

            return fieldList;
        }

        /// <summary>
        /// Makes sure each requested parameter has a field and returns their FieldIds in request
        /// order without duplicates. Fields that already exist only get their filter and totals
        /// refreshed. New fields also get formatting and possibly the sort. A failure on one id is
        /// ignored and the loop moves on to the next.
        /// </summary>
        public List<ScheduleFieldId> AddFields2(
                                    ViewSchedule schedule,
                                    Document doc,
                                    List<ElementId> neededParIds,
                                    List<ElementAndParameter> elAndParForFilter,
                                    List<ElementId> totalParamIds = null)
        {
            List<ScheduleFieldId> fieldIdWithSame = new List<ScheduleFieldId>();
            try
            {
                List<SchedulableField> fieldsAvaliable = schedule.Definition.GetSchedulableFields() as List<SchedulableField>;
                foreach (ElementId neededParId in neededParIds)
                {
                    try
                    {
                        // Only the first match is used. Schedulable fields with no parameter
                        // (invalid id) never match, so such fields cannot be requested through
                        // this lookup.
                        SchedulableField theseField = fieldsAvaliable.Find(x => (x != null)
                                                                        && (x.ParameterId != null) && (x.ParameterId != ElementId.InvalidElementId)
                                                                        && x.ParameterId == neededParId);
                        // The id -181818 overrides any match: the schedule becomes non-itemized
                        // and a Count field is requested instead.
                        if (neededParId.IntegerValue == -181818)
                        {
                            schedule.Definition.IsItemized = false;
                            theseField = new SchedulableField(ScheduleFieldType.Count);
                        }
                        if (theseField != null)
                        {
                            // A field already in the schedule only gets its filter and totals
                            // refreshed; AddField is attempted below only when there is none, and
                            // any failure there is ignored.
                            ScheduleField existingField = ScheduleUtilities.GetExistingScheduleField(schedule, theseField);
                            // An existing field is not added again and gets no new formatting or
                            // sorting.
                            if (existingField != null)
                            {
                                if (!fieldIdWithSame.Contains(existingField.FieldId))
                                    fieldIdWithSame.Add(existingField.FieldId);
                                SetFilter(schedule, elAndParForFilter, existingField);
                                SetHasTotals(schedule, totalParamIds, existingField);
                            }
                            ScheduleField field = null;

                            try
                            {
                                // When AddField fails, field stays null and the id is left out of
                                // the result.
                                if (existingField == null)
                                    field = schedule.Definition.AddField(theseField);
                            }
                            catch { }
                            if (field != null)
                            {
                                if (!fieldIdWithSame.Contains(field.FieldId))
                                    fieldIdWithSame.Add(field.FieldId);
                                SetFilter(schedule, elAndParForFilter, field);
                                SetFormating(doc, field);
                                SetSort(schedule, elAndParForFilter, field);
                                SetHasTotals(schedule, totalParamIds, field);
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }

            return fieldIdWithSame;
        }

        /// <summary>
        /// Only switches totals on. It does so when the field's parameter is among totalParamIds
        /// and Revit allows totalling that field. A null or empty list leaves the field unchanged,
        /// and existing totals are never cleared.
        /// </summary>
        private void SetHasTotals(ViewSchedule schedule, List<ElementId> totalParamIds, ScheduleField existingField)
        {
            try
            {
                if (totalParamIds != null && totalParamIds.Count > 0)
                    if (totalParamIds.Any(x => x == existingField.ParameterId))
                        if (existingField.CanTotal())
                            existingField.HasTotals = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only the first field added to a schedule with no sort/group entries becomes the
        /// grouping, with its header shown. Later fields leave the sort unchanged.
        /// </summary>
        private void SetSort(ViewSchedule schedule, List<ElementAndParameter> elAndPar, ScheduleField field)
        {
            try
            {
                if (schedule.Definition.GetSortGroupFieldCount() == 0)
                {
                    ScheduleSortGroupField sortGroupLevel = new ScheduleSortGroupField(field.FieldId);
                    sortGroupLevel.ShowHeader = true;
                    schedule.Definition.AddSortGroupField(sortGroupLevel);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies only to fields whose ParameterId value is a BuiltInParameter, so other
        /// parameters keep their default look. Integer or double fields get three times their
        /// current width and left alignment, for example 0.5 becomes 1.5. All other storage types
        /// are centred. Errors are logged rather than thrown.
        /// </summary>
        private static void SetFormating(Document doc, ScheduleField field)
        {
            try
            {
                if (Enum.IsDefined(typeof(BuiltInParameter), field.ParameterId.IntegerValue))
                {
                    BuiltInParameter bip = (BuiltInParameter)field.ParameterId.IntegerValue;
                    StorageType storageType = doc.get_TypeOfStorage(bip);
                    // Narrow the numbers.
                    if (storageType == StorageType.Double
                        || storageType == StorageType.Integer)
                    {
                        field.GridColumnWidth = 3 * field.GridColumnWidth;
                        field.HorizontalAlignment = ScheduleHorizontalAlignment.Left;
                    }
                    else
                    {
                        field.HorizontalAlignment = ScheduleHorizontalAlignment.Center;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  SetFormating(Document doc, ScheduleField field)  ", ex);
            }
        }

        /// <summary>
        /// Filters the schedule to rows equal to one element's current value for the field's
        /// parameter. The first elAndPar entry with the same valid parameter id supplies the
        /// element. Storage types other than the four listed, a parameter that is not found, or a
        /// null list add no filter.
        /// </summary>
        private static void SetFilter(ViewSchedule schedule, List<ElementAndParameter> elAndPar, ScheduleField field)
        {
            try
            {
                ElementAndParameter elementParameter = elAndPar.Find(x => (x.ParameterId == field.ParameterId)
                                                                       && (x.ParameterId != ElementId.InvalidElementId));
                if (elementParameter != null)
                {
                    // The parameter id is cast to BuiltInParameter. When the element itself gives
                    // nothing, the same lookup is tried on the element returned by
                    // GetObjectTypeAsElement.
                    Parameter parameter = elementParameter.Element.GetParameter((BuiltInParameter)elementParameter.ParameterId.IntegerValue);
                    if (parameter == null)
                        parameter = elementParameter.Element.GetObjectTypeAsElement(null).
                            GetParameter((BuiltInParameter)elementParameter.ParameterId.IntegerValue);
                    if (parameter != null)
                    {
                        ScheduleFilter newFilter = null;
                        switch (parameter.StorageType)
                        {
                            case StorageType.Integer:
                                newFilter = new ScheduleFilter(field.FieldId, ScheduleFilterType.Equal, parameter.AsInteger());
                                break;
                            case StorageType.Double:
                                newFilter = new ScheduleFilter(field.FieldId, ScheduleFilterType.Equal, parameter.AsDouble());
                                break;
                            case StorageType.String:
                                newFilter = new ScheduleFilter(field.FieldId, ScheduleFilterType.Equal, parameter.AsString());
                                break;
                            case StorageType.ElementId:
                                newFilter = new ScheduleFilter(field.FieldId, ScheduleFilterType.Equal, parameter.AsElementId());
                                break;
                        }
                        if (newFilter != null)
                        {
                            schedule.Definition.AddFilter(newFilter);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes every non-calculated field whose parameter is not in paramIds and returns the
        /// FieldIds of the calculated fields, which are always kept. On an exception the error is
        /// logged, removals already made stay, and the ids collected so far are returned.
        /// </summary>
        private List<ScheduleFieldId> RemoveFields(Document doc, ViewSchedule scheduleForUpdate, List<ElementId> paramIds,
                                                                                        List<ElementAndParameter> elAndPar)
        {

            List<ScheduleFieldId> calculatedFields = new List<ScheduleFieldId>();
            try
            {
                if ((scheduleForUpdate != null) && (scheduleForUpdate.Definition != null))
                    for (int i = scheduleForUpdate.Definition.GetFieldCount() - 1; i >= 0; i--)
                    {
                        ScheduleField scheduleField = scheduleForUpdate.Definition.GetField(i);
                        if (scheduleField != null)
                            if (!scheduleField.IsCalculatedField)
                            {
                                if (!paramIds.Contains(scheduleField.ParameterId))
                                    scheduleForUpdate.Definition.RemoveField(i);
                            }
                            else
                            {
                                calculatedFields.Add(scheduleField.FieldId);
                            }
                    }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RemoveFields(Document doc, ViewSchedule scheduleForUpdate, List<ElementId> paramIds, List<ElementAndParameter> elAndPar)  ", ex);
            }

            return calculatedFields;
        }
    }
}
