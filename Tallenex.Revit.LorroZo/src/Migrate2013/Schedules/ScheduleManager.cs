/*
 * Builds and updates Revit schedule views for one category from a list of parameter ids.
 * CreateShedule asks the user for a name, creates the schedule and hands the ids to AddFields2.
 * AddFields2 adds or reuses one field per id and, through SetFilter, SetFormating, SetSort and
 * SetHasTotals, attaches equality filters, alignment, a first sort/group key and totals.
 * UpdateSchedule first drops unwanted plain fields, clears filters and sorting, reruns AddFields2
 * and rebuilds the field order. GetCategorySchedulableFields lists a category's schedulable fields
 * by creating a throwaway schedule inside a rolled-back subtransaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Controls;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.Migrate2013.Schedules
{
    /// <summary>
    /// Has no fields, so every method works only on the document, schedule and lists passed in.
    /// </summary>
    public class ScheduleManager
    {
        #region schedules

        /// <summary>
        /// Returns null when the name dialog is cancelled; otherwise it returns the new schedule,
        /// even when renaming fails. With useTransaction false, the caller must already have an
        /// open transaction, because CreateSchedule modifies the document.
        /// </summary>
        public ViewSchedule CreateShedule(Document doc, ElementId catId, List<ElementId> parametersIds, List<ElementAndParameter> elAndPar, string intendedScheduleName, bool useTransaction = false, List<ElementId> totalParamIds = null)
        {
            bool canceled = false;

            // A blank name only changes the dialog's preset to Revit's default name for the
            // category. Either way the user sees the dialog and may edit the name or cancel.
            if (String.IsNullOrWhiteSpace(intendedScheduleName))
            {
                string defaultScheduleName = ViewSchedule.GetDefaultNameForSchedule(doc, catId);
                intendedScheduleName = this.PromptForScheduleName(defaultScheduleName, out canceled);
            }
            else { intendedScheduleName = this.PromptForScheduleName(intendedScheduleName, out canceled); }

            // A cancelled prompt returns before any transaction starts or any element is created,
            // so the document is left unchanged.
            if (canceled) { return null; }

            ViewSchedule resSchedule = null;
            bool ok = ViewSchedule.IsValidCategoryForSchedule(catId);
            Transaction transaction = null;
            try
            {
                if (useTransaction)
                {
                    transaction = new Transaction(doc, Mui.Localization.GetString("menuItemCreateUpdateSchedule"));
                    transaction.Start();
                }
                // Passing InvalidElementId as the area scheme id makes an ordinary, non-area
                // schedule.
                resSchedule = ViewSchedule.CreateSchedule(doc, catId, ElementId.InvalidElementId);
            }
            catch
            {
                // If creation throws, an open transaction is committed rather than left open, and
                // the original exception is then rethrown to the caller.
                if (useTransaction)
                {
                    try { transaction.Commit(); }
                    catch { }
                }
                throw;
            }

            if (resSchedule != null)
            {
                // Fields are added and the schedule renamed before the transaction is committed.
                AddFields2(resSchedule, doc, parametersIds, elAndPar, totalParamIds);
                bool nameTaken = false;
                try
                {
                    if (!String.IsNullOrWhiteSpace(intendedScheduleName))
                    {
                        // An ArgumentException here is treated as a name clash. The schedule keeps
                        // the name Revit gave it, and both names are shown to the user.
                        resSchedule.Name = intendedScheduleName;
                    }
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                    nameTaken = true;
                    MessageBoxUtilities.ShowMessage1(Mui.Localization.GetString("messageScheduleNameExists", intendedScheduleName, resSchedule.Name), MessageBoxIcon.Asterisk);
                }
                catch (Exception ex) { }
                // The "created" message appears only when no clash was reported. Any other
                // exception from renaming is swallowed and still leads to this message.
                if (!nameTaken)
                {
                    MessageBoxUtilities.ShowMessage1(Mui.Localization.GetString("globalCaptionScheduleCreated") + " " + resSchedule.Name, MessageBoxIcon.Asterisk);
                }
            }
            if (useTransaction)
            {
                // Any exception from the commit is ignored, and the schedule is still returned.
                try { transaction.Commit(); }
                catch { }
            }
            return resSchedule;
        }


        /// <summary>
        /// Makes an existing schedule match paramIds. Unwanted plain fields are removed, calculated
        /// fields stay, and every filter and sort/group key is dropped before AddFields2 re-creates
        /// them for the listed ids. It opens no transaction itself, so the caller must have one
        /// open.
        /// </summary>
        public void UpdateSchedule(Document doc, ElementId catId, List<ElementId> paramIds, List<ElementAndParameter> elAndPar, ViewSchedule scheduleForUpdate, List<ElementId> totalParamIds = null)
        {
            //zapomina riadky s kalkulovanými poľami
            List<ScheduleFieldId> currentCalculatedFields = RemoveFields(doc, scheduleForUpdate, paramIds, elAndPar);
            //removes all filters and sortings
            scheduleForUpdate.Definition.ClearFilters();
            scheduleForUpdate.Definition.ClearSortGroupFields();

            //returns new set of fields
            List<ScheduleFieldId> newOrder = AddFields2(scheduleForUpdate, doc, paramIds, elAndPar, totalParamIds);
            // The new order is the fields AddFields2 reported (in paramIds order), then the kept
            // calculated fields, then anything left. For example, with old order [A, Calc, B] and
            // paramIds [B, A], the result is [B, A, Calc].
            newOrder.AddRange(currentCalculatedFields);
            //add the rest of the fields to the end of new order
            IList<ScheduleFieldId> oldorder = scheduleForUpdate.Definition.GetFieldOrder();
            // Fields not yet listed, such as ones AddFields2 could not match, are appended in
            // their old relative order so that no field drops out of the order passed to
            // SetFieldOrder.
            foreach (ScheduleFieldId old in oldorder)
            {
                if (!newOrder.Contains(old)) { newOrder.Add(old); }
            }
            scheduleForUpdate.Definition.SetFieldOrder(newOrder);

            MessageBoxUtilities.ShowMessage1(Mui.Localization.GetString("globalCaptionScheduleUpdated") + " " + scheduleForUpdate.Name, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Shows a modal text prompt preset to defaultName. canceled stays true unless the user
        /// confirms with OK, and that includes the case where building or showing the dialog
        /// throws; the result is then an empty string.
        /// </summary>
        public string PromptForScheduleName(string defaultName, out bool canceled, string labelText = "")
        {
            string result = "";
            canceled = true;
            try
            {
                if (String.IsNullOrWhiteSpace(labelText))
                { labelText = Mui.Localization.GetString("messageEnterScheduleName"); }
                FormGetValue fgv = new FormGetValue(Mui.Localization.GetString("globalCaptionScheduleName"), typeof(string), labelText);
                fgv.SetDefaultValueString(defaultName);
                if (fgv.ShowDialog() == DialogResult.OK)
                {
                    canceled = false;
                    result = fgv.ReturnValue;
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Returns null when the category cannot be scheduled or any step throws. The temporary
        /// schedule lives in a SubTransaction that is always rolled back, so the document ends
        /// unchanged. The caller must already be inside a transaction for the SubTransaction to
        /// start.
        /// </summary>
        public static IList<SchedulableField> GetCategorySchedulableFields(Document doc, ElementId catId)
        {
            IList<SchedulableField> schedulableFields = null;
            try
            {
                if (ViewSchedule.IsValidCategoryForSchedule(catId))
                {
                    SubTransaction trans = new SubTransaction(doc);
                    trans.Start();
                    try
                    {
                        ViewSchedule schedule = ViewSchedule.CreateSchedule(doc, catId, ElementId.InvalidElementId);
                        schedulableFields = schedule.Definition.GetSchedulableFields();
                    }
                    finally { trans.RollBack(); }
                }
            }
            catch { }

            return schedulableFields;
        }

        /// <summary>
        /// Returns the schedule field ids for the needed parameter ids, in neededParIds order and
        /// without duplicates. An id whose field already exists only gets its filter and totals
        /// refreshed. A newly added field also gets formatting and may become the sort key. Ids
        /// with no matching schedulable field are skipped, and an exception for one id skips only
        /// that id.
        /// </summary>
        public List<ScheduleFieldId> AddFields2(ViewSchedule schedule, Document doc, List<ElementId> neededParIds, List<ElementAndParameter> elAndParForFilter, List<ElementId> totalParamIds = null)
        {
            List<ScheduleFieldId> newFields = new List<ScheduleFieldId>();
            try
            {
                List<SchedulableField> schedulableFields = schedule.Definition.GetSchedulableFields() as List<SchedulableField>;
                foreach (ElementId neededParId in neededParIds)
                {
                    try
                    {
                        //find is able to return null
                        SchedulableField sf = schedulableFields.Find(x => x != null && x.ParameterId != null && x.ParameterId != ElementId.InvalidElementId && x.ParameterId == neededParId);
                        //Type_ratio schedulabe field add is pure magic :(
                        if (neededParId.IntegerValue == -181818)
                        {
                            // For the id -181818 the lookup result is replaced by a Count field,
                            // and itemization is switched off so that the schedule shows grouped
                            // rows rather than one row per element.
                            schedule.Definition.IsItemized = false;
                            sf = new SchedulableField(ScheduleFieldType.Count);
                        }
                        if (sf != null)
                        {
                            //find existing field first
                            ScheduleField existingField = sf.GetExistingScheduleField(schedule);
                            if (existingField != null)
                            {
                                if (!newFields.Contains(existingField.FieldId)) { newFields.Add(existingField.FieldId); }
                                SetFilter(schedule, elAndParForFilter, existingField);
                                SetHasTotals(schedule, totalParamIds, existingField);
                            }
                            ScheduleField newField = null;
                            // AddField runs only when no field exists yet; only the new field gets
                            // formatting and sorting.
                            try { if (existingField == null) { newField = schedule.Definition.AddField(sf); } }
                            catch { }
                            // newField stays null when the field already existed or when AddField
                            // threw, so the formatting and sorting steps run only for fields added
                            // in this call.
                            if (newField != null)
                            {
                                if (!newFields.Contains(newField.FieldId)) { newFields.Add(newField.FieldId); }
                                SetFilter(schedule, elAndParForFilter, newField);
                                SetFormating(doc, newField);
                                SetSort(schedule, elAndParForFilter, newField);
                                SetHasTotals(schedule, totalParamIds, newField);
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }
            return newFields;
        }

        /// <summary>
        /// Turns totals on only when the field's parameter is in totalParamIds and Revit reports
        /// that the field can be totalled. A null or empty list leaves the field unchanged, and
        /// totals are never switched off here.
        /// </summary>
        private void SetHasTotals(ViewSchedule schedule, List<ElementId> totalParamIds, ScheduleField existingField)
        {
            try
            {
                if (totalParamIds != null && totalParamIds.Count > 0 && totalParamIds.Any(x => x == existingField.ParameterId) && existingField.CanTotal()) { existingField.HasTotals = true; }
            }
            catch { }
        }

        /// <summary>
        /// Only a field added while the schedule has no sort/group keys becomes the key, shown with
        /// a header row; fields added later are not sorted on. Because UpdateSchedule clears the
        /// keys first, the first newly added field takes this role there.
        /// </summary>
        private void SetSort(ViewSchedule schedule, List<ElementAndParameter> elAndPar, ScheduleField field)
        {
            try
            {
                if (schedule.Definition.GetSortGroupFieldCount() == 0)
                {
                    ScheduleSortGroupField sgp = new ScheduleSortGroupField(field.FieldId);
                    sgp.ShowHeader = true;
                    schedule.Definition.AddSortGroupField(sgp);
                }
            }
            catch { }
        }

        /// <summary>
        /// Fields whose parameter id is not a defined BuiltInParameter value are left unformatted,
        /// because the storage type is looked up through the built-in enum.
        /// </summary>
        private static void SetFormating(Document doc, ScheduleField field)
        {
            try
            {
                //align left for text fields
                if (Enum.IsDefined(typeof(BuiltInParameter), field.ParameterId.IntegerValue))
                {
                    BuiltInParameter bip = (BuiltInParameter)field.ParameterId.IntegerValue;
                    StorageType stype = doc.get_TypeOfStorage(bip);
                    if (stype == StorageType.String || stype == StorageType.ElementId)
                    {
                        // Text and element-id columns are made three times as wide and
                        // left-aligned, so a width of 1 becomes 3. Every other storage type is
                        // centred.
                        field.GridColumnWidth = 3 * field.GridColumnWidth;
                        field.HorizontalAlignment = ScheduleHorizontalAlignment.Left;
                    }
                    else { field.HorizontalAlignment = ScheduleHorizontalAlignment.Center; }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  SetFormating(Document doc, ScheduleField field)  ", ex);
            }
        }

        /// <summary>
        /// Adds an Equal filter that pins the field to the value the matching entry's element
        /// currently holds. When several entries share the parameter id, only the first is used.
        /// Nothing is added when no entry matches, when the parameter cannot be found, or when its
        /// storage type falls outside the four handled cases.
        /// </summary>
        private static void SetFilter(ViewSchedule schedule, List<ElementAndParameter> elAndPar, ScheduleField field)
        {
            try
            {
                ElementAndParameter forParam = elAndPar.Find(x => x.ParameterId == field.ParameterId && field.ParameterId != ElementId.InvalidElementId);
                if (forParam != null)
                {
                    // The parameter is read from the element first and, if that fails, from its
                    // type element. Both lookups cast the id to BuiltInParameter.
                    Parameter p = forParam.Element.GetParameter((BuiltInParameter)(forParam.ParameterId.IntegerValue));
                    //tu nejde dizajn
                    if (p == null) { p = forParam.Element.GetObjectTypeAsElement(null).GetParameter((BuiltInParameter)(forParam.ParameterId.IntegerValue)); }
                    if (p != null)
                    {
                        ScheduleFilter sf = null;
                        switch (p.StorageType)
                        {
                            case StorageType.Integer:
                                sf = new ScheduleFilter(field.FieldId, ScheduleFilterType.Equal, p.AsInteger());
                                break;
                            case StorageType.Double:
                                sf = new ScheduleFilter(field.FieldId, ScheduleFilterType.Equal, p.AsDouble());
                                break;
                            case StorageType.String:
                                sf = new ScheduleFilter(field.FieldId, ScheduleFilterType.Equal, p.AsString());
                                break;
                            case StorageType.ElementId:
                                sf = new ScheduleFilter(field.FieldId, ScheduleFilterType.Equal, p.AsElementId());
                                break;
                        }
                        if (sf != null)
                        {
                            schedule.Definition.AddFilter(sf);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Removes every non-calculated field whose parameter is not in paramIds and returns the
        /// ids of the calculated fields, which are kept. The loop runs from the last index down, so
        /// that RemoveField(i) does not shift indices still to be visited. As a result, the
        /// returned list is in reverse schedule order.
        /// </summary>
        private List<ScheduleFieldId> RemoveFields(Document doc, ViewSchedule scheduleForUpdate, List<ElementId> paramIds, List<ElementAndParameter> elAndPar)
        {
            List<ScheduleFieldId> fieldsForReorder = new List<ScheduleFieldId>();
            try
            {
                if (scheduleForUpdate != null && scheduleForUpdate.Definition != null)
                {
                    for (int i = scheduleForUpdate.Definition.GetFieldCount() - 1; i >= 0; i--)
                    {
                        ScheduleField sf = scheduleForUpdate.Definition.GetField(i);
                        if (sf != null)
                        {
                            if (!sf.IsCalculatedField())
                            {
                                if (!paramIds.Contains(sf.ParameterId)) { scheduleForUpdate.Definition.RemoveField(i); }
                            }
                            else { fieldsForReorder.Add(sf.FieldId); }
                        }
                    }
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" RemoveFields(Document doc, ViewSchedule scheduleForUpdate, List<ElementId> paramIds, List<ElementAndParameter> elAndPar)  ", ex); }
            return fieldsForReorder;
        }
        #endregion
    }
}
