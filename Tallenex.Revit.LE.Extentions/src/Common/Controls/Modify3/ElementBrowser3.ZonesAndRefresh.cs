/*
 * Assigns Revit spaces picked in the browser grid to an existing or newly created zone, and
 * rebuilds or refreshes that grid while keeping its sort, filters, selection marks and view state.
 * Selected grid rows lead, through the ElementInfoCS held in the hidden "AGAElementHid" column, to
 * Space elements; those are moved between zones, emptied non-default zones are deleted, and the
 * bound DataTable is updated. The class keeps state across these methods: a lazily filled cache of
 * non-default zones, the full element list, known and selected parameters, the names added by
 * command, and a stored form state. StoreFormState must run before RestoreFormState, and
 * AddToSelectedParameters records names so that ButtonCancelClicked can later undo them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Reflection;
using Tallenex;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.Serializations;

using elemCategory = Autodesk.Revit.DB.Category;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3
{
    /// <summary>
    /// This control is used to browse Revit Building Elements
    /// </summary>
    public partial class ElementBrowser3 : UserControl
    {                              
        #region methods

        /// <summary>
        /// Change Zone for selected Spaces
        /// </summary>
        /// <param name="zone"></param>
        private bool ChangeSpaceZone(Zone zone)
        {            
            // get selected spaces

            #region GET SELECTED ROWS

            var distinctRows = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                                                                  .Select(c => c.OwningRow)
                                                                  .Distinct()
                                                                  .ToList()
                                                                 ;
            #endregion GET SELECTED ROWS

            // Holds the old zone of each moved space, compared by ElementComparer so that each
            // zone appears once. After the move, each one is deleted only if it ended up empty.
            List<Zone> zonesToDelete = new List<Zone>();

            // creating SpaceSet for new zone
            Autodesk.Revit.DB.Mechanical.SpaceSet spSet = new Autodesk.Revit.DB.Mechanical.SpaceSet();

            // Each space taken out of a zone, with the zone it was in before.
            List<KeyValuePair<Autodesk.Revit.DB.Mechanical.Space, Zone>> removedSpaces = new List<KeyValuePair<Autodesk.Revit.DB.Mechanical.Space, Zone>>();

            #region SET OR RE-SET

            // The rows come from the selected cells, reduced to distinct owning rows. Three
            // selected cells in one row therefore yield a single row, and that row's space is
            // handled once.
            foreach (DataGridViewRow row in distinctRows)
            {
                Autodesk.Revit.DB.Mechanical.Space SPACE = null;
                // Only rows whose hidden element column holds a value are considered. DBNull cells
                // are skipped, so those rows have no space.
                if ((this.bidBrowser.dataGridView.Columns.Contains("AGAElementHid"))
                    &&
                    (!(row.Cells["AGAElementHid"].Value is DBNull)))
                {
                    ElementInfoCS xx = (ElementInfoCS)row.Cells["AGAElementHid"].Value;
                    if (xx.Element != null)
                    {
                        // The "as" cast gives null for elements that are not spaces, so such rows
                        // are passed over below.
                        SPACE = xx.Element as Autodesk.Revit.DB.Mechanical.Space;
                        var id = xx.Element.Id;
                    }
                }

                // The space goes into the set for the new zone first. If the removal below fails,
                // it is still added to the new zone, but it is not recorded for a rollback.
                if (SPACE != null)
                {
                    // space set for space new zone
                    spSet.Insert(SPACE);

                    // remove the space from current zone to avoid spaces duplication in two zones
                    Autodesk.Revit.DB.Mechanical.SpaceSet removeSPSet = new Autodesk.Revit.DB.Mechanical.SpaceSet();
                    // Each space is removed from its current zone on its own, using a one-element
                    // set.
                    removeSPSet.Insert(SPACE);

                    // The old zone is listed for the deletion check before RemoveSpaces runs. If
                    // the removal throws, that zone is still checked later, but it is deleted only
                    // if it has no spaces, so a failed removal never deletes it.
                    try
                    {
                        if(!zonesToDelete.Contains(SPACE.Zone, ElementComparer<Zone>.Instance))
                        {
                            zonesToDelete.Add(SPACE.Zone);
                        }
                        // The old zone is captured before the removal, so that the rollback knows
                        // where to put the space back.
                        Zone oldZone = SPACE.Zone;
                        SPACE.Zone.RemoveSpaces(removeSPSet);
                        // A space is recorded only after its removal succeeded, so the rollback
                        // re-adds only spaces that really left a zone.
                        removedSpaces.Add(new KeyValuePair<Autodesk.Revit.DB.Mechanical.Space, Zone>(SPACE, oldZone));
                    }
                    catch
                    {
                        // no errors excpected and it is no needed
                    }
                }
            }
            #endregion SET OR RE-SET

            // Spaces have already been taken out of their old zones here. If this add throws, they
            // are put back into their old zones, no zone is deleted, the grid is not updated, and
            // false is returned.
            try
            {
                // add space to new zone
                zone.AddSpaces(spSet);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException invalidOperationException)
            {
                // Only Revit's InvalidOperationException starts the rollback. Any other exception
                // type from AddSpaces leaves this method uncaught.
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(invalidOperationException);
                // Each space is restored separately, so one failed re-add does not stop the others
                // from being put back.
                foreach (var removed in removedSpaces)
                {
                    try
                    {
                        Autodesk.Revit.DB.Mechanical.SpaceSet restoreSet = new Autodesk.Revit.DB.Mechanical.SpaceSet();
                        restoreSet.Insert(removed.Key);
                        removed.Value.AddSpaces(restoreSet);
                    }
                    catch
                    {
                        // the space stays where it is
                    }
                }
                // Returning here skips both the zone deletion and the grid update, so nothing
                // shown in the grid changes after a failed move.
                return false;
            }

            // delete zones that must be deleted
            foreach (var z in zonesToDelete.Select(z=>z))
            {
                // A zone is deleted only if it is no longer empty of nothing, that is, has zero
                // spaces, and is not a default zone. Example: zone A held S1 and S2 and only S1
                // was moved, so A still has one space and is kept.
                if (   (z != null)
                    && (z.Spaces.Size == 0)
                    && (!z.IsDefaultZone))
                {
                    // FirstOrDefault gives null when no cached zone has this id, and Remove then
                    // does nothing. Zones leaves out default zones, which matches the check above.
                    Zone zoneToDelete = Zones.Where(zz => zz.Id == z.Id).FirstOrDefault();
                    // The zone is removed from the cache before it is deleted in the document. The
                    // Zones getter refills itself only when the list is empty, so removing the
                    // last cached zone makes the next access query the document again.
                    Zones.Remove(zoneToDelete);
                    // This removes the emptied zone from the Revit document itself.
                    ElementInfoCS.DeleteElement(this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document, z);
                }
            }

            #region UPDATE DISPAYED ROWS

            /*
             * Update all data displayed according to new zone                         
             */
            // get the source
            DataTable dataSourse = this.bidBrowser.dataGridView.DataSource as DataTable;

            // The DataTable is only touched when the grid shows a zone column under either of
            // these two names. Otherwise only AcceptChanges and the rebinding below run.
            if (   (dataSourse.Columns.Contains("Zone Name"))
                || (dataSourse.Columns.Contains("Zone")))
            {
                // Maps each selected grid row to its underlying DataRow, so that the values are
                // written into the table rather than into the grid cells.
                List<System.Data.DataRow> dRowsToUpdate = new List<System.Data.DataRow>();

                foreach(var row in distinctRows)
                {
                    DataRow dr = null;
                    if(row.DataBoundItem is System.Data.DataRow)
                    {
                        dr = row.DataBoundItem as System.Data.DataRow;
                    }
                    else
                    {
                        // When a DataTable is bound, a grid row's DataBoundItem is a DataRowView,
                        // and its Row is the DataRow behind it.
                        dr = (row.DataBoundItem as System.Data.DataRowView).Row;
                    }
                    dRowsToUpdate.Add(dr);
                }

                // set DataTable fields
                bool zoneNameReadOnly = false;
                // Each flag becomes true whenever its column exists, so the column is set
                // read-only after the update, whatever its state was before this method.
                bool zoneReadOnly = false;

                // The zone columns are unlocked so that SetField can write into them.
                if (dataSourse.Columns.Contains("Zone Name"))
                {
                    dataSourse.Columns["Zone Name"].ReadOnly = false;
                    zoneNameReadOnly = true;
                }
                if (dataSourse.Columns.Contains("Zone"))
                {
                    dataSourse.Columns["Zone"].ReadOnly = false;
                    zoneReadOnly = true;
                }

                // Any exception while writing ends the loop and is swallowed. The rows not yet
                // written keep their old zone name, and the columns are still locked again below.
                try
                {
                    // Each affected row gets the new zone's name in whichever zone columns exist.
                    foreach (DataRow row in dRowsToUpdate)
                    {
                        if (dataSourse.Columns.Contains("Zone Name"))
                        {
                            row.SetField<string>("Zone Name", zone.Name);
                        }
                        if (dataSourse.Columns.Contains("Zone"))
                        {
                            row.SetField<string>("Zone", zone.Name);
                        }
                    }
                }
                catch
                {
                    // nothing
                }

                // unset DataTable fields
                if (dataSourse.Columns.Contains("Zone Name") && zoneNameReadOnly)
                {
                    // Locks the column again after the write.
                    dataSourse.Columns["Zone Name"].ReadOnly = true;
                }
                if (dataSourse.Columns.Contains("Zone") && zoneReadOnly)
                {
                    dataSourse.Columns["Zone"].ReadOnly = true;
                }

                // refresh data!!! DO NOT FORGET THIS!!!
            }

            // AcceptChanges marks the edited rows as unchanged. Assigning the same table back as
            // DataSource then makes the grid rebind and show the new names.
            dataSourse.AcceptChanges();
            this.bidBrowser.dataGridView.DataSource = dataSourse;
            #endregion UPDATE DISPAYED ROWS

            // Reaching this point means the spaces were added to the new zone, even if an earlier
            // single removal or the grid update failed.
            return true;
        }

        /// <summary>
        /// Creates a zone on the level of the first selected space and in that space's phase, gives
        /// it the typed name, and then moves all selected spaces into it through the Zone overload.
        /// </summary>
        private void ChangeSpaceZone(string newZoneName)
        {
            #region GET SELECTED ROWS
            // get selected spaces
            var distinctRows = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                                                                  .Select(c => c.OwningRow)
                                                                  .Distinct()
                                                                  .ToList()
                                                                 ;
            #endregion GET SELECTED ROWS

            #region NEW ZONE

            // making new zone
            if (distinctRows.Count > 0)
            {
                // Only the first distinct selected row decides the level and phase of the new
                // zone.
                var row = distinctRows.First();
                Autodesk.Revit.DB.ElementId LevelId = null;
                Autodesk.Revit.DB.Mechanical.Space SPACE = null;
                if ((this.bidBrowser.dataGridView.Columns.Contains("AGAElementHid"))
                    &&
                    (!(row.Cells["AGAElementHid"].Value is DBNull)))
                {
                    ElementInfoCS xx = (ElementInfoCS)row.Cells["AGAElementHid"].Value;
                    if (xx.Element != null)
                    {
                        SPACE = xx.Element as Autodesk.Revit.DB.Mechanical.Space;
                        // LevelId receives the element id here. When the element is a space, it is
                        // overwritten below with the space's phase id.
                        LevelId = xx.Element.Id;
                    }
                }

                // If the first row holds no space, no zone is created and no message is shown.
                if (SPACE != null)
                {
                    // get phase id
                    LevelId = SPACE.get_Parameter(BuiltInParameter.ROOM_PHASE).AsElementId();

                    //get list of phases of current DOC
                    Autodesk.Revit.DB.Phase phase =
                            ElementInfoCS.GetElement(this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document, LevelId) as Autodesk.Revit.DB.Phase;

                    // create new zone                    
                    Zone zone =
                        this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document.Create.NewZone(SPACE.Level, phase);

                    // The name is set before the cache check below, so the check compares against
                    // a zone that already has this name.
                    zone.Name = newZoneName;

                    // The zone is added to the cache only when no cached zone already has this
                    // name, which keeps the name from appearing twice in the menu list.
                    if (!Zones.Any(z => z.Name == newZoneName))
                    {
                        Zones.Add(zone);
                    }

                    // The Zone overload does the actual move. On failure it has already tried to
                    // put the spaces back into their old zones.
                    bool result = ChangeSpaceZone(zone);

                    if (!result)
                    {
                        MessageBox.Show("Unexpected Error Ocuured. Pleas try again.");
                    }
                }
            }
            #endregion NEW ZONE
        }

        /// <summary>
        /// A lazy cache of the document's non-default zones. It is filled only while the list is
        /// empty, so once filled it reflects later changes only through the Add and Remove calls
        /// made in this class.
        /// </summary>
        public List<Zone> Zones
        {
            get
            {
                // A document with no non-default zones leaves the list empty, so every access runs
                // the collector again.
                if (_zones.Count == 0)
                {
                    FilteredElementCollector elementsCollector = new FilteredElementCollector(this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
                    
                    ElementClassFilter classFilter = new ElementClassFilter(typeof(Zone));

                    _zones.Clear();

                    var elements = elementsCollector.WherePasses(classFilter).ToElements();

                    foreach (var e in elements)
                    {
                        if (e is Zone)
                        {
                            Zone z = e as Zone;
                            // Default zones are left out. The deletion step in ChangeSpaceZone
                            // skips them as well, so the cache and the deletions stay in step.
                            if (!z.IsDefaultZone)
                            {
                                this._zones.Add(z);
                            }
                        }
                    }
                }
                // The live list is returned, not a copy, so callers that add or remove items
                // change the cache.
                return _zones;
            }
        }

        /// <summary>
        /// Get elements per category from all elements
        /// </summary>
        /// <param name="catId"></param>
        /// <returns></returns>
        public List<Autodesk.Revit.DB.Element> GetAllElementsAsElementsForCategory( int catId )
        {
            // Scans the wrapped elements in order and keeps those whose category id equals catId.
            // Null entries, wrappers without an element, and elements without a category are
            // skipped.
            List<Element> ret = new List<Element>();

            foreach (ElementInfoCS ei in _allElements)
                if ((ei != null)
                    && (ei.Element != null) &&
                    (ei.Element.Category != null) &&
                    (ei.Element.Category.Id.IntegerValue == catId))
                    ret.Add(ei.Element);

            // The result is an empty list when nothing matches.
            return ret;
        }

        /// <summary>
        /// Get selected elements per category
        /// </summary>
        /// <param name="catId"></param>
        /// <returns></returns>
        public List<Autodesk.Revit.DB.Element> GetSelectedElementsCategory(int catId)
        {
            // Filters the current selection by category id. Elements without a category are never
            // returned.
            List<Element> elemsSelected = GetSelectedElements();

            List<Element> ret = new List<Element>();

            foreach (Element e in elemsSelected)
                if ((e.Category != null) && (e.Category.Id.IntegerValue == catId))
                {
                    ret.Add(e); //actually Element
                }

            return ret;
        }

        #region Get Elements
        /// <summary>
        /// Get all elements as Revit elements
        /// </summary>
        /// <returns></returns>
        public List<Autodesk.Revit.DB.Element> GetAllElementsAsElements()
        {
            // Unwraps every ElementInfoCS into its Revit element, keeping the list order and
            // skipping null entries or missing elements.
            List<Autodesk.Revit.DB.Element> ret = new List<Autodesk.Revit.DB.Element>();

            foreach (ElementInfoCS ei in _allElements)
                if ((ei != null) && (ei.Element != null))
                    ret.Add(ei.Element);

            return ret;
        }

        #endregion Get Elements

        /// <summary>
        /// Registers a parameter only when its name is not already known. The first element is used
        /// as the sample, so the parameter is not registered if that element lacks it, even when
        /// later elements have it.
        /// </summary>
        public void AddToAllParametersIfNeeded(string parameterName, List<Autodesk.Revit.DB.Element> elements)
        {
            if (!this.allParameters.Any(p => p.Key == parameterName))
            {
                // An empty element list leaves allParameters unchanged.
                if (elements.Count != 0)
                {
                    Autodesk.Revit.DB.Parameter param = elements[0].get_Parameter(parameterName);
                    if (param != null)
                    {
                        ParameterInfo parInfo = new ParameterInfo(param, true);
                        this.allParameters.Add(parameterName, parInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Selects a parameter by name, appends its info to the stored selected-parameter list, and
        /// saves that list. It also records the name so that ButtonCancelClicked can take it back
        /// out.
        /// </summary>
        public void AddToSelectedParameters(string parameterName)
        {
            if (this.selectedParameters != null)
            {
                // A name that is already selected is ignored, so calling this twice adds the
                // parameter only once.
                if (!this.selectedParameters.Any(spn => spn == parameterName))
                {
                    KeyValuePair<string, ParameterInfo> kvp = this.allParameters.FirstOrDefault(k => k.Key == parameterName);

                    // When no key matches, FirstOrDefault gives the default pair with a null
                    // Value, so unknown names are ignored.
                    if (kvp.Value != null)
                    {
                        this.selectedParameters.Add(parameterName);

                        // exctract serialized selected parameters
                        List<ParameterInfo> selectedParameters1
                            = this.LoadSelectedParameters();

                        // If loading the stored list gives null, the name stays in
                        // selectedParameters but is neither saved nor recorded for undo.
                        if (selectedParameters1 != null)
                        {
                            // add new parameter
                            selectedParameters1.Add(kvp.Value);

                            // save the selected parameters
                            this.SaveSelectedParameters(selectedParameters1);

                            // The undo list is created on first use, and each name is recorded at
                            // most once.
                            if (_addedSelectedParametersByCommans == null)
                            {
                                _addedSelectedParametersByCommans = new List<string>();
                            }
                            if (!_addedSelectedParametersByCommans.Any(a => a == parameterName))
                            {
                                _addedSelectedParametersByCommans.Add(parameterName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Somply rebinding data. no recreate datatable. usefull when chenging TotalArea or Volume to reckalculate columns manually
        /// </summary>
        /// <param name="parameterName"></param>
        public void RefreshDataLIGHT(string parameterName)
        {
            // Regeneration runs first so that values read from elements, such as areas or volumes,
            // are current when the column is refilled.
            DocumentManager.RegenerateDocument(this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document);

            // Captures the grid's view state before rebinding. It is restored as the final step.
            DataGridViewState dgSTATE = new DataGridViewState(this.bidBrowser.dataGridView);

            // The existing table is reused and only one column is refilled, which is what
            // separates this from RefreshDataHEAVY.
            DataTable dtToBind = this.bidBrowser._dataTable;

            // success with protection
            try
            {
                // Load mode is turned on before the refill. EndLoadData sits outside the try, so
                // it runs even if RefillColumn throws.
                dtToBind.BeginLoadData();
                
                // simply getting value, any modifications are not allowed
                ElementsToDataTable.RefillColumn(ref dtToBind, parameterName);
            }
            catch
            {
                // no reason to show error. it's not significat
            }
            dtToBind.EndLoadData();


            // The sort and both filter lists are copied before Init and assigned back after it, so
            // the user's sort and filters carry over the rebinding.
            List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue> rowFilterCopy = new List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue>();
            if (this.bidBrowser.sortOBJ.RowFilter != null)
            {
                rowFilterCopy.AddRange(this.bidBrowser.sortOBJ.RowFilter);
            }

            List<string> sortCopy = new List<string>();
            if (this.bidBrowser.sortOBJ.Sort != null)
            {
                sortCopy.AddRange(this.bidBrowser.sortOBJ.Sort);
            }

            List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue> rowFilterCopyGrid = new List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue>();
            if (this.bidBrowser.sortOBJ.RowFilterGrid != null)
            {
                rowFilterCopyGrid.AddRange(this.bidBrowser.sortOBJ.RowFilterGrid);
            }

            // Records the rows currently marked as selected, so that the marks can be set again
            // after the rebinding.
            HashSet<ElementInfoCS> selectedElements = this.GetCurrentGridViewRows();

            // Rebinds the browser to the same table with the current selected parameters and
            // controller.
            this.bidBrowser.Init(
                this.wrapedCommandData.commandData,
                dtToBind,
                selectedParameters,
                (BidBrowserControler)this.controler);

            // for properly updating the number of selected elements
            this.bidBrowser.RowCountChanged += this.SetRowsCountCallBack;

            if (selectedElements != null && selectedElements.Count > 0)
            {
                // The delegate always returns false and does its work through side effects. For
                // each row it clears the in-selection flag, then searches the grid for every
                // remembered element by id and marks the matching row. With N rows and M
                // remembered elements, this means about N times M grid scans.
                this.bidBrowser.FilterRows<object>(
                    delegate(System.Data.DataRow row)
                    {
                        // Marking only happens when the table has the localized in-selection
                        // column.
                        if (this.bidBrowser.dataTable.Columns.Contains(Tallenex.Mui.Localization.GetString("globalCaptionIsInSelection")))
                        {
                            row.SetField<bool>(
                                        Tallenex.Mui.Localization.GetString(
                                                                       wrapedCommandData._app.ActiveAddInId.GetAddInName(),
                                                                       "globalCaptionIsInSelection"), false);
                            foreach (ElementInfoCS eiCS in selectedElements)
                            {
                                System.Windows.Forms.DataGridViewRow dgvRow =
                                            this.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().FirstOrDefault(
                                                    r => (r.Cells["AGAElementHid"].Value is ElementInfoCS) && (((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element != null) && (((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id == eiCS.Element.Id));
                                // Remembered elements that no longer have a row are skipped.
                                if (dgvRow != null)
                                {
                                    dgvRow.Cells[Tallenex.Mui.Localization.GetString(
                                                                       wrapedCommandData._app.ActiveAddInId.GetAddInName(),
                                                                       "globalCaptionIsInSelection")].Value = true;
                                }
                            }
                        }

                        return false;
                    }
                    );
            }

            // Reports the new row count, so that the displayed count of elements is correct.
            SetRowsCountCallBack(this.bidBrowser.dataGridView.Rows.Count, null);

            // first filter row the elements
            this.bidBrowser.sortOBJ.Sort = sortCopy;
            // The copied sort and filters are put back before CollectUiData and SetUiData apply
            // them.
            this.bidBrowser.sortOBJ.RowFilter = rowFilterCopy;
            this.bidBrowser.sortOBJ.RowFilterGrid = rowFilterCopyGrid;

            // CollectUiData runs before SetUiData, so the filters and sort restored above are
            // applied to the grid.
            this.bidBrowser.CollectUiData();
            this.bidBrowser.SetUiData();

            #region you need refilter for selected and is in selection and finally select what are selected
            // The view state is restored last, after filtering, so that it applies to the rows
            // that remain visible.
            dgSTATE.RestoreState(this.bidBrowser.dataGridView);
            #endregion

            // Forces a repaint so that the refreshed values and marks are shown.
            this.bidBrowser.dataGridView.Refresh();
        }

        /// <summary>
        /// Rebuilds all data through RefreshAllData while showing a progress dialog, then puts back
        /// the sort, filters, selection marks and view state captured beforehand. Passing true
        /// skips the re-marking of selected rows. Any exception is swallowed, so a failure can
        /// leave the grid only partly restored.
        /// </summary>
        public void RefreshDataHEAVY( bool newElementsCreated = false)
        {

            // The progress dialog opens before the try, and the check after the catch closes it on
            // both success and failure.
            Tallenex.Gui.Forms.Progress.Show(Tallenex.Mui.Localization.GetString("globalCaptionProceedingData"), true);
            try
            {
                // Selection, view state, sort and filters are all captured before RefreshAllData
                // replaces the data.
                HashSet<ElementInfoCS> selectedElements = this.GetCurrentGridViewRows();

                DataGridViewState dgSTATE = new DataGridViewState(this.bidBrowser.dataGridView);

                List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue> rowFilterCopy = new List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue>();
                if (this.bidBrowser.sortOBJ.RowFilter != null)
                {
                    rowFilterCopy.AddRange(this.bidBrowser.sortOBJ.RowFilter);
                }

                List<string> sortCopy = new List<string>();
                if (this.bidBrowser.sortOBJ.Sort != null)
                {
                    sortCopy.AddRange(this.bidBrowser.sortOBJ.Sort);
                }

                List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue> rowFilterCopyGrid = new List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue>();
                if (this.bidBrowser.sortOBJ.RowFilterGrid != null)
                {
                    rowFilterCopyGrid.AddRange(this.bidBrowser.sortOBJ.RowFilterGrid);
                }

                // A full rebuild with false as the argument, unlike the single-column refill in
                // RefreshDataLIGHT.
                this.RefreshAllData(false);

                // When new elements were created, the old selection marks are not applied again.
                if(!newElementsCreated)
                {
                    if (selectedElements != null && selectedElements.Count > 0)
                    {
                        this.bidBrowser.FilterRows<object>(
                            delegate(System.Data.DataRow row)
                            {
                                if (this.bidBrowser.dataTable.Columns.Contains(Tallenex.Mui.Localization.GetString("globalCaptionIsInSelection")))
                                {
                                    row.SetField<bool>(
                                                Tallenex.Mui.Localization.GetString("Tallenex.Mui", "globalCaptionIsInSelection"), false);
                                    foreach (ElementInfoCS eiCS in selectedElements)
                                    {
                                        // Remembered elements whose Element is null are skipped
                                        // instead of being compared.
                                        if (eiCS.Element != null)
                                        {
                                            System.Windows.Forms.DataGridViewRow dgvRow =
                                                        this.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().FirstOrDefault(
                                                                r => (r.Cells["AGAElementHid"].Value is ElementInfoCS) && (((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element != null) && (((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id == eiCS.Element.Id));
                                            if (dgvRow != null)
                                            {
                                                dgvRow.Cells[Tallenex.Mui.Localization.GetString(
                                                                                                   "Tallenex.Mui", "globalCaptionIsInSelection")].Value = true;
                                            }
                                        }
                                    }
                                }

                                return false;
                            }
                            );
                    }
                }

                // Reports the row count after the rebuild, before filtering is applied again.
                this.SetRowsCountCallBack(this.bidBrowser.dataGridView.Rows.Count, null);

                // first filter row the elements
                this.bidBrowser.sortOBJ.Sort = sortCopy;
                // Restores the copied sort and filters, then applies them through CollectUiData
                // and SetUiData.
                this.bidBrowser.sortOBJ.RowFilter = rowFilterCopy;
                this.bidBrowser.sortOBJ.RowFilterGrid = rowFilterCopyGrid;

                this.bidBrowser.CollectUiData();
                this.bidBrowser.SetUiData();

                #region BUT THIS IS FOR SELECEDT
                // The flag is lowered only around RestoreState and raised again before the column
                // handler runs, so that handler sees the normal state.
                try
                {
                    // set flag to avoid events on clear
                    this._bem._deleteCompleted = false;

                    dgSTATE.RestoreState(this.bidBrowser.dataGridView);

                    // reset flag again
                    this._bem._deleteCompleted = true;

                    // after all
                    this._bem._bidBrowser_AfterSelectColumns(null, null);
                }
                catch
                {
                    // no, but this is for the situation when current document has no elements
                }
                #endregion
                // Repaints the grid after the rebuild and the restored state.
                this.bidBrowser.dataGridView.Refresh();
            }
            catch
            {

            }
            // The dialog is hidden only if it is still shown, so this step runs safely both after
            // an exception and after a normal run.
            if (Tallenex.Gui.Forms.Progress.IsShown)
            {
                Tallenex.Gui.Forms.Progress.Hide();
            }
        }

        /// <summary>
        /// Replaces any stored snapshot with a new one holding the view state, the sort and filter
        /// copies, and the marked rows. RestoreFormState reads only what this method stored.
        /// </summary>
        public void StoreFormState()
        {
            this._formState = new Modify2State();

            HashSet<ElementInfoCS> selectedElements = this.GetCurrentGridViewRows();

            // The view state is captured now, while the grid still shows what the user sees.
            DataGridViewState dgSTATE = new DataGridViewState(this.bidBrowser.dataGridView);

            // The lists are copied, so later changes to the browser's sort and filters do not
            // change the snapshot.
            List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue> rowFilterCopy = new List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue>();
            if (this.bidBrowser.sortOBJ.RowFilter != null)
            {
                rowFilterCopy.AddRange(this.bidBrowser.sortOBJ.RowFilter);
            }

            List<string> sortCopy = new List<string>();
            if (this.bidBrowser.sortOBJ.Sort != null)
            {
                sortCopy.AddRange(this.bidBrowser.sortOBJ.Sort);
            }

            List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue> rowFilterCopyGrid = new List<Tallenex.Revit.LE.Extentions.Common.Serializations.KeyValue>();
            if (this.bidBrowser.sortOBJ.RowFilterGrid != null)
            {
                rowFilterCopyGrid.AddRange(this.bidBrowser.sortOBJ.RowFilterGrid);
            }

            // fill
            this._formState.dgState = dgSTATE;
            // All parts are stored together, so one restore brings back a consistent view.
            this._formState.RowFilter = rowFilterCopy;
            this._formState.RowFilterGrid = rowFilterCopyGrid;
            this._formState.selectedElementsFromCurrentGridView = selectedElements;
            this._formState.Sort = sortCopy;
        }

        /// <summary>
        /// to restore window
        /// </summary>
        public void RestoreFormState()
        {
            // Applies the stored snapshot to the current grid without rebinding. Every failure,
            // including the case where no snapshot was stored, is swallowed.
            try
            {
                #region apply the former states, that managed above
                // Rows are marked again only if the snapshot holds remembered rows.
                if(_formState.selectedElementsFromCurrentGridView != null && _formState.selectedElementsFromCurrentGridView.Count > 0)
                {
                    this.bidBrowser.FilterRows<object>(
                        delegate(System.Data.DataRow row)
                        {
                            if (this.bidBrowser.dataTable.Columns.Contains(Tallenex.Mui.Localization.GetString("globalCaptionIsInSelection")))
                            {
                                row.SetField<bool>(
                                            Tallenex.Mui.Localization.GetString(
                                                                           "Tallenex.Mui", "globalCaptionIsInSelection"), false);
                                foreach (ElementInfoCS eiCS in _formState.selectedElementsFromCurrentGridView)
                                {
                                    System.Windows.Forms.DataGridViewRow dgvRow =
                                                this.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().FirstOrDefault(
                                                        r => ((ElementInfoCS)r.Cells["AGAElementHid"].Value).Element.Id == eiCS.Element.Id);
                                    if (dgvRow != null)
                                    {
                                        dgvRow.Cells[Tallenex.Mui.Localization.GetString(
                                                                           "Tallenex.Mui", "globalCaptionIsInSelection")].Value = true;
                                    }
                                }
                            }

                            // Like the refresh methods, the delegate always returns false and
                            // works only through side effects.
                            return false;
                        }
                        );
                }
                

                // Row count first, then sort and filters, then the view state, in the same order
                // as the refresh methods.
                SetRowsCountCallBack(this.bidBrowser.dataGridView.Rows.Count, null);

                // filter
                this.bidBrowser.sortOBJ.Sort = _formState.Sort;
                // The stored lists themselves are assigned here, not copies of them.
                this.bidBrowser.sortOBJ.RowFilter = _formState.RowFilter;
                this.bidBrowser.sortOBJ.RowFilterGrid = _formState.RowFilterGrid;

                this.bidBrowser.CollectUiData();
                this.bidBrowser.SetUiData();

                // The view state is restored after filtering, so that it applies to the rows that
                // remain.
                _formState.dgState.RestoreState(this.bidBrowser.dataGridView);
                #endregion

                // Repaints the grid so the restored state is visible.
                this.bidBrowser.dataGridView.Refresh();
            }
            catch
            {
            }
        }

        #region MenuItems


        #region Set Space Zone

        /// <summary>
        /// Sets the zone to selected Spaces.
        /// This works with "Space - Zones" only.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void menuItemSetZone_Click(object sender, EventArgs e)
        {
            #region try to do
            // The choices are the cached zones, each shown by name with the Zone as its value. One
            // more entry with a null value, added below, stands for creating a new zone.
            var list = Zones.Select(z => new KeyValuePair<String, object>(z.Name, z));

            List<KeyValuePair<String, object>> zones = list.ToList();

            zones.Add(new KeyValuePair<string, object>("<" + Tallenex.Mui.Localization.GetString("globalCaptionNewZone") + ">", null));

            FormListSelector fLS = new FormListSelector(zones);

            if (fLS.ShowDialog() == DialogResult.OK)
            {
                // this only error flag
                bool result = true;

                #region set value
                // A non-null value means an existing zone was picked. The method returns after
                // this branch, even if the value was not a Zone.
                if (fLS.SelectedId != null)
                {
                    Zone zone = fLS.SelectedId as Zone;

                    if (zone != null)
                    {
                        result = ChangeSpaceZone(zone);

                        if (!result)
                        {
                            MessageBox.Show("Unexpected Error Ocuured. Pleas try again.");
                        }
                    }
                    return;
                }
                #endregion set value

                // A null value leads to the new-zone path, which asks for a name.
                FormGetValue fGV = new FormGetValue(Tallenex.Mui.Localization.GetString("messageEnterNewZoneName"), typeof(string));

                #region new zone
                if (fGV.ShowDialog() == DialogResult.OK)
                {
                    string newZoneName = fGV.ReturnValue;

                    // A cancelled dialog or an empty name creates nothing.
                    if (!String.IsNullOrEmpty(newZoneName))
                    {
                        // The string overload creates the zone, moves the spaces into it, and
                        // reports its own errors.
                        ChangeSpaceZone(newZoneName);
                    }
                }
                #endregion new zone
            }
            #endregion try to do
        }
        #endregion Set Space Zone
        #endregion MenuItems

        /// <summary>
        /// Get distinct category names of all elements
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllElementsCategoriesNames()
        {
            // Collects each element's category name, removing duplicates while keeping the order
            // of first appearance. An exception is logged, and the names gathered so far are
            // returned.
            List<string> ret = new List<string>();

            try
            {
                var elemCategories = from x in this._allElements select x.Category;

                foreach (string elemCat in elemCategories.Distinct())
                    ret.Add(elemCat); 
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetSelectedCategoriesNames()  ", e);
            }

            return ret;
        }

        /// <summary>
        /// Returns the field itself, so callers share the same list instance.
        /// </summary>
        public List<Autodesk.Revit.DB.Category> GetSelectedCategories()
        {
            return _selectedCategories;
        }

        /// <summary>
        /// Replaces the whole element list used by the element and category getters above.
        /// </summary>
        internal void SetAllElememts( List<ElementInfoCS> newWallElements )
        {
            this._allElements = newWallElements;
        }

        /// <summary>
        /// Undoes the parameter selections made through AddToSelectedParameters. Each recorded name
        /// that is still selected and known is removed from selectedParameters and from the stored
        /// list, and the stored list is then saved once.
        /// </summary>
        internal void ButtonCancelClicked()
        {
            if (this._addedSelectedParametersByCommans != null && this._addedSelectedParametersByCommans.Count > 0)
            {
                List<ParameterInfo> paramInfos = this.LoadSelectedParameters();

                // return all determined parameters to disabled back
                foreach (string pn in this._addedSelectedParametersByCommans)
                {
                    // Names that are no longer selected, or no longer known, are left as they are.
                    if (this.selectedParameters != null && this.selectedParameters.Any(ad => ad == pn))
                    {
                        KeyValuePair<string, ParameterInfo> kvp =
                                this.allParameters.FirstOrDefault(k => k.Key == pn);

                        if (kvp.Value != null)
                        {
                            // remove from global selected parameters
                            this.selectedParameters.Remove(pn);

                            // remove from parameter info list
                            if (paramInfos != null)
                            {
                                // Finds the index of the first stored entry with this name.
                                // Example: for stored A, B, C and pn B, counter stops at 1 and
                                // RemoveAt(1) leaves A, C. Only that first match is removed.
                                int counter = -1;
                                bool itemDeleted = false;
                                foreach (ParameterInfo paramInfo in paramInfos)
                                {
                                    counter++;
                                    if (paramInfo.Name == pn)
                                    {
                                        itemDeleted = true;
                                        break;
                                    }
                                }
                                // RemoveAt happens after the loop, because removing items from a
                                // list while iterating over it with foreach would throw.
                                if (itemDeleted)
                                {
                                    paramInfos.RemoveAt(counter);
                                }
                            }
                        }
                    }
                }

                // save the selected parameters
                this.SaveSelectedParameters(paramInfos);                
            }
        }
        #endregion methods
    }
}
