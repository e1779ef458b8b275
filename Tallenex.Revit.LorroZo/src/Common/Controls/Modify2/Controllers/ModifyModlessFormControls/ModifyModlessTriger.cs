/*
 * Keeps a modeless element browser form in step with the Revit model through a dynamic model
 * updater. The updater is identified by the add-in id plus a fixed GUID. Because of this, the
 * static register and unregister helpers can build a throwaway instance and still reach the same
 * registration. The instance RegisterUpdater adds triggers for the categories chosen from the
 * command data. Revit then runs Execute after each qualifying change, and it pushes added, deleted
 * and modified elements into the form's data table, tree and grid. The form, document and command
 * data must be set on the instance before Revit calls Execute.
 */
namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    using Tallenex.Revit.LorroZo.BID;
    using Tallenex.Revit.LorroZo.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class ModifyModlessTriger : IUpdater
    {
        public static bool m_updateActive;

        AddInId addinID;
        UpdaterId updaterID;
        public Document _document;
        public ExternalCommandData _commandData;

        public ICollection<ElementId> elementIds;
        public EventHandler callbackRefresh;
        public MODIFY2_TEST modifyFormModless;
        private UIDocument _uidoc;


        public ModifyModlessTriger(
          AddInId id
          )
        {
            addinID = id;
            // The same add-in id always yields the same updater id, which is what makes
            // IsUpdaterRegistered checks on fresh instances meaningful.
            updaterID = new UpdaterId(
              addinID, new Guid(
                "9770da06-e44f-4a97-bb80-3e67150b37fb"));
        }



        public string GetAdditionalInformation()
        {
            return Mui.Localization.GetString("messageElemetsStateUpdaterAdditionalInformation");
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.MEPAccessoriesFittingsSegmentsWires;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }

        public string GetUpdaterName()
        {
            return Mui.Localization.GetString("globalCaptionElemetsStateUpdater");
        }




        /// <summary>
        /// Registers a fresh instance, as optional, with no document or form attached and no
        /// triggers; if the id is already registered nothing happens.
        /// </summary>
        public static void RegisterUpdater(AddInId addInId
            )
        {
            IUpdater updater = new ModifyModlessTriger(addInId
                );

            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                UpdaterRegistry.RegisterUpdater(updater, true);
        }


        /// <summary>
        /// Only the reference is kept; the ref parameter itself is not assigned.
        /// </summary>
        public void SetModifyForm(ref MODIFY2_TEST modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }

        /// <summary>
        /// Registers the given updater and attaches its triggers only on first registration; if the
        /// id is already registered, nothing is added. Reads _commandData and _document, so both
        /// must be set first.
        /// </summary>
        public void RegisterUpdater(IUpdater updater)
        {

            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {

                UpdaterRegistry.RegisterUpdater(updater, true);

                List<ElementId> elementIds = new List<ElementId>();


                // Each chosen category contributes its element id; entries with a null value or id
                // are skipped.
                var catDict = ModifyElementsCategories.ChooseCategory(_commandData);

                foreach (var kvp in catDict)
                {
                    if (kvp.Value != null && kvp.Value.Id != null)
                        elementIds.Add(kvp.Value.Id);
                }


                // The false argument keeps elements of the listed categories rather than excluding
                // them.
                ElementFilter categoryFilter =
                  new ElementMulticategoryFilter(elementIds, false);


                // Triggers for addition, deletion and any change all share this document and
                // category filter.
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                  _document, categoryFilter, Element.GetChangeTypeElementAddition());

                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                  _document, categoryFilter, Element.GetChangeTypeElementDeletion());

                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                  _document, categoryFilter, Element.GetChangeTypeAny());
            }

        }








        /// <summary>
        /// Removes Updater from Revit API
        /// </summary>
        /// <param name="addInId">Updater's Add-In Id</param>
        public static void UnregisterUpdater(AddInId addInId)
        {
            try
            {
                IUpdater updater = new ModifyModlessTriger(addInId
                   );

                if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" UnregisterUpdater(AddInId addInId)  ", e);
            }
        }


        #region Methods
        /// <summary>
        /// Handles added elements first, then deleted ones, then modified ones; the added and
        /// deleted id collections are reused in the modified pass. Any exception is swallowed, so a
        /// failure part way leaves the form partly updated without reporting.
        /// </summary>
        public void Execute(UpdaterData data)
        {
            try
            {
                ICollection<ElementId> added = data.GetAddedElementIds();
                List<Element> vAdded = new List<Element>();

                foreach (ElementId id in added)
                {

                    var newEl = ElementInfoCS.GetElement(_document, id);

                    // Only elements that the browser's Check accepts are carried forward.
                    if( modifyFormModless.elementBrowser.Check(newEl))
                        vAdded.Add(newEl);
                }

                if (vAdded != null && vAdded.Count > 0)
                {
                    try
                    {
                        var specifiedParametersFileName = modifyFormModless.elementBrowser._specifiedParametersFileName;

                        // The aggregated groups come from the browser's specified-parameters file
                        // and decide which fields each new element is initialised with.
                        var agregattedGroups = modifyFormModless.GetAgregattedGroups(specifiedParametersFileName);
                        ElementsToDataTable toDataTable = new ElementsToDataTable(false);
                        var elements = new List<ElementInfoCS>();
                        foreach (var newItem in vAdded)
                        {
                            if (newItem != null && newItem.Document != null)
                            {
                                var elem = new ElementInfoCS(newItem);

                                // Each element is initialised against its own document only.
                                List<Document> allDocuments = new List<Document>(1) { newItem.Document };

                                elem.InitalizeFieldsByGroups(newItem, allDocuments, false, agregattedGroups);

                                // Elements whose document path differs from the active document's
                                // path are marked read-only.
                                if (_commandData.Application.ActiveUIDocument.Document.PathName !=
                                    newItem.Document.PathName)
                                {
                                    elem.ReadOnly = true;
                                }

                                elements.Add(elem);
                            }
                        }

                        // The browser's parameter lists and grouping parameters are passed by ref,
                        // so BuildTable can replace them.
                        DataTable newdataTable = toDataTable.BuildTable(
                                 elements,
                                 modifyFormModless.elementBrowser.hiddenColumns,
                                 ref modifyFormModless.elementBrowser.allParameters,
                                 ref modifyFormModless.elementBrowser.commonParameters,
                                 modifyFormModless.elementBrowser._allDocuments, false, true,
                                 ref modifyFormModless.elementBrowser.groupingParameters);



                        if (newdataTable != null && newdataTable.Rows.Count > 0)
                        {
                            foreach (DataRow newRow in newdataTable.Rows)
                            {

                                // Rows are copied by column name into a new row of the browser's
                                // own table. A column that the new table lacks throws and is left
                                // at its default, so schema differences between the two tables do
                                // not stop the copy.
                                var dataRow = modifyFormModless.elementBrowser._dataTable.NewRow();

                                foreach (DataColumn column in modifyFormModless.elementBrowser._dataTable.Columns)
                                {
                                    try
                                    {
                                        dataRow[column.ColumnName] = newRow[column.ColumnName];
                                    }
                                    catch { }
                                }

                                modifyFormModless.elementBrowser._dataTable.Rows.Add(dataRow);
                            }

                            // The tree is refreshed once after all rows are added, not per row.
                            modifyFormModless.elementBrowser.bidBrowser.AddNewDataRowentryToTreeView();
                        }

                        modifyFormModless.elementBrowser.AddNewDataRowsToGrid(newdataTable);

                    }
                    catch { }
                }


                ICollection<ElementId> deleted = data.GetDeletedElementIds();

                if (deleted != null && deleted.Count > 0)
                {
                    // Deleted ids become a set of distinct integer ids, which is what both the
                    // tree-data removal and the grid removal take.
                    HashSet<int> deletedHash = new HashSet<int>();

                    foreach (ElementId delId in deleted)
                    {
                        if (delId != null && !deletedHash.Contains(delId.IntegerValue))
                            deletedHash.Add(delId.IntegerValue);
                    }

                    modifyFormModless.elementBrowser.bidBrowser.RemoveElementsFromDataTableTreeView(deletedHash);
                    modifyFormModless.elementBrowser.RemoveDataRowsFromGrid(deletedHash);
                }


                //check the ones not main
                var elList = data.GetModifiedElementIds();
                if (elList != null)
                {

                    // A modified element is refreshed only if it lies in the browser's selected
                    // categories and its id is not among this change's added or deleted ids, which
                    // were handled above. Example: if id 10 is both added and modified in one
                    // change, only the added pass handles it.
                    foreach (ElementId id in elList)
                    {

                        bool isNew = false;

                        int idInt = id.IntegerValue;

                        var elChanged = ElementInfoCS.GetElement(_document,id);


                        if (modifyFormModless.elementBrowser.IsElementInSelectedCategories(elChanged))
                        {

                            if (added != null)
                            {
                                foreach (ElementId addId in added)
                                {
                                    if (addId.IntegerValue == idInt)
                                    {
                                        isNew = true;
                                        break;
                                    }
                                }
                            }
                            if (!isNew)
                            {
                                if (deleted != null)
                                {
                                    foreach (ElementId remId in deleted)
                                    {
                                        if (remId.IntegerValue == idInt)
                                        {
                                            isNew = true;
                                            break;
                                        }
                                    }
                                }
                                if (!isNew)
                                {
                                    modifyFormModless.elementBrowser.UpdateData(elChanged);
                                }
                            }
                        }


                    }
                }

            }
            catch { }
        }

        #endregion

    }
}
