/*
 * Decides whether Revit elements belong to the categories in use, builds and updates rows in the
 * control's backing DataTable and in the grid's bound table, reads ElementInfoCS objects back out
 * of the grid, and reloads everything from a saved sort/filter configuration. The methods share
 * _selectedCategories, _dataTable, allParameters and the bidBrowser grid.
 * RefreshAllDataFromSortFilter runs the full reload: it reads the active filter, deserializes its
 * configuration, extracts elements, then calls SetAllElememts, RefreshAllData and
 * RefreshConfiguration in that order. Most methods catch exceptions, log them through
 * DebugUtilities and return false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        public static System.Drawing.Color notSchedulableFieldColor = GetColor();
        /// <summary>
        /// Fully opaque light red (alpha 255, red 255, green 200, blue 200).
        /// </summary>
        public static System.Drawing.Color notFilterableSchedulaleFieldColor = System.Drawing.Color.FromArgb(255, 255, 200, 200);
        /// <summary>
        /// Static, so this flag is shared by every instance of the control for the life of the
        /// process.
        /// </summary>
        public static bool dynamicCheckboxCheckedSessionVar = false;

        /// <summary>
        /// Returns true only for a non-type element that has a category whose integer id is a key
        /// in GetAllElementsCategories. A null element passes the ElementType test, because null is
        /// never an ElementType, and is then rejected by the null check.
        /// </summary>
        public bool Check(Element element)
        {
            try
            {
                if (element is ElementType)
                {
                    return false;
                }
                if (element == null)
                {
                    return false;
                }
                if (element.Category == null)
                {
                    return false;
                }
                var catId = element.Category.Id.IntegerValue;
                // The category map is fetched on every call, so the answer follows the current
                // element set rather than a cached one.
                var cats = GetAllElementsCategories();
                var shouldreturn = false;
                foreach (var kvp in cats)
                {
                    if (catId == kvp.Key)
                    {
                        shouldreturn = true;
                        break;
                    }
                }
                // Example: an element with category id -2000011 returns true only if -2000011 is
                // one of the map's keys; otherwise it returns false.
                if (!shouldreturn)
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return false;
        }

        /// <summary>
        /// Yields a category only when the map holds exactly one entry; an empty map or several
        /// entries give null.
        /// </summary>
        public Category GetSingleCategory()
        {
            try
            {
                var cats = GetAllElementsCategories();
                if (cats.Count == 1)
                {
                    var firstCategory = cats.FirstOrDefault();
                    return firstCategory.Value;
                }
            }
            catch (System.Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        /// <summary>
        /// Adds a row only when no row with this element's UniqueId exists yet, so calling it twice
        /// for the same element leaves a single row.
        /// </summary>
        internal void MAIN_DATATABLE_Add(Element e)
        {
            var cd = bidBrowser.GetDataRowUniqueID(_dataTable, e.UniqueId);
            if (cd == null)
            {

                Dictionary<string, Parameter> keynameElements = new Dictionary<string, Parameter>();

                ElementInfoCS element = new ElementInfoCS(e, true);
                // Created on demand so the parameter helper below always receives a non-null set.
                if (HiddenParameters == null)
                {
                    HiddenParameters = new HashSet<string>();
                }

                // The same keynameElements dictionary is passed to both helper calls, so anything
                // the first call stores in it is available when the row is built.
                var parameterNames = ElementsToDataTable.GetParameterNamesAndValuesTEMP(HiddenParameters, keynameElements, element);

                var rw = _dataTable.NewRow();
                ElementsToDataTable.NewMethodOpeningsRow(true, keynameElements, element, parameterNames, rw);
                // Storing the UniqueId is what lets the lookup at the top of this method find the
                // row on a later call.
                rw[bidBrowser.UNIQUEID] = e.UniqueId;

                // The table may have no IS_VIRTUAL_ROW column; the failed assignment is ignored
                // and the row is still added.
                try
                {
                    rw["IS_VIRTUAL_ROW"] = false;
                }
                catch
                {
                    //zero problem
                }


                _dataTable.Rows.Add(rw);
            }
        }

        /// <summary>
        /// With the flag false, or with at least one row selected, the selection is returned. With
        /// the flag true and no selected rows, every grid row is used instead. Null comes back only
        /// when an exception is caught.
        /// </summary>
        public List<ElementInfoCS> GetSelectedElementInfoCSList(bool allGridDataIf1CellSetected)
        {
            try
            {


                if (allGridDataIf1CellSetected == false)
                {
                    return GetSelectedElementInfoCSList();
                }
                else if (bidBrowser.dataGridView.SelectedRows == null || bidBrowser.dataGridView.SelectedRows.Count == 0)//maybe set-all feature
                {
                    return GetGridViewElementInfos();
                }

                else if (bidBrowser.dataGridView.SelectedRows.Count > 0)
                {
                    return GetSelectedElementInfoCSList();
                }
            }
            catch (System.Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        /// <summary>
        /// Reads the ElementInfoCS stored in the hidden AGAElementHid cell of each grid row. Rows
        /// holding DBNull, rows whose Element is null and rows whose cast throws are skipped, and
        /// an empty list is returned when that column does not exist.
        /// </summary>
        public List<ElementInfoCS> GetGridViewElementInfos()
        {
            List<ElementInfoCS> _selectedElementInfoCSList2 = new List<ElementInfoCS>();
            foreach (DataGridViewRow cell in bidBrowser.dataGridView.Rows)
            {
                try
                {
                    if (bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !(cell.Cells["AGAElementHid"].Value is DBNull))
                    {

                        var elementInfo = (ElementInfoCS)(cell.Cells["AGAElementHid"].Value);
                        if (elementInfo.Element != null)
                        {
                            _selectedElementInfoCSList2.Add(elementInfo);
                        }
                    }
                }
                catch
                {


                }
            }
            return _selectedElementInfoCSList2;
        }

        /// <summary>
        /// when gridmerge offered , we cannot set the categories by data retrieved from active view
        ///  but from all the elements (rooms just from room schedule,..)
        /// </summary>
        /// <param name="allDocuments"></param>
        /// <param name="categories"></param>
        public void SetSelectedCategories(List<Document> allDocuments, HashSet<ElementId> categories)
        {
            try
            {


                // The list is filled only while _selectedCategories is still null. The first
                // successful call therefore fixes it, and later calls leave it unchanged.
                if (allDocuments != null && allDocuments.Count > 0 && categories != null && categories.Count > 0 && _selectedCategories == null)
                {
                    // Categories are looked up in the first document's settings only.
                    Document doc = allDocuments[0];
                    _selectedCategories = new List<Category>();
                    foreach (var catid in categories)
                    {
                        try
                        {
                            // Each ElementId's integer value is cast to BuiltInCategory; any id
                            // whose lookup throws is skipped and the loop moves on.
                            var category1 = doc.Settings.Categories[(BuiltInCategory)catid.IntegerValue];
                            _selectedCategories.Add(category1);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }

        }

        /// <summary>
        /// The steps depend on one another in this order: load the saved parameters, replace
        /// entries with freshly loaded shared-parameter info, take their names, add special
        /// columns, then initialise the browser with the table, the names and the controller.
        /// </summary>
        public virtual void RefreshConfiguration()
        {
            _selectedParametersInfoList = LoadSelectedParameters();

            RefreshParameterInfoForSharedParameters(_selectedParametersInfoList);

            //add  extra params
            selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            AddSpecialColumns();
            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);
        }

        /// <summary>
        /// Changes the list in place, so the caller's list holds the updated entries. Example: a
        /// saved entry with ParameterId 5 is replaced by the entry from allParameters that has
        /// ParameterId 5. An entry with id -1 keeps its saved object, because a match with id -1 is
        /// rejected.
        /// </summary>
        private void RefreshParameterInfoForSharedParameters(List<ParameterInfo> selectedParametersInfoList)
        {
            try
            {
                if (allParameters != null)
                {
                    var values = allParameters.Values.ToList();
                    for (int i = 0; i < selectedParametersInfoList.Count; i++)
                    {
                        try
                        {
                            var parameterInfo = selectedParametersInfoList[i];
                            if (parameterInfo != null)
                            {
                                var parameterInfoLoaded = values.Find(x => x.ParameterId == parameterInfo.ParameterId);
                                if (parameterInfoLoaded != null && parameterInfoLoaded.ParameterId != -1)
                                {
                                    selectedParametersInfoList[i] = parameterInfoLoaded;
                                }
                            }


                        }
                        catch
                        {
                        }

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null category or a null _selectedCategories throws inside the try, which is logged and
        /// gives false.
        /// </summary>
        public bool IsElementInSelectedCategories(Element element)
        {
            try
            {


                var catId = element.Category.Id.IntegerValue;
                foreach (var cat in _selectedCategories)
                {
                    if (cat.Id.IntegerValue == catId)
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return false;
        }

        /// <summary>
        /// Writes the element's data into _dataTable first, and then into the table the grid is
        /// bound to, which can be a separate DataTable.
        /// </summary>
        public void UpdateData(Element el)
        {
            try
            {
                ElementsToDataTable.UpdateData(el, ref _dataTable);
                //and grid
                DataTable dt = bidBrowser.dataGridView.DataSource as DataTable;
                var readonlyColumnNames = new HashSet<string>();
                // Writing to a read-only DataColumn throws, so those columns are unlocked for the
                // update and their names are kept so they can be locked again afterwards.
                foreach (DataColumn col in dt.Columns)
                {
                    if (col.ReadOnly)
                    {
                        col.ReadOnly = false;
                        readonlyColumnNames.Add(col.ColumnName);
                    }
                }

                ElementsToDataTable.UpdateData(el, ref dt);


                // Restores read-only on exactly the columns that were unlocked above.
                foreach (var colname in readonlyColumnNames)
                {
                    dt.Columns[colname].ReadOnly = true;

                }
            }
            catch (System.Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }

        public void RefreshAllDataFromSortFilter()
        {
            try
            {
                // With several categories the shared multi-category name is used; a single
                // category supplies its own name instead.
                var multicategoryname = FormMultiConfigurationController._multiCategoryName;

                if (_selectedCategories.Count == 1)
                {
                    multicategoryname = _selectedCategories[0].Name;
                }

                DataSerializations.ElementFilter elementFilter = null;
                ElementFilterSelected filterSelected = null;
                // The controller returns both the filter and the selected configuration; only the
                // selected configuration is used here.
                controler.GetFilter(out elementFilter, out filterSelected);


                // The file name is the configuration name plus ".xml", for example "Walls A"
                // becomes "Walls A.xml", read under the category name chosen above.
                SortFilterSerialization2 deSerializedSortAsignela = FormMultiConfigurationController.
                    SortFilterController.Deserialize(multicategoryname,
                    filterSelected.ConfigurationName + ".xml");

                List<ElementInfoCS> allElements = new List<ElementInfoCS>();
                // Fills allElements from all documents for the selected categories, using the
                // deserialized sort/filter settings.
                ExtraxtElements(commandData, ref allElements, _allDocuments, _selectedCategories, deSerializedSortAsignela);

                // The new element set is stored before the data is refreshed, and the
                // configuration is reloaded last so the grid is initialised from the refreshed
                // table.
                SetAllElememts(allElements);
                RefreshAllData(false);
                RefreshConfiguration();
            }
            catch (System.Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }

        #region other IO

        public List<DataGridViewColumn> GetVisibleColumns()
        {
            return FormsUtilities.GetVisibleColumns(bidBrowser.dataGridView);
        }

        /// <summary>
        /// Returns the visible column names sorted with the default string comparer. The anonymous
        /// pairs only carry each name into OrderBy and do not change the result.
        /// </summary>
        public List<string> GetVisibleColumnsNames()
        {
            var allList = GetVisibleColumns();
            var allListNames = allList.Select(item => new { Name = item.Name, Column = item }).OrderBy(pair => pair.Name).Select(pair => pair.Column.Name).ToList();

            return allListNames;
        }

        #endregion

        /// <summary>
        /// Gives callers direct access to the inner browser and its grid.
        /// </summary>
        public BidBrowserModify2 GetBidBrowser()
        {
            return bidBrowser;
        }

    }
}
