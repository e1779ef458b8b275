/*
 * Revit updater that keeps a modeless editing form in step with the model: new elements accepted
 * by the form's browser become rows in its table, tree and grid, deleted ones are removed, and
 * modified ones are refreshed. The updater id is fixed per add-in, so the static register and
 * unregister methods can act on the registration through a fresh instance. The instance
 * RegisterUpdater reads _commandData and _document to add category triggers, and Execute writes
 * through modifyFormModless, so both must be set before the updater is registered or fires. Errors
 * inside Execute are swallowed so a model change is never blocked by the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.BID;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>
    /// Триггер, отслеживающий добавление, удаление и изменение элементов для немодальной формы редактирования
    /// </summary>
    public class ModifyModlessTriger : IUpdater
    {
        public static bool m_updateActive;
        private AddInId addinID;
        private UpdaterId updaterID;
        public Document _document;
        public ExternalCommandData _commandData;
        public ICollection<ElementId> elementIds;
        public EventHandler callbackRefresh;
        public MODIFY2_TEST modifyFormModless;
        private UIDocument _uidoc;

        public ModifyModlessTriger(AddInId id)
        {
            addinID = id;
            // The GUID is constant, so every instance made with the same add-in id yields an equal
            // UpdaterId; this is what lets separate instances check and remove one shared
            // registration.
            updaterID = new UpdaterId(addinID, new Guid("9770da06-e44f-4a97-bb80-3e67150b37fb"));
        }

        public string GetAdditionalInformation()
        {
            return Tallenex.Mui.Localization.GetString("messageElemetsStateUpdaterAdditionalInformation");
        }

        public ChangePriority GetChangePriority()
        {
            // Places this updater in Revit's free-standing components priority group when several
            // updaters run on one change.
            return ChangePriority.FreeStandingComponents;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }

        public string GetUpdaterName()
        {
            return Tallenex.Mui.Localization.GetString("globalCaptionElemetsStateUpdater");
        }

        /// <summary>
        /// Зарегистрировать триггер
        /// </summary>
        public static void RegisterUpdater(AddInId addInId)
        {
            // Registers without adding triggers, so this path alone never makes Execute fire.
            IUpdater updater = new ModifyModlessTriger(addInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                // The second argument marks the updater optional, so Revit does not warn when it
                // is absent while a document that used it is opened.
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }

        /// <summary>
        /// Stores the form that Execute fills; until this is called, Execute fails on the first
        /// access and the change is ignored.
        /// </summary>
        public void SetModifyForm(ref MODIFY2_TEST modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }

        /// <summary>
        /// Зарегистрировать триггер и назначить условия срабатывания по выбранным категориям
        /// </summary>
        public void RegisterUpdater(IUpdater updater)
        {
            // Returns on an existing registration, so triggers are added only on the first
            // successful call; later calls do not refresh the category list.
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                return;
            }
            UpdaterRegistry.RegisterUpdater(updater, true);

            List<ElementId> categoryIds = new List<ElementId>();
            // Only categories with a non-null Category and Id become triggers; an empty set leaves
            // the updater unregistered.
            Dictionary<string, Category> categories = ModifyElementsCategories.ChooseCategory(_commandData);
            foreach (KeyValuePair<string, Category> pair in categories)
            {
                if (pair.Value != null && pair.Value.Id != null)
                {
                    categoryIds.Add(pair.Value.Id);
                }
            }

            if (categoryIds.Count == 0)
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
                return;
            }
            // The filter is not inverted, so it passes elements belonging to any of the collected
            // categories.
            ElementFilter filter = new ElementMulticategoryFilter(categoryIds, false);
            // Three triggers on the same filter: element addition, element deletion, and any
            // change, which reports modifications.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, filter, Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, filter, Element.GetChangeTypeElementDeletion());
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, filter, Element.GetChangeTypeAny());
        }

        /// <summary>
        /// Снять регистрацию триггера
        /// </summary>
        public static void UnregisterUpdater(AddInId addInId)
        {
            try
            {
                // A new instance is enough here because the updater id depends only on the add-in
                // id.
                IUpdater updater = new ModifyModlessTriger(addInId);
                if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                {
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
                }
            }
            catch (Exception e)
            {
                // Failure to unregister is logged rather than rethrown.
                DebugUtilities.WriteLine(" UnregisterUpdater(AddInId addInId)  ", e);
            }
        }

        /// <summary>
        /// Обработка изменений в модели: добавленные элементы попадают в таблицу, удалённые убираются, изменённые обновляются
        /// </summary>
        public void Execute(UpdaterData data)
        {
            // This outer catch covers the deletion and modification stages; the addition stage has
            // its own catch, so a failure while adding rows still lets deletions and modifications
            // be processed.
            try
            {
                ICollection<ElementId> addedIds = data.GetAddedElementIds();
                List<Element> addedElements = new List<Element>();
                foreach (ElementId id in addedIds)
                {
                    Element added = ElementInfoCS.GetElement(_document, id);
                    // Only elements accepted by the browser's Check are turned into rows.
                    if (modifyFormModless.elementBrowser.Check(added))
                    {
                        addedElements.Add(added);
                    }
                }

                if (addedElements.Count > 0)
                {
                    try
                    {
                        string parametersFileName = modifyFormModless.elementBrowser._specifiedParametersFileName;
                        // Field groups come from the parameter file the browser currently uses, so
                        // new rows get the same columns as existing ones.
                        ElementInfoCS.ElementFieldGroups groups = modifyFormModless.GetAgregattedGroups(parametersFileName, false);
                        ElementsToDataTable tableBuilder = new ElementsToDataTable(false);
                        List<ElementInfoCS> infos = new List<ElementInfoCS>();
                        foreach (Element element in addedElements)
                        {
                            if (element == null || element.Document == null)
                            {
                                continue;
                            }
                            ElementInfoCS info = new ElementInfoCS(element, false);
                            List<Document> documents = new List<Document>(1) { element.Document };
                            info.InitalizeFieldsByGroups(element, documents, false, groups);
                            // An element from a document other than the active one (compared by
                            // path) is added as a read-only row.
                            if (_commandData.Application.ActiveUIDocument.Document.PathName != element.Document.PathName)
                            {
                                info.ReadOnly = true;
                            }
                            infos.Add(info);
                        }

                        // The hidden-column, parameter and grouping collections are passed by
                        // reference and may be updated while the table is built.
                        DataTable newTable = tableBuilder.BuildTable(infos,
                            modifyFormModless.elementBrowser.hiddenColumns,
                            ref modifyFormModless.elementBrowser.allParameters,
                            ref modifyFormModless.elementBrowser.commonParameters,
                            modifyFormModless.elementBrowser._allDocuments,
                            false, true,
                            ref modifyFormModless.elementBrowser.groupingParameters);

                        if (newTable != null && newTable.Rows.Count > 0)
                        {
                            DataTable target = modifyFormModless.elementBrowser._dataTable;
                            foreach (DataRow sourceRow in newTable.Rows)
                            {
                                DataRow newRow = target.NewRow();
                                // Values are copied by column name; a target column missing from
                                // the new table throws and is skipped, leaving that cell at its
                                // default.
                                foreach (DataColumn column in target.Columns)
                                {
                                    try
                                    {
                                        newRow[column.ColumnName] = sourceRow[column.ColumnName];
                                    }
                                    catch
                                    {
                                    }
                                }
                                target.Rows.Add(newRow);
                            }
                            modifyFormModless.elementBrowser.bidBrowser.AddNewDataRowentryToTreeView();
                        }
                        // Called even when the new table is null or empty; only the data table and
                        // tree update depend on having rows.
                        modifyFormModless.elementBrowser.AddNewDataRowsToGrid(newTable);
                    }
                    catch
                    {
                    }
                }

                ICollection<ElementId> deletedIds = data.GetDeletedElementIds();
                if (deletedIds != null && deletedIds.Count > 0)
                {
                    // Deleted ids are collapsed to distinct integer values before removal from
                    // tree and grid.
                    HashSet<int> deletedValues = new HashSet<int>();
                    foreach (ElementId id in deletedIds)
                    {
                        if (id != null && !deletedValues.Contains(id.IntegerValue))
                        {
                            deletedValues.Add(id.IntegerValue);
                        }
                    }
                    modifyFormModless.elementBrowser.bidBrowser.RemoveElementsFromDataTableTreeView(deletedValues);
                    modifyFormModless.elementBrowser.RemoveDataRowsFromGrid(deletedValues);
                }

                ICollection<ElementId> modifiedIds = data.GetModifiedElementIds();
                if (modifiedIds != null)
                {
                    foreach (ElementId id in modifiedIds)
                    {
                        int idValue = id.IntegerValue;
                        Element modified = ElementInfoCS.GetElement(_document, id);
                        // Elements outside the browser's selected categories are skipped before
                        // any other check.
                        if (!modifyFormModless.elementBrowser.IsElementInSelectedCategories(modified))
                        {
                            continue;
                        }
                        // Добавленные и удалённые элементы уже обработаны выше
                        bool handled = addedIds != null && addedIds.Any(x => x.IntegerValue == idValue);
                        // An id also reported as added or deleted in this same change is skipped,
                        // so each element is handled by only one of the three stages.
                        if (!handled)
                        {
                            handled = deletedIds != null && deletedIds.Any(x => x.IntegerValue == idValue);
                            if (!handled)
                            {
                                modifyFormModless.elementBrowser.UpdateData(modified);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
